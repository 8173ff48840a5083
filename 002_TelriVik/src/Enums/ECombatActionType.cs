/*
 * Server combat action types: the basic moves (attack, defend, run_away, counterattack), rune
 * actions, status effects, and the talent abilities, each named ability_talent_ followed by
 * further name parts. Values run from 1 to 36 with no gaps.
 */
namespace Enums
{
    /// <summary>
    /// Names equal the server's action type strings (compared with ToString() or parsed with
    /// ToEnum). No member is 0: ToEnum gives 0 for a name it cannot parse, so an unknown server
    /// string matches no case.
    /// </summary>
    public enum ECombatActionType
    {
        attack = 1,
        defend = 2,
        run_away = 3,
        /// <summary>
        /// counterattack is 4 here but 2 in ECombatActionAbility, so the two enums must be matched
        /// by name, never by casting the value.
        /// </summary>
        counterattack = 4,
        rune_bash = 5,
        rune_enflame = 6,
        status_poison = 7,
        status_sleep = 8,
        /// <summary>
        /// The ability_talent_ members from here on are sorted alphabetically by name, so a new one
        /// goes at the end with the next unused value (37).
        /// </summary>
        ability_talent_barbarian_berserker_slayer = 9,
        ability_talent_druid_aurora_hushwinds = 10,
        ability_talent_druid_aurora_spirit_needle = 11,
        ability_talent_druid_beast_master_aspect_of_the_monkey_sage = 12,
        ability_talent_druid_beast_master_summon_falcon = 13,
        ability_talent_druid_nature_moya_plant = 14,
        ability_talent_druid_nature_willows_embrace = 15,
        ability_talent_knight_defender_grit = 16,
        ability_talent_knight_hero_charge = 17,
        ability_talent_knight_hero_heroic_slash = 18,
        ability_talent_knight_hero_sigil_of_valor = 19,
        ability_talent_knight_vanguard_siphoning_strike = 20,
        ability_talent_paladin_desecrated_drain_essence = 21,
        ability_talent_paladin_desecrated_umbral_mist = 22,
        ability_talent_paladin_eclipse_boon_of_titans = 23,
        ability_talent_paladin_eclipse_edge_of_twilight = 24,
        ability_talent_paladin_eclipse_pray = 25,
        ability_talent_paladin_hallowed_lightmending = 26,
        ability_talent_paladin_hallowed_smite = 27,
        ability_talent_rogue_duelist_lacerate = 28,
        ability_talent_wizard_alteration_mirage = 29,
        ability_talent_wizard_alteration_muddled_dreams = 30,
        ability_talent_wizard_alteration_silence = 31,
        ability_talent_wizard_arcane_runic_invocation = 32,
        ability_talent_wizard_arcane_spellblade = 33,
        ability_talent_wizard_destruction_magic_blast = 34,
        ability_talent_wizard_destruction_pyrokinesis = 35,
        ability_talent_wizard_destruction_zap = 36,
    }
}
