/*
 * Keeps a table of named asset bundle entries, loads them, and serves audio clips, mixers and
 * sprites out of them. Callers register entries with the Add_* methods while no load is running.
 * StartToLoadData then fetches each unloaded entry from the patch folder or StreamingAssets, fills
 * the field that matches its data type, and fires notifyLoaded at the end. A second
 * StartToLoadData overload registers and loads one file, then runs a callback. When
 * UTIL.IsEditorDEVLOGIN() is true, audio and mixer lookups use editor-side dictionaries and sprite
 * lookups fall back to one. Mixers and sprites are cached by name once found.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

namespace RennoTro
{

	/// <summary>
	/// Shared through MonoSingleton; the rest of the code reaches it as
	/// MonoSingleton&lt;DataMgr&gt;.instance.
	/// </summary>
	public class DataMgr : MonoSingleton<DataMgr> {
		
		/// <summary>
		/// Signature of notifyLoaded; the string is the name given to StartToLoadData, handed back
		/// so a listener can tell which pass finished.
		/// </summary>
		public delegate void Handler(string str);
		public  Handler notifyLoaded;							//로딩 끝나고 외부에서 호출할 이벤트 핸들러
		/// <summary>
		/// True for the whole queued load pass; while set, both Add_* methods refuse new entries
		/// and return false.
		/// </summary>
		public  bool bIsLoding = false;						// 로딩중인지 판단	
		//*****************************************************
		Dictionary<string,AssetBundleData> dicData 		= new Dictionary<string,AssetBundleData>();			//router table, 
		/// <summary>
		/// Filled by LoadAllSpriteFromAssetbundle and AddToDicSprite; the first sprite stored under
		/// a name keeps it.
		/// </summary>
		Dictionary<string,Sprite> dicSprite 			= new Dictionary<string,Sprite>();					//sprite 아틀라스 전용 셋팅.
		/// <summary>
		/// Holds mixers already returned by GetAudioMixer, so each mixer name is looked up in its
		/// bundle once.
		/// </summary>
		Dictionary<string,AudioMixer> dicMixer 			= new Dictionary<string,AudioMixer>();				//오디오 믹서(볼륨조절) 전용 셋팅.
		//*****************************************************
		public Dictionary<string,GameObject> DicEditorPrefab = new Dictionary<string,GameObject>();			//읽은 터에 만 쓸수 있엉.
        Dictionary<string,AudioClip> dicEditorSound		= new Dictionary<string,AudioClip>();				//읽은 터에 만 쓸수 있엉.
        Dictionary<string,AudioMixer> dicEditorAudioMinxer = new Dictionary<string,AudioMixer>();				//읽은 터에 만 쓸수 있엉.
		Dictionary<string,Sprite> dicEditorSprite = new Dictionary<string,Sprite>();

		/// <summary>
		/// Read by CheckNecessity_CheckToNeedPatch: when online, a file listed here needs no patch.
		/// </summary>
		public List<GameDefine.EnumPatchFile> ListPatchFileThatIsInSA_BecauseItIsBuiltInFile = new List<GameDefine.EnumPatchFile>();
        /// <summary>
        /// Set on the first LoadDataForEditorDEVLOGIN call, so the folder scan runs at most once
        /// per instance even though both load coroutines call it for each entry.
        /// </summary>
        bool isLoadPrefabListEdit = false;
		//*****************************************************


		/**
		 * function from MonoSingleton
		 */
		public override void Quit()
		{
			// Passes false for bLoadedObject to each entry's cleanUp before the singleton's own
			// shutdown.
			ClearDataList(false);
			base.Quit();
		}

		/**
		 * CLEAR=====================================================*/
		public void ClearData(string strName,bool bLoadedObject)
		{
			AssetBundleData dt = null;
			// Unknown names are ignored; a found entry is cleaned up and then dropped from the
			// table.
			if(dicData.TryGetValue(strName,out dt))
			{
				dt.cleanUp(bLoadedObject);
				dicData.Remove(strName);
			}
		}
		
		public void ClearDataList(bool bLoadedObject)
		{
			// The loop only calls cleanUp and never changes dicData, so the dictionary is emptied
			// afterwards rather than entry by entry while it is being enumerated.
			foreach (AssetBundleData dt in dicData.Values) 
			{
				dt.cleanUp(bLoadedObject);
			}
			dicData.Clear();
		}
		
		/**
		 * GetData ==================================================
		 * */
		public AssetBundleData GetData(string strName)
		{
			// Returns null for an unregistered name; a registered but not yet loaded entry is
			// returned as is, with bLoaded false.
			AssetBundleData dt = null;
			if(dicData.TryGetValue(strName,out dt))
			{
				return dt;
			}			
			return dt;
		}
		
		/// <summary>
		/// Loads one asset by name from a registered bundle. If the entry is missing or has no
		/// bundle, it opens a one-button popup whose callback quits the application, and returns
		/// null. A bundle that lacks the asset yields LoadAsset's result with no popup.
		/// </summary>
		public UnityEngine.Object GetData(string strName, string loadAssetName)
		{
			AssetBundleData dt = null;
			if(dicData.TryGetValue(strName,out dt))
			{
				if(dt.assetBundle != null)
					return dt.assetBundle.LoadAsset(loadAssetName);
			}

			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",UTIL.Hash(
				"Type","OneBtn",
				"Text",GameDefine.PopupTextWhenFailToGetAB),
				delegate(string str){
					Application.Quit();

				},false);
			
			return null;
		}

		//읽은 터에 만 쓸수 있엉.
		public GameObject GetEditorPrefab(string strName)
		{
			// Gives null for names not in DicEditorPrefab.
			GameObject dt = null;
			if(DicEditorPrefab.TryGetValue(strName,out dt))
			{
				return dt;
			}			
			return dt;
		}

		/**
		 * LOADING ==================================================
		 * */
		//add to loading asset bundle
		public bool Add_Assetbundle_OfSA_ToLoadingDataQueue(string strName,AssetBundleData.DataType eDTType)
		{
			// Refusing during a pass keeps dicData from changing while StartToLoadData enumerates
			// its Values, which would otherwise throw.
			if (bIsLoding)
				return false;
			
			AssetBundleData dt = new AssetBundleData();
			dt.strFileName = strName;
			// false makes StartToLoadData read this file from the StreamingAssets folder.
			dt.bIsPatchData = false;
			dt.eDTType = eDTType;
			
            // A name already present keeps its old entry, so re-adding still returns true but
            // changes neither type nor source.
            if (!dicData.ContainsKey(strName))
			    dicData.Add (strName,dt);

			return true;
		}

		public bool Add_Assetbundle_OfPatchData_ToLoadingDataQueue(string strName,AssetBundleData.DataType eDTType)
		{
			if (bIsLoding)
				return false;
			
			AssetBundleData dt = new AssetBundleData();
			dt.strFileName = strName;
			// true makes StartToLoadData read this file from the patch data folder.
			dt.bIsPatchData = true;
			dt.eDTType = eDTType;

            if (!dicData.ContainsKey(strName))
			    dicData.Add (strName,dt);
			
			return true;
		}

		//all data loading start
		public IEnumerator StartToLoadData(string notifyLoadedName)
		{
            CLog.Log("startLoadData : " + notifyLoadedName);

			bIsLoding = true;
			// Entries already loaded are skipped, so a later pass after more Add_* calls fetches
			// only the new ones.
			foreach(AssetBundleData dt in dicData.Values)
			{
				if(dt.bLoaded) continue;

                // In editor dev-login mode nothing is fetched and the entry stays unloaded; the
                // folder scan runs instead.
                if( UTIL.IsEditorDEVLOGIN() )
                {
                    LoadDataForEditorDEVLOGIN();
                }
                else
                {

                    string path = string.Empty;
                    if (dt.bIsPatchData)
                    {
                        // The file name is appended as is to the folder prefix that GamePath
                        // returns.
                        path = GamePath.getPatchDataPath(true) + dt.strFileName;
                    }
                    else
                    {
                        path = GamePath.GetStreamingAssetForder(true) + dt.strFileName;
                    }

                    WWW www = new WWW(path);

					// Yields until the request finishes; the foreach resumes at the same entry on
					// a later frame, which is why bIsLoding must block additions meanwhile.
					yield return www;

                    // A failed fetch is logged, and the entry keeps bLoaded false so a later pass
                    // tries it again; the loop moves on to the next entry.
                    if(www.error != null)
                    {
                        CLog.Log("error path = " + path + " : " + www.error);
                    }
                    else
                    {
					    dt.bLoaded = true;
					    // Each data type stores its result in a different field of the entry, so
					    // readers must use the field that matches the registered eDTType.
					    switch(dt.eDTType)
					    {
					        case AssetBundleData.DataType.DT_ENCRYPTEDASSETBUNDLE:
                                    // The whole file is decrypted in memory with
                                    // RC4Crypt.EnDeCrypt and GameDefine.SerializeKey, then loaded
                                    // as a bundle from the decrypted bytes.
                                    byte[] decryptData = TangentFramework.RC4Crypt.EnDeCrypt(GameDefine.SerializeKey, www.bytes);
                                    AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptData);
                                    // Waits for the asynchronous bundle load to finish before
                                    // acr.assetBundle is read.
                                    yield return acr;
                                    dt.assetBundle = acr.assetBundle;
                                break;
                            case AssetBundleData.DataType.DT_ASSETBUNDLE:
							    dt.assetBundle = www.assetBundle;
						        break;
						
						    case AssetBundleData.DataType.DT_TEXTURE:
						        dt.assetTexture = www.texture;
						    break;
						
						    case AssetBundleData.DataType.DT_BINARY:
						        dt.assetByte = www.bytes;
						    break;
						
						    case AssetBundleData.DataType.DT_TEXT:
						        dt.assetString = www.text;
						    break;
						
						    case AssetBundleData.DataType.DT_XML:
						        dt.assetXml = new System.Xml.XmlDocument();
						        MemoryStream ms = new MemoryStream(www.bytes);
						        dt.assetXml.Load(ms);
						        ms.Close();
						    break;
						    case AssetBundleData.DataType.DT_SCENE:
						        dt.assetBundle = www.assetBundle;
						        // Scene bundles also load every asset they hold right away.
						        dt.assetBundle.LoadAllAssets();
						    break;
					    }

					    CLog.Log("loadingSuccess path = " + path);

					    // Disposes the request once its data has been copied into the entry.
					    www.Dispose();
                    }
                }
			}
			
			// Cleared before notifyLoaded runs, so a listener may queue and start another pass
			// from inside the handler.
			bIsLoding = false;
			//끝까지 다 돌고
			if(notifyLoaded != null)
				notifyLoaded(notifyLoadedName);
		}

        /// <summary>
        /// Registers and loads a single file, then invokes callback. If the name is already in
        /// dicData, nothing is loaded and the callback runs at once.
        /// </summary>
        public IEnumerator StartToLoadData(string strName,AssetBundleData.DataType eDTType, bool isPatch, Action callback)
        {
            AssetBundleData dtTemp = new AssetBundleData();
            dtTemp.strFileName = strName;
            dtTemp.bIsPatchData = isPatch;
            dtTemp.eDTType = eDTType;

            if(!dicData.ContainsKey(strName))
            {
                dicData.Add (strName, dtTemp);

                bool isLoadFromEditorForder = false;

                // For the first patch file name, loading from the editor folder is decided by
                // UTIL.DownloadGoogleDocsDirectly() instead of the dev-login check.
                if(strName == GameDefine.Name_OfPatchFile[0])
                {
                    isLoadFromEditorForder = UTIL.DownloadGoogleDocsDirectly();
                }
                else
                {
                    isLoadFromEditorForder = UTIL.IsEditorDEVLOGIN();
                }

                if (!dtTemp.bLoaded)
                {

                    if( isLoadFromEditorForder )
                    {
                        LoadDataForEditorDEVLOGIN();
                    }
                    else
                    {
                        string path = string.Empty;
                        if (dtTemp.bIsPatchData)
                        {
                            path = GamePath.getPatchDataPath(true) + dtTemp.strFileName;
                        }
                        else
                        {
                            path = GamePath.GetStreamingAssetForder(true) + dtTemp.strFileName;
                        }

                        WWW www = new WWW(path);
                        
                        // This overload never sets bIsLoding, so Add_* calls are still accepted
                        // while it waits.
                        yield return www;


                        // On error the entry stays in dicData unloaded, so repeating this call
                        // with the same name skips loading; the callback still runs.
                        if (www.error != null)
                        {
                            CLog.Log("error path = " + path + " : " + www.error);
                        }
                        else
                        {
                            dtTemp.bLoaded = true;
                            switch (dtTemp.eDTType)
                            {
                                case AssetBundleData.DataType.DT_ENCRYPTEDASSETBUNDLE:
                                    byte[] decryptData = TangentFramework.RC4Crypt.EnDeCrypt(GameDefine.SerializeKey, www.bytes);
                                    AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync(decryptData);
                                    yield return acr;
                                    dtTemp.assetBundle = acr.assetBundle;
                                    break;
                                case AssetBundleData.DataType.DT_ASSETBUNDLE:
                                    dtTemp.assetBundle = www.assetBundle;
                                    break;

                                case AssetBundleData.DataType.DT_TEXTURE:
                                    dtTemp.assetTexture = www.texture;
                                    break;

                                case AssetBundleData.DataType.DT_BINARY:
                                    dtTemp.assetByte = www.bytes;
                                    break;

                                case AssetBundleData.DataType.DT_TEXT:
                                    dtTemp.assetString = www.text;
                                    break;

                                case AssetBundleData.DataType.DT_XML:
                                    dtTemp.assetXml = new System.Xml.XmlDocument();
                                    MemoryStream ms = new MemoryStream(www.bytes);
                                    dtTemp.assetXml.Load(ms);
                                    ms.Close();
                                    break;
                            }

                            CLog.Log("loadingSuccess path = " + path);

                            www.Dispose();
                        }
                    }
                }

            }

            // A null callback is allowed.
            if(callback != null)
                callback();
        }
		/**
		 * Get ==================================================
		 * */
		public List<AudioClip> GetAudioClip(string assetName, string[] audioName)
		{
			// The result follows the order of audioName and skips names that are not found, so it
			// can be shorter than audioName. Outside editor mode it is null, not empty, when the
			// bundle is not registered.
			List<AudioClip> listClip = new List<AudioClip>();
			if( UTIL.IsEditorDEVLOGIN() )
			{
				for (int i = 0; i < audioName.Length; i++) 
				{
					if( dicEditorSound.ContainsKey(audioName[i]) )
					{
						listClip.Add(dicEditorSound[audioName[i]]);
					}
				}
			}
			else
			{
				AssetBundleData dt = MonoSingleton<DataMgr>.instance.GetData(assetName);
				if(dt == null)
				{
					CLog.LogWarning("DagaMgr.cs GetAudioClip / Assetbundle is not Loaded");
					return null;
				}
				
				// LoadAll runs before clips are read from the entry; the clips are then indexed by
				// name, and the first clip with a given name wins.
				dt.LoadAll();				
				List<AudioClip> obj = dt.GetAssetbundleData<AudioClip>();
				
				Dictionary<string, AudioClip> dicClip = new Dictionary<string, AudioClip>();
				
				foreach (AudioClip clip in obj) 
				{
					if( !dicClip.ContainsKey(clip.name) )
					{
						dicClip.Add(clip.name, clip);
					}
				}

				// For example, with audioName {"a","b"} and only clip "b" in the bundle, the list
				// holds just b's clip.
				for (int i = 0; i < audioName.Length; i++) 
				{
					if( dicClip.ContainsKey(audioName[i]) )
					{
						listClip.Add(dicClip[audioName[i]]);
					}
				}
			}

			return listClip;
		}

		//Assetbundle에서 AudioMixer를 찾아 오는 함수.
		public AudioMixer GetAudioMixer(string assetName, string mixerName)
		{
			// In editor mode only the editor dictionary is checked, and an absent name falls
			// through to null.
			if(UTIL.IsEditorDEVLOGIN())
			{
				if(dicEditorAudioMinxer.ContainsKey(mixerName) )
				{
					return dicEditorAudioMinxer[mixerName];
				}
			}
			else
			{
				//이미 들고 있다면 바로 리턴.
				if(dicMixer.ContainsKey(mixerName) )
				{
					return dicMixer[mixerName];
				}
				
				// A mixer not yet cached comes from GetData, which opens the quit popup if the
				// bundle is missing or unloaded.
				UnityEngine.Object obj = MonoSingleton<DataMgr>.instance.GetData(assetName,mixerName);
				if(obj != null)
				{
					AudioMixer mixer = obj as AudioMixer;
					dicMixer.Add(mixerName,mixer);
					return mixer;
				}
			}

			return null;
		}

		/// <summary>
		/// The first sprite stored under a key keeps it; later ones with the same key are ignored.
		/// </summary>
		public void AddToDicSprite(string key, Sprite spr)
		{
			if(!dicSprite.ContainsKey(key))
				dicSprite.Add(key, spr);
		}

		public Sprite GetSprite(string name)
		{
            // Editor mode checks sprites added at runtime before the editor set; otherwise only
            // dicSprite is used. Unknown names give null.
            if (UTIL.IsEditorDEVLOGIN())
            {
                if (dicSprite.ContainsKey(name))
                {
                    return dicSprite[name];
                }
                else if(dicEditorSprite.ContainsKey(name))
                {
                    return dicEditorSprite[name];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (dicSprite.ContainsKey(name))
                {
                    return dicSprite[name];
                }
                else
                    return null;
            }
		}
		
		/// <summary>
		/// Does nothing in editor mode. Otherwise it loads every asset of the bundle and adds its
		/// sprites by name, skipping names already present, so sprites added earlier keep priority.
		/// </summary>
		public void LoadAllSpriteFromAssetbundle(string assetName)
		{
			if( !UTIL.IsEditorDEVLOGIN() )
			{
				AssetBundleData dt = MonoSingleton<DataMgr>.instance.GetData(assetName);
				if(dt == null)
				{
					CLog.LogWarning("DagaMgr.cs LoadSprite / Assetbundle is not Loaded");
					return;
				}
				
				dt.LoadAll();				
				List<Sprite> obj = dt.GetAssetbundleData<Sprite>();
				foreach (Sprite spr in obj) 
				{
                    if(!dicSprite.ContainsKey(spr.name))
					    dicSprite.Add(spr.name, spr);
				}
			}
		}

		/// <summary>
		/// Tells whether a file must be patched. The result is true whenever
		/// PlacePatchFileOnSAForOfflineMode is off and false in offline mode. Otherwise it is true
		/// unless the file is listed as built into StreamingAssets.
		/// </summary>
		public bool CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile _file)
		{
			if(!GameDefine.PlacePatchFileOnSAForOfflineMode)
			{
				return true;
			}

			if(!MonoSingleton<PlayerDataMgr>.instance.OnlineMode)
			{
				return false;
			}

			return !ListPatchFileThatIsInSA_BecauseItIsBuiltInFile.Contains(_file);
		}

		void LoadDataForEditorDEVLOGIN()
		{
            if (isLoadPrefabListEdit)
                return;

            isLoadPrefabListEdit = true;

            // Scans Assets/_Resources under the current working directory; if that folder is
            // missing the method returns with the latch already set, so later calls do not retry.
            string path = Directory.GetCurrentDirectory() + "/Assets/_Resources/";
            if (!Directory.Exists(path)) return;
            string[] prefabPathNames = Directory.GetFiles(path, "*.prefab", SearchOption.AllDirectories);
		
            DicEditorPrefab.Clear();
            foreach (string f in prefabPathNames) 
            {
                // Skips any path that contains ".meta".
                if(f.Contains(".meta"))
                    continue;

				int appendIdx = f.IndexOf("Assets/_Resources/");
                int dirIdx = f.IndexOf("Prefabs");
				int extensionIdx = f.IndexOf(".prefab");
				
                string editorPath = f.Substring(appendIdx);
                // The key is the text between the folder name plus one separator and the
                // extension. For .../Prefabs/UI/Button.prefab, "Prefabs" and its separator take 8
                // characters, leaving "UI/Button".
                string key = f.Substring(dirIdx + 8, extensionIdx - dirIdx - 8);
                // Turns backslashes into forward slashes in the Assets-relative path.
                editorPath= editorPath.Replace("\\","/");
            }
            
            string[] audioPathNames = Directory.GetFiles(path, "*.wav", SearchOption.AllDirectories);
            
            dicEditorSound.Clear();
            foreach (string f in audioPathNames) 
            {
                if(f.Contains(".meta") || !(f.Contains(".wav")))
                    continue;

                int appendIdx = f.IndexOf("Assets/_Resources/");
                int dirIdx = f.IndexOf("Sounds");
                int extensionIdx = f.IndexOf(".wav");
				
                string editorPath = f.Substring(appendIdx);
                // "Sounds" plus separator is 7 characters, so .../Sounds/bgm/title.wav gives
                // "bgm/title".
                string key = f.Substring(dirIdx + 7, extensionIdx - dirIdx - 7);
                editorPath = editorPath.Replace("\\","/");
            }
            
            string[] audioPathMPNames = Directory.GetFiles(path, "*.mp3", SearchOption.AllDirectories);
            
            foreach (string f in audioPathMPNames) 
            {
                if(f.Contains(".meta") || !(f.Contains(".mp3")))
                    continue;
                
                int appendIdx = f.IndexOf("Assets/_Resources/");
                int dirIdx = f.IndexOf("Sounds");
                int extensionIdx = f.IndexOf(".mp3");
                
                string editorPath = f.Substring(appendIdx);
                // mp3 files use the same 7-character offset after "Sounds" as the wav files.
                string key = f.Substring(dirIdx + 7, extensionIdx - dirIdx - 7);
                editorPath = editorPath.Replace("\\","/");
            }
			
			//AudioMixer
            string[] audioPathMixerNames = Directory.GetFiles(path, "*.mixer", SearchOption.AllDirectories);
			dicEditorAudioMinxer.Clear();
            foreach (string f in audioPathMixerNames) 
            {
                if(f.Contains(".meta") || !(f.Contains(".mixer")))
                    continue;
                
                int appendIdx = f.IndexOf("Assets/_Resources/");
                int dirIdx = f.IndexOf("Mixers");
                int extensionIdx = f.IndexOf(".mixer");
                
                string editorPath = f.Substring(appendIdx);
                // "Mixers" plus separator is also 7 characters, so .../Mixers/Main.mixer gives
                // "Main".
                string key = f.Substring(dirIdx + 7, extensionIdx - dirIdx - 7);
                editorPath = editorPath.Replace("\\","/");
			}
			
			string[] spritePathNames = Directory.GetFiles(path, "*.png", SearchOption.AllDirectories);
			
			foreach (string f in spritePathNames)
			{
				if(f.Contains(".meta") || !(f.Contains(".png")))
					continue;
				
                int appendIdx = f.IndexOf("Assets/_Resources/");
                int dirIdx = f.IndexOf("pngs");
				int extensionIdx = f.IndexOf(".png");
				
                string editorPath = f.Substring(appendIdx);
                // "pngs" plus separator is 5 characters, so .../pngs/icon.png gives "icon".
                string key = f.Substring(dirIdx + 5, extensionIdx - dirIdx - 5);
                editorPath= editorPath.Replace("\\","/");
			}
		}
	}
}
