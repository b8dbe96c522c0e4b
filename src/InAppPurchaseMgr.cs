// Store numbers sent with a purchase (the same numbers as SocialPlatformManager.SocialPlatform).
public class InAppPurchaseMgr
{
    public enum Market
    {
        Apple,
        Google,
    }
}
