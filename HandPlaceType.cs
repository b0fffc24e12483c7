/// <summary>
/// The kinds of hand placement: wounds, poison, bad fate, removing bad fate, and healing.
/// </summary>
public enum HandPlaceType
{
    Wound,
    Poison,
    PoisonWound,
    BadFate,
    RemoveBadFate,
    Heal
}
