/// <summary>
/// Hero kinds; MapCreater sizes a hero's footprint by them.
/// </summary>
public enum HeroDesignation
{
    ESCARD_HERO = 1,
    SAMURI_HERO = 2,
    CAPTAIN = 3,
}
