// Paths of the patch and data files, and every server address, which comes from env GAME_SERVER_URL (empty: offline).
using UnityEngine;

public class GamePath
{
    public enum EnumServerType
    {
        Distribution,
        Dev,
    }

    /// <summary>
    /// The value is read once: null becomes empty, and surrounding spaces and trailing slashes are
    /// removed, so the paths below join with exactly one slash. Empty means no server.
    /// </summary>
    public static readonly string ServerUrl = (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? string.Empty).Trim().TrimEnd('/');
    public static bool HasServer { get { return ServerUrl.Length > 0; } }

    public static string _gamebasedataFileName = "GameBaseData.xml";
    public static string BuildNumberFileName = "BuildNumber.txt";
    public static string MarketURL_AOS = "market://details?id=" + GameDefine.BundleIdentifier;
    /// <summary>
    /// With no server, these become bare paths such as "/kakao/accessterm".
    /// </summary>
    public static string KakaoAccessTermURL { get { return ServerUrl + "/kakao/accessterm"; } }
    public static string KakaoInformationAgreementURL { get { return ServerUrl + "/kakao/informationagreement"; } }
    public static string KakaoCustomerCenterURL { get { return ServerUrl + "/kakao/customercenter"; } }

    /// <summary>
    /// This is the patch folder on the server, ending in a slash so a file name can follow.
    /// </summary>
    public static string getFileServer(bool isDirect)
    {
        return ServerUrl + "/patch/";
    }

    public static string getPatchDataPath(bool forWWW)
    {
        return (forWWW ? "file://" : string.Empty) + Application.persistentDataPath + "/Patch/";
    }

    public static string GetStreamingAssetForder(bool forWWW)
    {
        return (forWWW ? "file://" : string.Empty) + Application.streamingAssetsPath + "/";
    }
}
