// The build's constants and switches: a plain Google-market build with Facebook (GAME_BUILD_TYPE names another eBuildType;
// the Kakao build has no Facebook), offline unless GAME_SERVER_URL names a server.
using System.Linq;

/// <summary>
/// Static settings read across the game. Several are computed once, at type initialization, from
/// environment variables, so changing GAME_BUILD_TYPE or GAME_SERVER_URL takes effect only in a new
/// process.
/// </summary>
public class GameDefine
{
    public enum eBuildType
    {
        GSP_NoSpecificPlatform,
        Korea_Kakao,
        Korea_CultureLand,
    }

    // The index is the patch file's place in Name_OfPatchFile; DataMgr reads [0] as the table bundle and BuildUI [2] as the UI bundle.
    public enum EnumPatchFile
    {
        GoogleDataTable,
        Sound,
        UI,
        Object,
        Sprite,
    }

    /// <summary>
    /// The parse is case-sensitive, so "Korea_Kakao" selects Kakao while "korea_kakao" or an unset
    /// variable leaves GSP_NoSpecificPlatform. A number such as 1 also parses as that enum value.
    /// </summary>
    public static eBuildType BuildType = System.Enum.TryParse(System.Environment.GetEnvironmentVariable("GAME_BUILD_TYPE"), out eBuildType type) ? type : eBuildType.GSP_NoSpecificPlatform;
    public static string AppName = "Runner";
    public static string BundleIdentifier = "com.example.adventuretime";
    public static string Version = "1.0.3";
    public static int Version_Client = 3;

    /// <summary>
    /// The file names line up by index with EnumPatchFile and Version_PatchFile; for example, index
    /// 2 is "ui" at version 1.
    /// </summary>
    public static string[] Name_OfPatchFile = { "datatable", "sound", "ui", "object", "sprite" };
    public static int[] Version_PatchFile = { 1, 1, 1, 1, 1 };
    public static bool PlacePatchFileOnSAForOfflineMode = true;
    public static bool AlwaysDownloadPatchFile = false;
    public static float MaxWaitingTime_ConnectPatchServer = 10f;

    public static string SerializeKey = "RennoTroSerializeKey";
    public static bool isGoogleDocsEncrypted = false;
    public static bool IsTableEncodedAsJson = false;

    /// <summary>
    /// These two flags are set from GamePath.HasServer as opposites, so exactly one of them is
    /// true.
    /// </summary>
    public static bool offlineModeWithoutSelectButton = !GamePath.HasServer;
    public static bool OnlineModeWithoutSelectButton = GamePath.HasServer;
    public static bool AlwaysSelectGameModeWhetherOnlineOrOffline = false;
    public static int UserCode_IfOfflineMode = 1;

    public static bool isAbleToPay = true;
    /// <summary>
    /// Facebook is off only for the Kakao build.
    /// </summary>
    public static bool bUseFaceBook = BuildType != eBuildType.Korea_Kakao;
    public static bool isDebugMode_CultureLand = false;
    public static int kakaoGetInvitableFriendLimitNumber = 100;
    public static string UTNotificationProfile = "default";

    public static bool DynamicScrollOn = false;
    public static bool WhetherLoadObjectABWhenOutGameLoading = true;
    public static bool WhetherLoadUIABWhenOutGameLoading = true;
    public static bool WhetherUseResourceScene = false;

    public static string StageLoadingIndicatorName = "StageLoadingIndicator";
    public static string StageBlindName = "StageBlind";

    public static bool IsLanguageFixed = false;
    /// <summary>
    /// Both language fields start at English. SelectedLanguage just reads and writes
    /// selectedLanguage, so a write through either one is the same.
    /// </summary>
    public static LocalizationMgr.ELanguage DefaultLanguage = LocalizationMgr.ELanguage.English;
    public static LocalizationMgr.ELanguage selectedLanguage = LocalizationMgr.ELanguage.English;
    public static LocalizationMgr.ELanguage SelectedLanguage
    {
        get { return selectedLanguage; }
        set { selectedLanguage = value; }
    }

    public static string PopupErrorTextWhenCantConnectServer = "Cannot connect to the server.";
    public static string PopupErrorTextWhenTryToConnectServer = "The connection to the server failed. Retry?";
    public static string PopupTextWhenExit = "Quit the game?";
    public static string PopupTextWhenFailOfflineData = "The saved offline data could not be read. It will be reset.";
    public static string PopupTextWhenFailToGetAB = "Game data could not be loaded.";
    public static string PopupTextWhenFoundCheatApp = "is a cheat app. The game will close.";
    public static string PopupTextWhenAppIsDebuggerConnected = "A debugger is attached. The game will close.";
    public static string PopupTextWhenJoinOnline = "Play online?";
    public static string PopupTextWhenJoinOffline = "Play offline?";
    public static string PopupTextWhenKakaoSessionIsExpiredOrInvalid = "The Kakao session has expired. Please log in again.";
    public static string PopupTextWhenOKBtn = "OK";
    public static string PopupTextWhenCanCelBtn = "Cancel";
    public static string PopupTextAgreeUserInfomation = "I agree to the collection of personal information.";
    public static string PopupTextAgreeGameCause = "I agree to the terms of service.";
    public static string PopupTextGuestLogin = "Play as guest";
    public static string PopupTextGuestLoginAccessTerms = "Terms of Service";
    public static string PopupTextNotice = "Notice";
    public static string PopupTextTodatNotLook = "Do not show again today";

    /// <summary>
    /// Two patch errors get their own message. Any other is reported with its numeric enum value,
    /// as in "The update failed (3).".
    /// </summary>
    public static string PopupErrorTextWhenPatch(RennoTro.PatchMgr.enumError error)
    {
        switch (error)
        {
            case RennoTro.PatchMgr.enumError.NeedToInstallNewVersionClient: return "A new version is available. Please update the game.";
            case RennoTro.PatchMgr.enumError.IsNotAbleToConnectServer: return "Cannot connect to the patch server.";
            default: return "The update failed (" + (int)error + ").";
        }
    }

    public static string GetOutGameLoadingStep_Text(UIBuilderOutGame.OutGameLoadingStep step)
    {
        switch (step)
        {
            // The start and doing steps of the patch share one message, as do those of the login;
            // every other step shows the generic loading text.
            case UIBuilderOutGame.OutGameLoadingStep.StartPatch:
            case UIBuilderOutGame.OutGameLoadingStep.DoingPatch: return "Checking for updates...";
            case UIBuilderOutGame.OutGameLoadingStep.StartLogin:
            case UIBuilderOutGame.OutGameLoadingStep.DoingLogin: return "Logging in...";
            default: return "Loading...";
        }
    }

    public static int GetLoadingTipTextLengh
    {
        // This counts the loading tips, so valid indexes for GetOutGameLoadingTip_Text run from 0
        // to this count minus 1.
        get { return LocalizationMgr.LoadingTipLocalization.Count; }
    }

    public static string GetOutGameLoadingTip_Text(int index)
    {
        // The keys are sorted on every call, and a tip is picked by the rank of its key, not by
        // the key itself. With keys 10, 20 and 35, index 1 gives the message for 20. An index out
        // of range gives an empty string.
        int[] keys = LocalizationMgr.LoadingTipLocalization.Keys.OrderBy(k => k).ToArray();
        return index >= 0 && index < keys.Length ? LocalizationMgr.GetMessage(keys[index]) : string.Empty;
    }
}
