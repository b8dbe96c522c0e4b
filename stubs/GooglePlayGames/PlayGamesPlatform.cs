// Stands in for the Google Play Games plugin's PlayGamesPlatform: plain stand-in. Activate changes nothing, so
// Social.localUser stays not authenticated, as for a device with no Google account.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
        }
    }
}
