/*
 * Holds the patch-file version list and moves it between memory and an XML file at _FileLocation +
 * _FileName. The list holds a base version, an update URL, and items of file name, version and
 * description. LoadData reads the file, or takes text directly, and deserializes it into myData.
 * LoadData_Synchronization then resets StreamObjectDB and registers every item, so it only makes
 * sense after a successful load. SaveData serializes myData through
 * UserBase_XmlData.XmlSerializeObject and rewrites the file.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace RennoTro
{
/// <summary>
/// モバイルダウンロードデータ管理クラス
/// </summary>
[System.Serializable]
public class _GameBaseData
{
    /// <summary>
    /// Resources Patch Data BundleData
    /// </summary>
	public PatchFileVersion myData = new PatchFileVersion();

	[System.Serializable]
	public class AssetItem
	{
		public string fileName = string.Empty;
		/// <summary>
		/// A default of 1 matches the fallback used by StreamObjectDB.VersionStream.
		/// </summary>
		public int version = 1;
		public string desc = string.Empty;
	}

	[System.Serializable]
	public class PatchFileVersion
	{
		public int intDBBaseVersion;
		public string uptadeURL;
		public AssetItem[] assetItem;
	}

	[HideInInspector]
	private string _data;
	/// <summary>
	/// A relative path, resolved against the process working directory.
	/// </summary>
	public string _FileLocation = "./";
	public string _FileName = GamePath._gamebasedataFileName;

	public _GameBaseData ()
	{

	}

	private string UTF8ByteArrayToString (byte[] characters)
	{    
		UTF8Encoding encoding = new UTF8Encoding ();
		string constructedString = encoding.GetString (characters);    
		
		return (constructedString);    
	}    

	private byte[] StringToUTF8ByteArray (string pXmlString)
	{    
		UTF8Encoding encoding = new UTF8Encoding ();    
		byte[] byteArray = encoding.GetBytes (pXmlString);    
		return byteArray;
	}
	
	private string SerializeObject (object pObject, System.Type type)
	{
		string _resultString = null;
		                	
		MemoryStream    memoryStream = new MemoryStream();
		XmlSerializer   xs = new XmlSerializer(type);
		XmlTextWriter   xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
		
		xs.Serialize(xmlTextWriter, pObject);
		memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
		
		_resultString = UTF8ByteArrayToString(memoryStream.ToArray());
		return _resultString;
	}   
	private object DeserializeObject (string pXmlizedString, System.Type type)
	{
		XmlSerializer   xs = new XmlSerializer(type);    
		// The text is re-encoded to UTF-8 bytes so the serializer can read it as a stream.
		MemoryStream    memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));    
		return xs.Deserialize(memoryStream);    
	}
	
	private void LoadXML ()
	{
		// OpenText throws if the file is absent, and nothing here catches it, so LoadData passes
		// the exception on.
		System.IO.StreamReader sr_OpenText = System.IO.File.OpenText (_FileLocation + _FileName);
		string s = sr_OpenText.ReadToEnd ();
		sr_OpenText.Close ();
		this._data = s;
        Debug.Log( "File Read -> " + this._FileLocation + this._FileName );
	}
	
	public bool LoadData ()
	{
		this.LoadXML ();
		// Empty text returns false and leaves myData as it was; deserialization errors are not
		// caught here.
		if (this._data.ToString () != string.Empty) {
			this.myData = (PatchFileVersion) DeserializeObject (this._data, typeof(PatchFileVersion));
			return true;
		}
		Debug.LogWarning ("*** Error _GameBaseData LoadData");
		return false;
	}
    public bool LoadData(string text)
    {
        this._data = text;
        if (this._data.ToString() != string.Empty)
        {
            this.myData = (PatchFileVersion)DeserializeObject(this._data, typeof(PatchFileVersion));
            return true;
        }
        Debug.LogWarning("*** Error _GameBaseData LoadData");
        return false;
    }
    
    public void LoadData_Synchronization()
    {
        // Cleared first, so names from an earlier load are not rejected as duplicates.
        StreamObjectDB.Clear();
        // Items are registered in array order; a rejected item is logged and the loop continues.
        for (int index = 0; index < this.myData.assetItem.Length; ++index)
        {
            if (false == StreamObjectDB.AddStreamObject(this.myData.assetItem[index].fileName, this.myData.assetItem[index].version))
            {           
                Debug.LogError("*** Error StreamObjectDB name[" + this.myData.assetItem[index].fileName + "]");
            }
        }
    }

	private void CreateXML ()
	{
        StreamWriter sWriter;
        FileInfo fInfo = new FileInfo(this._FileLocation + this._FileName);

        // An existing file is deleted and recreated, so it ends up holding only the new text.
        if (!fInfo.Exists)
        {
            sWriter = fInfo.CreateText();
        }
        else
        {
            fInfo.Delete();
            sWriter = fInfo.CreateText();
        }

        sWriter.Write(this._data);
        sWriter.Close();
        Debug.Log("File written -> " + this._FileLocation + this._FileName);
    }


    public void SaveData()
    {
        // The single-quoted, declaration-free XML is still valid XML, so LoadData can read it
        // back.
        this._data = UserBase_XmlData.XmlSerializeObject(this.myData);
        CreateXML();
        Debug.Log(_data);
    }
}
}
