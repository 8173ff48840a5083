namespace Enums
{
    /// <summary>
    /// Sub-talent ids, parsed with ToEnum by CombatLogHelper. No member is 0: ToEnum gives 0 for a
    /// name it cannot parse, so an unknown server string matches no case.
    /// </summary>
    public enum EClassTalent
    {
        sear = 1,
        luminescence = 2,
        balaneas_gift = 3,
        will_of_eos = 4,
        necrotic_fumes = 5,
        voices_in_the_fog = 6,
        knightly_cadence = 7,
        steadfast = 8,
        steady_blade = 9,
        heavy_swing = 10,
        words_cut_deeper = 11,
        intimidation_technique = 12,
        smolder = 13,
        scorch = 14,
        bolt = 15,
        shock = 16,
        durable_duplicate = 17,
        triplicate = 18,
        wide_awake = 19,
        stasis = 20,
        runic_edge = 21,
        mana_leech = 22,
        alchemic_gift = 23,
        refresh = 24,
        spirit_whisper = 25,
        piercing_light = 26,
        watchers_protection = 27,
    }
}
