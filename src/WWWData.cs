// A table's text: read from the loaded table bundle (asset named by the gid), or by WWW from the server when UTIL.DownloadGoogleDocsDirectly says so.
using System.Collections;
using RennoTro;
using TangentFramework;
using UnityEngine;

public class WWWData
{
    public delegate void Callback(WWWData docs);

    public string dataString;
    public string[] Lines;

    /// <summary>
    /// Null text becomes empty, and carriage returns are removed before splitting on newlines;
    /// empty text gives Lines {""}, which the tab reader drops as blank, yielding an empty table.
    /// </summary>
    WWWData(string text)
    {
        dataString = text ?? string.Empty;
        Lines = dataString.Replace("\r", string.Empty).Split('\n');
    }

    public T GetInstance<T>()
    {
        // GameDefine.IsTableEncodedAsJson picks the reader: the whole text as JSON, or the lines
        // as a tab-separated sheet.
        return GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<T>(dataString) : Utils.GetInstance_Docs<T>(Lines);
    }

    // Loader's sample sheet: driveKey names the table bundle in StreamingAssets that holds the table gid.
    public static void RequestReadFromGoogleDrive(string driveKey, long gid, Callback callback)
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(GamePath.GetStreamingAssetForder(false) + driveKey);
        TextAsset asset = bundle != null ? bundle.LoadAsset<TextAsset>(gid.ToString()) : null;
        if (asset == null)
            CLog.LogError("WWWData / table " + gid + " is not in the bundle " + driveKey);
        // The callback runs before this method returns, with empty text if the bundle or the table
        // is missing.
        callback(new WWWData(asset != null ? asset.text : string.Empty));
    }

    public static void RequestReadFromGoogleDrive(long gid, Callback callback)
    {
        if (UTIL.DownloadGoogleDocsDirectly())
        {
            // Here the callback runs later, when the download coroutine on DataMgr.instance
            // finishes.
            DataMgr.instance.StartCoroutine(Download(gid, callback));
            return;
        }
        string bundleName = GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.GoogleDataTable];
        AssetBundleData data = DataMgr.instance.GetData(bundleName);
        TextAsset asset = data != null && data.assetBundle != null ? data.assetBundle.LoadAsset<TextAsset>(gid.ToString()) : null;
        if (asset == null)
            CLog.LogError("WWWData / table " + gid + " is not in the bundle " + bundleName);
        // A missing table gives "[]" in JSON mode, since JsonSerializer throws on empty input, so
        // GetInstance returns an empty collection.
        callback(new WWWData(asset != null ? asset.text : (GameDefine.IsTableEncodedAsJson ? "[]" : string.Empty)));
    }

    static IEnumerator Download(long gid, Callback callback)
    {
        WWW www = new WWW(GamePath.ServerUrl + "/docs/" + gid);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
            CLog.LogError("WWWData / table " + gid + " : " + www.error);
        // A failed download is logged but the callback still runs, with the same fallback text as
        // a missing table.
        callback(new WWWData(string.IsNullOrEmpty(www.error) ? www.text : (GameDefine.IsTableEncodedAsJson ? "[]" : string.Empty)));
    }
}
