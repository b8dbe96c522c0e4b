/*
 * Holds one loaded resource whose kind is tagged by eDTType, with one of several payload fields
 * (bundle, texture, bytes, XML, string) filled. For bundles, LoadAll must run first to cache every
 * asset into loadObject. The lookup methods then scan that cache by exact runtime type, and they
 * return an empty list or false until both the bundle and the cache exist. cleanUp unloads the
 * bundle but leaves loadObject and assetBundle set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace RennoTro
{

/// <summary>
/// AssetBundleから読み込んだデータを保持するクラス
/// </summary>
public class AssetBundleData
{
    /// <summary>
    /// 保持するデータタイプ
    /// </summary>
    public enum DataType
    {
        /// <summary>未定義</summary>
        DT_NONE = 0,
        /// <summary>暗号化アセットバンドル/データ</summary>
        DT_ENCRYPTEDASSETBUNDLE,
        /// <summary>アセットバンドル/データ</summary>
        DT_ASSETBUNDLE,
        /// <summary>テクスチャ/データ</summary>
        DT_TEXTURE,
        /// <summary>バイナリデータ/データ</summary>
        DT_BINARY,
        /// <summary>テキストデータ/データ</summary>
        DT_TEXT,
        /// <summary>XMLデータ/データ</summary>
        DT_XML,
        DT_SCENE,
    };

    /// <summary>
    /// Names which payload field is meant to be read; nothing in this class sets or checks it.
    /// </summary>
    public DataType      eDTType;
    public bool          bLoaded;
    public AssetBundle   assetBundle;
    public Texture2D     assetTexture;
    public byte[]        assetByte;
    public XmlDocument   assetXml;
    public string        strFileName = string.Empty; //リクエストしたファイル名
    public bool          bIsPatchData = true;
    public string        assetString = string.Empty;
    /// <summary>
    /// Cache filled by LoadAll; while it is null, every lookup returns empty or false.
    /// </summary>
    private UnityEngine.Object[] loadObject;


    public AssetBundleData()
	{
	}

	~AssetBundleData()
	{
	}

    /// <summary>
    /// アセットバンドルを開放します。
    /// アセットバンドルがなければ何もしません。
    /// </summary>
    /// <param name="bLoadedObject">true:ロードされたオブジェクトも開放 / false:ロードされたオブジェクトは維持</param>
    public void cleanUp( bool bLoadedObject )
    {
        // Entries holding only a texture, bytes or text have no bundle, so cleanUp does nothing
        // for them. Passing true also destroys objects already loaded from the bundle, including
        // those cached in loadObject.
        if( assetBundle != null )
        {
            assetBundle.Unload( bLoadedObject );
        }
    }

    public void LoadAll()
    {
        // Needs assetBundle to be non-null; all assets are loaded at once, so later lookups are
        // in-memory scans.
        loadObject = assetBundle.LoadAllAssets();
    }
    
    public List<string> getPrefebListAB()
    {
        List<string> list = new List<string>();
        if (assetBundle == null || loadObject == null)
        {
            return list;
        }
        foreach (UnityEngine.Object item in loadObject)
        {
            // Exact type comparison, so subclasses of GameObject would not match.
            if (item.GetType() == typeof(GameObject))
            {
                GameObject obj = item as GameObject;
                // Contains, not StartsWith: both "P_Box" and "UI_P_Box" are listed.
                if (obj.name.Contains("P_"))
                {
                    list.Add(item.name);
                }
            }
        }
        return list;
    }

	/// <summary>
    /// LoadAll()の後に使用してください。
    /// 名前で読みたいアセットを選びます。
    /// 見つからない場合は null になります。
    /// </summary>
    /// <typeparam name="T"> ロードしたいアセットの型 </typeparam>
    /// <param name="_assetbundleName"> ロードしたいアセットの名前 </param>
    /// <param name="_assetData"> ロードされたアセット </param>
    /// <returns></returns>
    public bool GetAssetbundleData<T>(string _assetbundleName, out T _assetData) 
		where T : UnityEngine.Object
    {
        if (assetBundle == null || loadObject == null)
        {
            _assetData = null;
            return false;
        }
        foreach (UnityEngine.Object item in loadObject)
        {
            // Exact type match, so asking for a base type never matches; T = Texture does not
            // return a Texture2D asset.
            if (item.GetType() == typeof(T))
            {
                T obj = item as T;
                // Case-sensitive comparison; the first match in LoadAllAssets order wins, and
                // later duplicates are ignored.
                if (obj.name.Equals(_assetbundleName))
                {
                    _assetData = obj;
                    return true;
                }
            }
        }
        _assetData = null;
        return false;
    }
    
    /// <summary>
    /// LoadAll()の後に使用してください。
    /// </summary>
    /// <returns></returns>
    public List<T> GetAssetbundleData<T>()
        where T : UnityEngine.Object
    {
        List<T> list = new List<T>();

        if (assetBundle == null || loadObject == null)
        {
            return list;
        }

        foreach (UnityEngine.Object item in loadObject)
        {
            if (item.GetType() == typeof(T))
            {
                // Results keep the order in which LoadAllAssets returned them.
                list.Add(item as T);
            }
        }

        return list;
    }
}
}
