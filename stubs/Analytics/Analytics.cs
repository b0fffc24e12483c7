// Stand-in for the Analytics plug-in namespace: the game only imports it; this type makes it exist.
namespace Analytics
{
    public static class AnalyticsEvents { }
}
