// Stand-in for the AppsFlyer SDK: never connects; the calls do nothing.
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }
}
