/*
 * Runs a patch pass as a chain of Unity coroutines started from StartPatch. It first fetches and
 * parses a base-data file from the file server to compare versions, then deletes any existing
 * copies of the files in StreamObjectDB.ListDownloadPatchFile and downloads each one into the
 * patch data folder. Android downloads through WebClient with a completion callback, and other
 * platforms through WWW with a progress-polling coroutine. Every step shares the errorCode field,
 * checks it before going on and stops at the first failure, while Update runs a connection timeout
 * alongside. Callers read the current file, progress and error through the getters, and
 * notifyComplete fires at the end whatever the outcome.
 */
using UnityEngine;
using System.IO;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Xml.XPath;

namespace RennoTro
{
    /// <summary>
    /// As a MonoBehaviour it can run coroutines with StartCoroutine and receives Update every
    /// frame, which the timeout depends on.
    /// </summary>
    public class PatchMgr : MonoSingleton<PatchMgr>
    {
        //EnumError에 추가할 참조 변수 및 오류 발생 코드들
        #region 오류 변수 및 코드 지점	
        public enum enumError : int
        {
            /// <summary>
            /// Negative values come from base-data or file failures, and positive ones from the
            /// version check and the connection timeout; StartPatch moves to the download stage
            /// only while the value is None.
            /// </summary>
            PatchFileDownLoadError = -101,
            OldFileIsExist = -100,
            FailLoad_PatchFileVersionXML = -3, //패치에 필요한 BaseData 파일을 가져옴에 있어 실패하였음.
            LoadError_PatchFileVersionXML = -2, //패치에 필요한 BaseData 파일 Parse에 실패하였음. 
            FailDownlad_PatchFileVersionXML = -1, //패치에 필요한 BaseData 파일 다운로드에 실패하였음.
            None = 0,
            NeedToInstallNewVersionClient = 1, //현재 버전보다 큰 버전의 파일이 존재하였음. 이 경우 마켓에서 신 버전 설치 요구함.
            IsNotAbleToConnectServer = 2, //서버에 연결할 수 없음.
        }
        /// <summary>
        /// On Android, downloadFileCompleted also reads this to know which file just finished.
        /// </summary>
        string curDownFile = string.Empty;
        PatchMgr.enumError errorCode = PatchMgr.enumError.None;
        /// <summary>
        /// Per-file progress from 0 to 1; allFileProgress adds it to the finished-file count, e.g.
        /// the second of four files half done gives (1 + 0.5) / 4 = 0.375.
        /// </summary>
        float curFileProgress = 0.0f;
        float allFileProgress = 0.0f;

        /// <summary>
        /// Seconds accumulated by Update while the base-data request is pending.
        /// </summary>
        float elapseTimeFromConnectPatchServer = 0.0f;
        bool openedPopupForFailConnectPatchServer = false;

        /// <summary>
        /// Set just before and just after yielding on the base-data request; the timer runs only
        /// between the two.
        /// </summary>
        bool startConnectPatchServer = false;
        bool finishConnectPatchServer = false;
        #endregion 오류 변수 및 코드 지점

        public delegate void Handler();
        /// <summary>
        /// Invoked once at the end of StartPatch, on success or failure alike, so the receiver must
        /// check GetErrorCode.
        /// </summary>
        public PatchMgr.Handler notifyComplete;

        public string GetCurDownloadFile() { return curDownFile; }
        public float GetCurFileProgress() { return curFileProgress; }
        public float GetAllFileProgress() { return allFileProgress; }

        public PatchMgr.enumError GetErrorCode() { return errorCode; }

        /// <summary>
        /// StartPatch calls this first so an earlier run's error or timer cannot block a new run;
        /// the Android download flag and finished-file list are not cleared here.
        /// </summary>
        public void Reset()
        {
            curDownFile = string.Empty;
            errorCode = PatchMgr.enumError.None;
            curFileProgress = 0.0f;
            allFileProgress = 0.0f;

            elapseTimeFromConnectPatchServer = 0.0f;
            openedPopupForFailConnectPatchServer = false;
            startConnectPatchServer = false;
            finishConnectPatchServer = false;
        }

        void Update()
        {
            if (startConnectPatchServer == true && finishConnectPatchServer == false && openedPopupForFailConnectPatchServer == false)
            {
                elapseTimeFromConnectPatchServer = elapseTimeFromConnectPatchServer + Time.smoothDeltaTime;
           }


            // Fires only once; the pending request is not cancelled, but because errorCode is no
            // longer None when it returns, parsing is skipped and StartPatch skips the downloads.
            if (elapseTimeFromConnectPatchServer > GameDefine.MaxWaitingTime_ConnectPatchServer && openedPopupForFailConnectPatchServer == false)
            {
                openedPopupForFailConnectPatchServer = true;
                errorCode = PatchMgr.enumError.IsNotAbleToConnectServer;
            }
        }

		#region XML Parsing

	    /// <summary>
	    /// Ends with no error in editor dev login or offline mode, so StartPatch then works on
	    /// whatever ListDownloadPatchFile already holds.
	    /// </summary>
	    private IEnumerator StartDownload_PatchFileVersion()
        {
            if(UTIL.IsEditorDEVLOGIN())
            {
                yield break;
            }

            if (MonoSingleton<PlayerDataMgr>.instance.OnlineMode == false)
            {
                yield break;
            }

            UTIL.DeleteInternetHistory();
			
           	string urlGameBaseDB = GamePath.getFileServer(false) + GamePath._gamebasedataFileName;
			
			WWW wwwGameBaseDB = new WWW(urlGameBaseDB);
			
            startConnectPatchServer = true;
			yield return wwwGameBaseDB;
            finishConnectPatchServer = true;

        // A non-empty error string wins; otherwise a finished request is parsed, and an unfinished
        // one counts as a load failure.
        if(!System.String.IsNullOrEmpty(wwwGameBaseDB.error))
        {
            errorCode = PatchMgr.enumError.FailDownlad_PatchFileVersionXML;
            CLog.Log("PatchMgr.cs StartDownload_PatchFileVersion / " + wwwGameBaseDB.error);
        }
        else if(wwwGameBaseDB.isDone) 
        {
			// Skips parsing when the timeout already set an error during the wait.
			if(errorCode == PatchMgr.enumError.None)
			{
				// keep parsing
				_GameBaseData gamedata =  new _GameBaseData();
                bool isLoad = false;
                // An empty body leaves isLoad false, which reports LoadError_PatchFileVersionXML.
                if(!string.IsNullOrEmpty(wwwGameBaseDB.text))
                {
                    isLoad = gamedata.LoadData(wwwGameBaseDB.text);
                }
                 
                if(isLoad == false)
                    errorCode = PatchMgr.enumError.LoadError_PatchFileVersionXML;

                if(errorCode == PatchMgr.enumError.None)
                {
                    // E.g. Version_Client 5 against intDBBaseVersion 6 sets
                    // NeedToInstallNewVersionClient, and a non-empty update URL replaces
                    // MarketURL_AOS; LoadData_Synchronization below still runs in this case, since
                    // the check above came first.
                    if (GameDefine.Version_Client < gamedata.myData.intDBBaseVersion)
                    {
                        errorCode = PatchMgr.enumError.NeedToInstallNewVersionClient;

                        if(string.IsNullOrEmpty(gamedata.myData.uptadeURL) == false && string.IsNullOrEmpty(gamedata.myData.uptadeURL) == false)
                        {
                            GamePath.MarketURL_AOS = gamedata.myData.uptadeURL;
                        }

                    }

                    gamedata.LoadData_Synchronization();
                }
			}
        } 
        else 
        {
            errorCode = PatchMgr.enumError.FailLoad_PatchFileVersionXML;
        }

        if (errorCode == PatchMgr.enumError.None)
        {
            yield return new WaitForSeconds(0.0f);     
        }
   	}

		
		#endregion XML Parsing
		
		#region Downloading Files
		/// <summary>
		/// With a base path ending in a separator, appending "_" and taking the directory name
		/// yields the folder itself; the joined name must then resolve strictly under it, so
		/// "a/b.dat" passes and "../x" fails. Any exception from path resolution also counts as
		/// outside.
		/// </summary>
		private static bool IsInPatchFolder(string fileName)
		{
			string basePath = GamePath.getPatchDataPath(false);
			try
			{
				string baseDir = Path.GetDirectoryName(Path.GetFullPath(basePath + "_")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				string target = Path.GetFullPath(basePath + fileName);
				return target.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Runs beside the yield on www in downloadFiles, sampling every 0.2 s; the final
		/// assignment lands the overall value on (curIdx + 1) / allCount.
		/// </summary>
		IEnumerator checkProgressFile(WWW www, string fileName, int curIdx, int allCount)
		{
			curDownFile = fileName;
		
			while (www.isDone == false) 
			{
				yield return new WaitForSeconds(0.2f);
				curFileProgress = www.progress;
				allFileProgress = (curIdx + curFileProgress) / allCount;
			}
			
			curFileProgress = 1.0f;
			allFileProgress = (curIdx + curFileProgress) / allCount;

		}
		
		/// <summary>
		/// Fetches files one at a time; any failure sets errorCode and breaks, so later files are
		/// never requested.
		/// </summary>
		public IEnumerator downloadFiles()
        {
			//Start download
			int nCurIdx = 0;

			foreach(string fileInfo in StreamObjectDB.ListDownloadPatchFile)
			{
				if(!IsInPatchFolder(fileInfo))
				{
                    errorCode = PatchMgr.enumError.PatchFileDownLoadError;
					CLog.Log("PatchMgr.cs downloadFiles / invalid file name : " + fileInfo);
					break;
				}

				// A file still present after DeletePatchFiles stops the run with OldFileIsExist
				// rather than being overwritten.
				FileInfo fiInfo = new FileInfo(GamePath.getPatchDataPath(false)+fileInfo);
				
				//이전 버전 파일이 있을 경우 체크
				if(fiInfo.Exists)
				{
                    errorCode = PatchMgr.enumError.OldFileIsExist;
					CLog.Log("PatchMgr.cs downloadFiles / fiInfo.Exists == true");
					break;
				}
				
				WWW wwwFile = new WWW(GamePath.getFileServer(false) + fileInfo);
				
				//다운 스레드
				StartCoroutine(checkProgressFile(wwwFile,fileInfo,nCurIdx,StreamObjectDB.ListDownloadPatchFile.Count));
				
				yield return wwwFile;
				
				if (wwwFile.error != null)
				{
                    errorCode = PatchMgr.enumError.PatchFileDownLoadError;
					CLog.Log("PatchMgr.cs downloadFiles / "+wwwFile.error+": "+wwwFile.url);
					wwwFile.Dispose();
					break;
				}

                // The folder is created lazily, right before the first write.
                DirectoryInfo diInfo = new DirectoryInfo(GamePath.getPatchDataPath(false));
                if(!diInfo.Exists)
                    diInfo.Create();

                FileStream fs = new FileStream(GamePath.getPatchDataPath(false)+fileInfo, FileMode.Create, FileAccess.Write);
                
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(wwwFile.bytes);
                writer.Close();
                fs.Close();
                wwwFile.Dispose();

                // Incremented only after the write, so the next file's progress starts from the
                // finished count.
                nCurIdx++;
                // Each version is recorded right after its file is written, so a later failure
                // leaves earlier files recorded.
                UTIL.PreSetInt(fileInfo, StreamObjectDB.DicPatchFile[fileInfo]);
                CLog.Log(string.Format("***PatchMgr.cs downloadFiles fileInfo = {0}, version = {1}", fileInfo, StreamObjectDB.DicPatchFile[fileInfo]));
			}
		}

        /// <summary>
        /// Shared with downloadFileCompleted; it keeps at most one WebClient download in flight, so
        /// curDownFile always names the file that completed.
        /// </summary>
        bool isDownloadingPatchfileNow = false;
        /// <summary>
        /// Versions for these names are recorded only after every download has ended.
        /// </summary>
        List<string> listForSavePatchVersion = new List<string>();
        
        IEnumerator downloadPatchFiles()
        {   
            DirectoryInfo diInfo = new DirectoryInfo(GamePath.getPatchDataPath(false));
            if(!diInfo.Exists)
                diInfo.Create();
            
            listForSavePatchVersion.Clear();
            
            foreach(string fileInfo in StreamObjectDB.ListDownloadPatchFile)
            {   
                // Waits at least one frame, then until the previous download's callback clears the
                // flag.
                do
                {
                    yield return null;
                } while(isDownloadingPatchfileNow);

                // Sees a failure set by the callback for the previous file before starting the
                // next.
                if(errorCode != PatchMgr.enumError.None)
                    break;

                if(!IsInPatchFolder(fileInfo))
                {
                    errorCode = PatchMgr.enumError.PatchFileDownLoadError;
                    CLog.Log("PatchMgr.cs downloadFiles / invalid file name : " + fileInfo);
                    break;
                }

                FileInfo fiInfo = new FileInfo(GamePath.getPatchDataPath(false)+fileInfo);
                
                //이전 버전 파일이 있을 경우 체크
                if(fiInfo.Exists)
                {
                    errorCode = PatchMgr.enumError.OldFileIsExist;
                    CLog.Log("PatchMgr.cs downloadFiles / fiInfo.Exists == true");
                    break;
                }

                curDownFile = fileInfo;

                isDownloadingPatchfileNow = true;
                
                WebClient client = new WebClient();
                
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(downloadFileCompleted);
                
                // DownloadFileAsync writes straight to the target path and reports through
                // downloadFileCompleted.
                client.DownloadFileAsync(new Uri(GamePath.getFileServer(true) + fileInfo), GamePath.getPatchDataPath(false) + fileInfo);
            }

            // Waits for the last started download before recording versions.
            do
            {
                yield return null;
            } while(isDownloadingPatchfileNow);

            // Only files whose callback reported success are in this list, so a failed file gets
            // no version.
            foreach(string str in listForSavePatchVersion)
            {
                UTIL.PreSetInt(str, StreamObjectDB.DicPatchFile[str]);
            }
        }

        /// <summary>
        /// Clears the busy flag on both paths so the waiting loops in downloadPatchFiles resume; on
        /// failure the errorCode it sets makes that loop break.
        /// </summary>
        void downloadFileCompleted(System.Object sender,AsyncCompletedEventArgs e)
        {
            if(e.Error == null)
            {
                isDownloadingPatchfileNow = false;

               listForSavePatchVersion.Add(curDownFile);
               CLog.Log(string.Format("***PatchMgr.cs downloadFiles fileInfo = {0}, version = {1}", curDownFile, StreamObjectDB.DicPatchFile[curDownFile]));
            }
            else
            {
                errorCode = PatchMgr.enumError.PatchFileDownLoadError;
                isDownloadingPatchfileNow = false;
                CLog.LogError(string.Format("PatchMgr.cs downloadFiles error / file name = {0} , error = {1}" , curDownFile, e.Error.Message));
                StopCoroutine(downloadPatchFiles());
            }
        }
		#endregion

		#region DeleteFilesInPatchFolder

        public void DeletePatchFiles()
        {
			//Start patch
            foreach(string fileInfo in StreamObjectDB.ListDownloadPatchFile)
            {
                // Names that resolve outside the patch folder are skipped, so nothing outside it
                // is deleted.
                if(!IsInPatchFolder(fileInfo))
                    continue;

                FileInfo fiInfo = new FileInfo(GamePath.getPatchDataPath(false)+fileInfo);
				
				//이전 버전 파일이 있을 경우 체크
				if(fiInfo.Exists)
				{                                     
					fiInfo.Delete();
				}
			}

        }

		#endregion
		
		#region Start Patch
		
		/// <summary>
		/// Order matters: the version check must finish and leave errorCode at None before any
		/// local file is deleted or downloaded.
		/// </summary>
		public IEnumerator StartPatch()
		{
            Reset();

			yield return StartCoroutine(StartDownload_PatchFileVersion());
            
			CLog.Log(string.Format("*****PatchMgr.StartPatch / StreamObjectDB.ListDownloadPatchFile.Count = {0}", StreamObjectDB.ListDownloadPatchFile.Count));

			if(errorCode == PatchMgr.enumError.None)
            {
                if(StreamObjectDB.ListDownloadPatchFile.Count > 0)
	            {
					//Reset before starting
	                DeletePatchFiles();
					
					//File download
	                if (Application.platform == RuntimePlatform.Android)
	                {
	                    yield return StartCoroutine(downloadPatchFiles());
	                }
	                else
	                {
	                    yield return StartCoroutine(downloadFiles());
	                }
	            }

				// Allfile progress value is fixed by 1.0f
				allFileProgress = 1.0f;
            }

          // Reached on every path, including errors from the version check.
          if(notifyComplete != null)
             notifyComplete();
		}
		
		#endregion
	}
}
