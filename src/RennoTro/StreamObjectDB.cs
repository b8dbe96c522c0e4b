/*
 * Static registry built from a patch-file version list. DicPatchFile maps each file name to its
 * requested version. AddStreamObject gives each new name one of three outcomes: it is recorded as
 * a built-in file in DataMgr, queued in ListDownloadPatchFile, or simply registered. Clear must
 * run before a fresh list is registered, because a repeated key is rejected with an error log.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RennoTro
{

public static class StreamObjectDB
{
    public static Dictionary<string, int> DicPatchFile = new Dictionary<string, int>();
    
    /// <summary>
    /// ダウンロードが必要なパッチファイルのリスト
    /// </summary>
    public static List<string> ListDownloadPatchFile = new List<string>();

    public static void Clear()
    {
        // Replaces the collections instead of emptying them, so references taken earlier still see
        // the old contents.
        DicPatchFile = new Dictionary<string, int>();
        ListDownloadPatchFile = new List<string>();
    }

    public static bool AddStreamObject(string _key, int _version)
    {
        if (false == DicPatchFile.ContainsKey(_key))
        {
            DicPatchFile.Add(_key, _version);

            //内蔵されているパッチファイルのバージョンが要求バージョン以上であれば
            //内蔵ファイルのリストに入れる。
            int eFile = Radical.FindIndex(GameDefine.Name_OfPatchFile, str => str == _key);
			int ver_PatchFile = GameDefine.Version_PatchFile [eFile];

			// Built-in wins when the bundled version is at least the requested one and offline
			// placement is on. For example, bundled 3 and requested 2 gives built-in, with no
			// download check.
			if (ver_PatchFile >= _version && true == GameDefine.PlacePatchFileOnSAForOfflineMode)
            {
                DataMgr.instance.ListPatchFileThatIsInSA_BecauseItIsBuiltInFile.Add((GameDefine.EnumPatchFile)eFile);
                return true;
            }


            // PlayerPrefsに保管されているバージョンが低い場合、
            // またはファイルが存在しない場合はダウンロード対象にする。
            else if (UTIL.PreGetInt(_key, 0) < _version || GameDefine.AlwaysDownloadPatchFile)
            {
                // Reached when the PlayerPrefs version (0 if the key is absent) is below the
                // request, for example stored 2 and requested 3, or when forced download is on.
                ListDownloadPatchFile.Add(_key);
            }
            else
            {
                // The stored version is current, so the file is downloaded only if it is missing
                // from the patch data folder.
                FileInfo fInfo = new FileInfo(GamePath.getPatchDataPath(false) + _key);

                if (false == fInfo.Exists)
                {
                    ListDownloadPatchFile.Add(_key);
                }
            }
            return true;
        }
		CLog.LogError("** Error StreamObjectDB AddStreamObject [" + _key + "] Version[" + _version + "]");
        return false;
    }

    /// <summary>
    /// 登録されているパッチファイルのバージョンを返す。
    /// 登録されていない場合は 1 を返す。
    /// </summary>
    /// <param name="_key"></param>
    /// <returns></returns>
    public static int VersionStream(string _key)
    {
        if (DicPatchFile.ContainsKey(_key))
        {
            return DicPatchFile[_key];
		}
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			CLog.LogWarning("** Error VersionStream [" + _key + "] Count[" + DicPatchFile.Count + "]");
		}
		// Unregistered keys fall back to 1, the same default as AssetItem.version.
		return 1;
    }
}
}
