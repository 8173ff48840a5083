/// <summary>
/// Names the six character classes, three subclasses for each class, and nine talents for each
/// subclass. Every member has an explicit integer value that counts up from zero in declaration
/// order. Because the values are explicit, reordering lines keeps stored numbers the same, while
/// renumbering a member changes them. Subclass enums run from 0 to 2 and talent enums from 0 to 8.
/// Each talent enum's name combines its class and its subclass.
/// </summary>
public enum CharacterClassType
{
    BARBARIAN = 0,
    DRUID = 1,
    ROGUE = 2,
    WIZARD = 3,
    /// <summary>
    /// KNIGHT (4) and PALADIN (5) come after WIZARD, so this numbering does not follow the
    /// alphabetical order of the enums below, where Knight comes right after Druid.
    /// </summary>
    KNIGHT = 4,
    PALADIN = 5,
}

/// <summary>
/// Subclasses are listed alphabetically: Berserker 0, Juggernaut 1, Warlord 2. Every other subclass
/// enum here also lists its three subclasses in alphabetical order.
/// </summary>
public enum BarbarianSubclassType
{
    Berserker = 0,
    Juggernaut = 1,
    Warlord = 2,
}

/// <summary>
/// Talent values are not alphabetical, so a talent's number comes only from its position here:
/// RECKLESS_ATTACK is 0 and INSATIABLE is 8.
/// </summary>
public enum BarbarianBerserkerTalent
{
    RECKLESS_ATTACK = 0,
    SLAYER = 1,
    BLOODTHIRST = 2,
    HAYMAKER = 3,
    CLEAVE = 4,
    BLOOD_DRINKER = 5,
    SLAUGHTER = 6,
    WILD_SWING = 7,
    INSATIABLE = 8,
}

public enum BarbarianJuggernautTalent
{
    FEEL_NO_PAIN = 0,
    CALLOUSED_HIDE = 1,
    GRODAN_CONDITIONING = 2,
    JUST_A_SCRATCH = 3,
    MENACE = 4,
    WAR_SCARS = 5,
    BATTLE_READY = 6,
    THICK_SKIN = 7,
    ENDURED_PAIN = 8,
}

public enum BarbarianWarlordTalent
{
    HOWL = 0,
    FURY = 1,
    SHIELDBREAKER = 2,
    ECHO = 3,
    BELLOW = 4,
    RAMPAGE = 5,
    BURNING_ANGER = 6,
    PIECED_TOGETHER = 7,
    SHATTER = 8,
}

/// <summary>
/// Unlike the other classes, Druid's subclass and talent enums are internal. They can be named only
/// inside this assembly and cannot appear in the signature of a public member.
/// </summary>
internal enum DruidSubclassType
{
    Aurora = 0,
    /// <summary>
    /// ToString() on this member returns "Beast_Master" with the underscore, while the matching
    /// talent enum is named DruidBeastMasterTalent without one.
    /// </summary>
    Beast_Master = 1,
    Nature = 2,
}

internal enum DruidAuroraTalent
{
    MOONS_BLESSING = 0,
    SPIRIT_NEEDLE = 1,
    HUSHWINDS = 2,
    TWIN_MOONS = 3,
    LONG_NIGHT = 4,
    SOUL_SPIKE = 5,
    PIERCING_LIGHT = 6,
    SPIRIT_WHISPER = 7,
    SHARED_SECRET = 8,
}

internal enum DruidBeastMasterTalent
{
    WOLF_SPIRIT = 0,
    SUMMON_FALCON = 1,
    ASPECT_OF_THE_MONKEY_SAGE = 2,
    DIREWOLF = 3,
    WOLF_PACK = 4,
    BIRD_OF_PREY = 5,
    SHARP_TALONS = 6,
    STONE_SIMIAN = 7,
    SPIRITED_ENDURANCE = 8,
}

internal enum DruidNatureTalent
{
    NATURES_SALVE = 0,
    WILLOWS_EMBRACE = 1,
    MOYA_PLANT = 2,
    NOURISH = 3,
    KETTLE_ROOT_SAP = 4,
    ANCIENT_WISDOM = 5,
    WATCHERS_PROTECTION = 6,
    RESILIENT_ROOTS = 7,
    FERTILE_SOIL = 8,
}

public enum KnightSubclassType
{
    Defender = 0,
    Hero = 1,
    Vanguard = 2,
}

public enum KnightDefenderTalent
{
    GRIT = 0,
    REVITALIZE = 1,
    PROVOKE = 2,
    ROCK_AND_A_HARD_PLACE = 3,
    RETALIATION = 4,
    STEEL_SOUL = 5,
    TENACITY = 6,
    WORDS_CUT_DEEPER = 7,
    INTIMIDATION_TECHNIQUE = 8,
}

public enum KnightHeroTalent
{
    CHARGE = 0,
    SIGIL_OF_VALOR = 1,
    HEROIC_SLASH = 2,
    UNSTOPPABLE = 3,
    SHOULDER_BASH = 4,
    KNIGHTLY_CADENCE = 5,
    STEADFAST = 6,
    STEADY_BLADE = 7,
    HEAVY_SWING = 8,
}

public enum KnightVanguardTalent
{
    SIPHONING_STRIKE = 0,
    REND = 1,
    INITIATE = 2,
    VALOROUS_STRIKE = 3,
    SILENCING_STRIKE = 4,
    RIVE = 5,
    SUNDER = 6,
    BACK_OFF = 7,
    TACTICAL_ADVANTAGE = 8,
}

public enum PaladinSubclassType
{
    Desecrated = 0,
    Eclipse = 1,
    Hallowed = 2,
}

public enum PaladinDesecratedTalent
{
    DARK_SHACKLES = 0,
    UMBRAL_MIST = 1,
    DRAIN_ESSENCE = 2,
    CHAINMASTERS_GRUDGE = 3,
    SUPPRESSING_SHADOWS = 4,
    NECROTIC_FUMES = 5,
    VOICES_IN_THE_FOG = 6,
    FRACTURE = 7,
    GREAT_DISPARITY = 8,
}

public enum PaladinEclipseTalent
{
    EDGE_OF_TWILIGHT = 0,
    BOON_OF_TITANS = 1,
    PRAY = 2,
    BREAK_OF_DAWN = 3,
    NIGHTFALL = 4,
    BALANEAS_GIFT = 5,
    WILL_OF_EOS = 6,
    DEVOTE = 7,
    RENOUNCE = 8,
}

public enum PaladinHallowedTalent
{
    BLESSED_SHIELD = 0,
    SMITE = 1,
    LIGHTMENDING = 2,
    RADIANT_LIGHT = 3,
    FORTIFY = 4,
    SEAR = 5,
    LUMINESCENCE = 6,
    ILLUMINATED = 7,
    TRUE_LIGHT = 8,
}

public enum RogueSubclassType
{
    Assassin = 0,
    Duelist = 1,
    Trapper = 2,
}

public enum RogueAssassinTalent
{
    VENOMOUS_COATING = 0,
    LETHAL_ANTIDOTE = 1,
    RAZORSTORM = 2,
    POTENT_POISON = 3,
    SERPENT_FANG = 4,
    ERADICATE = 5,
    HEMLOCK = 6,
    DEEP_CUTS = 7,
    RAZOR_BURN = 8,
}

public enum RogueDuelistTalent
{
    LACERATE = 0,
    SHARPENED_SENSES = 1,
    EXPLOIT = 2,
    DOUBLE_CUT = 3,
    REPRISE = 4,
    COMBAT_TRAINING = 5,
    ADVENTURERS_INSIGHT = 6,
    STRIKING_WEAKNESSES = 7,
    FLESH_WOUNDS = 8,
}

public enum RogueTrapperTalent
{
    NET_TRAP = 0,
    SMOKE_BOMB = 1,
    SNATCH = 2,
    CHAINS = 3,
    BARBS = 4,
    TOXIC_FUMES = 5,
    EVASIVE_MANEUVERS = 6,
    PHANTOM_CAST = 7,
    DEFT_HANDS = 8,
}

public enum WizardSubclassType
{
    Alteration = 0,
    Arcane = 1,
    Destruction = 2,
}

public enum WizardAlterationTalent
{
    SILENCE = 0,
    MIRAGE = 1,
    MUDDLED_DREAMS = 2,
    GAG_ORDER = 3,
    SYNCOPATE = 4,
    DURABLE_DUPLICATE = 5,
    TRIPLICATE = 6,
    WIDE_AWAKE = 7,
    STASIS = 8,
}

public enum WizardArcaneTalent
{
    MEDITATION = 0,
    SPELLBLADE = 1,
    RUNIC_INVOCATION = 2,
    INNER_FOCUS = 3,
    DEEP_THINKING = 4,
    RUNIC_EDGE = 5,
    MANA_LEECH = 6,
    ALCHEMIC_GIFT = 7,
    REFRESH = 8,
}

public enum WizardDestructionTalent
{
    MAGIC_BLAST = 0,
    PYROKINESIS = 1,
    ZAP = 2,
    WILD_MAGIC = 3,
    MAGIC_RESIDUE = 4,
    SMOLDER = 5,
    SCORCH = 6,
    BOLT = 7,
    SHOCK = 8,
}
