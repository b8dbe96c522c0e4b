// Market numbers as sent with a purchase (the same numbers as InAppPurchaseMgr.Market).
public class SocialPlatformManager
{
    public enum SocialPlatform
    {
        Apple,
        Google,
        Culture,
    }
}
