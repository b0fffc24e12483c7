// Stand-in for I2 Localization (I2.Loc): the game only imports the namespace; this type makes it exist.
namespace I2.Loc
{
    public static class LocalizationManager { }
}
