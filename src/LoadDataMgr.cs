/*
 * Drives out-of-game loading of asset bundles, data tables and an additive scene as six
 * independent tracks, each a small state machine stepped from Update. A track moves from Start to
 * Step1 when its first step starts an asynchronous load, waits in Step1 until that load's callback
 * sets Step2, moves to Step3 while post-processing runs, and ends at LoadData_End. The scene track
 * uses only Start, Step1 and End. The Sound track also waits for the Sound data table requested by
 * the GoogleDocs track. When every track is at End, notifyLoaded fires once, and the step timings
 * can then be logged.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TangentFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadDataMgr : RennoTro.MonoSingleton<LoadDataMgr>, IListener
{
    public delegate void Handler();
    /// <summary>
    /// Update does nothing while this is null, so tracks advance only while a callback is waiting.
    /// It is cleared after it fires once.
    /// </summary>
    public Handler notifyLoaded = null;

    /// <summary>
    /// Step1 and Step3 are waiting states in which Update takes no action. Only Start and Step2
    /// trigger work.
    /// </summary>
    public enum enumLoadData
    {
        LoadData_Start = 0,
        LoadData_Step1 = 1,
        LoadData_Step2 = 2,
        LoadData_Step3 = 3,
        LoadData_End = 4
    }

    /// <summary>
    /// Each isLoad_ flag is set when its track's post-processing finishes. A later run of that
    /// track's first step then skips straight to LoadData_End. GoogleDocs has no such flag and
    /// reloads every time.
    /// </summary>
    private bool isLoad_UI = false;
    /// <summary>
    /// Every track starts at LoadData_End, so nothing loads until a track is set to LoadData_Start.
    /// </summary>
    public enumLoadData Load_UI = enumLoadData.LoadData_End;

    /// <summary>
    /// Set when the tables are requested, and used to log how long it takes for all of them to
    /// arrive.
    /// </summary>
    DateTime googleDocsPostProcessing1Time;
    public enumLoadData Load_GoogleDocs = enumLoadData.LoadData_End;

    private bool isLoad_Sound = false;
    public enumLoadData Load_Sound = enumLoadData.LoadData_End;

    private bool isLoad_Sprite = false;
    public enumLoadData Load_Sprite = enumLoadData.LoadData_End;

    private bool isLoad_Object = false;
    public enumLoadData Load_Object = enumLoadData.LoadData_End;
    public enumLoadData Load_ResourceScene = enumLoadData.LoadData_End;

    /// <summary>
    /// Maps each table's GameDataGID name to whether its data has arrived. Table managers add false
    /// when they send their request and set true in their callback.
    /// </summary>
    public Dictionary<string, bool> m_DocsLoadComplete = new Dictionary<string, bool>();

    /// <summary>
    /// Accepts every event and ignores it.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data) { return true; }

    /// <summary>
    /// Registered table managers, which are post-processed together once every table has loaded.
    /// </summary>
    public Dictionary<DataGID.GameDataGID, ILoadData> ILoadDataList = new Dictionary<DataGID.GameDataGID, ILoadData>();

    /// <summary>
    /// Keyed by step strings such as Load_UI/Load. CompleteLoadTime holds the time elapsed since
    /// the matching start.
    /// </summary>
    private Dictionary<string, DateTime> StartLoadTime = new Dictionary<string, DateTime>();
    private Dictionary<string, TimeSpan> CompleteLoadTime = new Dictionary<string, TimeSpan>();

    public override void Init()
    {
        ListenerManager.instance.AddListener(this, 0);
    }

    public override void Quit()
    {
        base.Quit();
    }

    private void Update()
    {
        // Without a waiting callback no track advances, not even one already set to Start.
        if (notifyLoaded == null)
            return;

        if (Load_UI != enumLoadData.LoadData_End)
        {
            // The state moves before the step runs, so the next frame does not start the step
            // again. The step itself may then overwrite the state, for example to End when it
            // skips.
            if (Load_UI == enumLoadData.LoadData_Start)
            {
                Load_UI = enumLoadData.LoadData_Step1;
                loadData_UI_Step1();
            }
            else if (Load_UI == enumLoadData.LoadData_Step2)
            {
                Load_UI = enumLoadData.LoadData_Step3;
                loadData_UI_Step2();
            }
        }

        if (Load_GoogleDocs != enumLoadData.LoadData_End)
        {
            if (Load_GoogleDocs == enumLoadData.LoadData_Start)
            {
                Load_GoogleDocs = enumLoadData.LoadData_Step1;
                loadData_GoogleDocs_Step1();
            }
            else if (Load_GoogleDocs == enumLoadData.LoadData_Step2)
            {
                Load_GoogleDocs = enumLoadData.LoadData_Step3;
                loadData_GoogleDocs_Step2();
            }
        }

        if (Load_Sound != enumLoadData.LoadData_End)
        {
            if (Load_Sound == enumLoadData.LoadData_Start)
            {
                Load_Sound = enumLoadData.LoadData_Step1;
                loadData_Sound_Step1();
            }
            else if (Load_Sound == enumLoadData.LoadData_Step2)
            {
                Load_Sound = enumLoadData.LoadData_Step3;
                loadData_Sound_Step2();
            }
        }

        if (Load_Sprite != enumLoadData.LoadData_End)
        {
            if (Load_Sprite == enumLoadData.LoadData_Start)
            {
                Load_Sprite = enumLoadData.LoadData_Step1;
                loadData_Sprite_Step1();
            }
            else if (Load_Sprite == enumLoadData.LoadData_Step2)
            {
                Load_Sprite = enumLoadData.LoadData_Step3;
                loadData_Sprite_Step2();
            }
        }

        if (Load_Object != enumLoadData.LoadData_End)
        {
            if (Load_Object == enumLoadData.LoadData_Start)
            {
                Load_Object = enumLoadData.LoadData_Step1;
                loadData_Object_Step1();
            }
            else if (Load_Object == enumLoadData.LoadData_Step2)
            {
                Load_Object = enumLoadData.LoadData_Step3;
                loadData_Object_Step2();
            }
        }

        if (Load_ResourceScene != enumLoadData.LoadData_End)
        {
            if (Load_ResourceScene == enumLoadData.LoadData_Start)
            {
                Load_ResourceScene = enumLoadData.LoadData_Step1;
                // Only the coroutine moves this track out of Step1, by setting End once the scene
                // has loaded.
                StartCoroutine(loadData_ResourceScene());
            }
        }

        // This is checked in the same frame as the steps. A track that ends synchronously, such as
        // a skipped first step, can therefore let the callback fire in that frame.
        if (Load_UI == enumLoadData.LoadData_End && Load_GoogleDocs == enumLoadData.LoadData_End && Load_Sound == enumLoadData.LoadData_End && Load_Sprite == enumLoadData.LoadData_End && Load_Object == enumLoadData.LoadData_End && Load_ResourceScene == enumLoadData.LoadData_End)
        {
            // The callback runs before it is cleared, so any new handler assigned from inside it
            // is also cleared and never runs.
            notifyLoaded();
            notifyLoaded = null;
        }
    }

    public void AddToILoadDataList(DataGID.GameDataGID key, ILoadData value)
    {
        // A duplicate key keeps the manager that registered first and drops the new one.
        if (!ILoadDataList.ContainsKey(key))
            ILoadDataList.Add(key, value);
    }


    #region UI
    private void loadData_UI_Step1()
    {
        CheckStartLoadTime("Load_UI/Load");

        // When UI has already loaded, this step records only a start time and ends the track
        // without reloading.
        if (isLoad_UI)
        {
            Load_UI = enumLoadData.LoadData_End;
            return;
        }

        // The delegate runs when the bundle load completes and hands the track back to Update for
        // post-processing.
        StartCoroutine(DataMgr.instance.StartToLoadData(
            GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.UI],
            AssetBundleData.DataType.DT_ASSETBUNDLE,
            DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.UI),
            delegate ()
            {
                Load_UI = enumLoadData.LoadData_Step2;
                CheckCompleteLoadTime("Load_UI/Load");
            }
            ));
    }

    private void loadData_UI_Step2()
    {
        CheckStartLoadTime("Load_UI/PostProcessing");

        // Instantiating every UI prefab is optional, and the track completes either way.
        if (GameDefine.WhetherLoadUIABWhenOutGameLoading)
        {
            RennoTro.BuildUI.Instance.LoadAllUIPrefab(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.UI]);
        }
        Load_UI = enumLoadData.LoadData_End;
        isLoad_UI = true;

        CheckCompleteLoadTime("Load_UI/PostProcessing");
    }
    #endregion

    #region GoogleDocs
    private void loadData_GoogleDocs_Step1()
    {
        CheckStartLoadTime("Load_GoogleDocs/Load");

        // Tables are read as an encrypted bundle unless GameDefine turns encryption off.
        AssetBundleData.DataType dataType = AssetBundleData.DataType.DT_ENCRYPTEDASSETBUNDLE;
        if (GameDefine.isGoogleDocsEncrypted == false)
            dataType = AssetBundleData.DataType.DT_ASSETBUNDLE;

        StartCoroutine(DataMgr.instance.StartToLoadData(
            GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.GoogleDataTable],
            dataType,
            DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.GoogleDataTable),
            delegate ()
            {
                Load_GoogleDocs = enumLoadData.LoadData_Step2;
                CheckCompleteLoadTime("Load_GoogleDocs/Load");
            }
          ));
    }

    private void loadData_GoogleDocs_Step2()
    {
        CheckStartLoadTime("Load_GoogleDocs/PostProcessing");

        googleDocsPostProcessing1Time = System.DateTime.Now;
        // Each manager registers itself and marks its table false before its asynchronous request
        // returns. The polling below therefore sees every entry as pending until its data arrives.
        LoadDocsData();

        StartCoroutine(loadComplete_GoogleDocs());
    }

    /// <summary>
    /// Yields before each check, so the first check happens the frame after LoadDocsData, never in
    /// the same frame.
    /// </summary>
    private IEnumerator loadComplete_GoogleDocs()
    {
        while (true)
        {
            yield return null;
            // An empty dictionary counts as complete.
            bool bComplete = CheckLoadDocsDataComplete();
            if (bComplete)
            {
                TimeSpan ts = System.DateTime.Now - googleDocsPostProcessing1Time;
                CLog.Log("GoogleDocs PostProcessing1 / " + ts.TotalSeconds);
                // Runs only after every registered table has its data, so each manager's data is
                // in place before any manager is post-processed.
                CompleteDocsDataSetting();
                Load_GoogleDocs = enumLoadData.LoadData_End;
                CheckCompleteLoadTime("Load_GoogleDocs/PostProcessing");
                yield break;
            }
        }
    }

    void LoadDocsData()
    {
        ConfigTableMgr.instance.LoadData();
        StringConfigTableMgr.instance.LoadData();
        LocalizationMgr.instance.LoadData();
        ItemLocalizationTableMgr.instance.LoadData();
        ItemTableMgr.instance.LoadData();
        InAppPurchaseTableMgr.instance.LoadData();
        QuestTableMgr.instance.LoadData();
        DailyQuestTableMgr.instance.LoadData();
        GachaTableMgr.instance.LoadData();
        PlayerLevelUpInfoTableMgr.instance.LoadData();
        CharacterNeedExpForLevelUpTableMgr.instance.LoadData();
        ExtractTableMgr.instance.LoadData();
        TeamEffectTableMgr.instance.LoadData();
        ExtendInvenTableMgr.instance.LoadData();
        AttendanceRewardTableMgr.instance.LoadData();
        EpisodeTableMgr.instance.LoadData();
        InvitePlatformRewardTableMgr.instance.LoadData();
        ShopTableMgr.instance.LoadData();
        RankingTableMgr.instance.LoadData();
        MedalShopTableMgr.instance.LoadData();
        InGameRandomItemTableMgr.instance.LoadData();
        InGameDropItemTableMgr.instance.LoadData();
        CharacterEquipmentInfoTableMgr.instance.LoadData();
        SoundTableMgr.instance.LoadData();
        TutorialTableMgr.instance.LoadData();
        CharacterSoundTableMgr.instance.LoadData();
        ProhibitedNickNameTableMgr.instance.LoadData();
        WhatNeedToSkillEnhanceTableMgr.instance.LoadData();
        PatternsTableMgr.instance.LoadData();
        InGameSettingTableMgr.instance.LoadData();
        PortalChangeSystemTableMgr.instance.LoadData();
    }

    bool CheckLoadDocsDataComplete()
    {
        // Returns false at the first pending table. With no entries it returns true.
        foreach(bool e in m_DocsLoadComplete.Values)
        {
            if (e == false)
                return false;
        }
        return true;
    }

    void CompleteDocsDataSetting()
    {
        DateTime ppStart = System.DateTime.Now;

        // Each manager runs BeforehandTranslate and then SetInCludeData before the next manager
        // starts, in dictionary enumeration order. One table's SetInCludeData can therefore run
        // before another table's BeforehandTranslate.
        foreach(ILoadData e in ILoadDataList.Values)
        {
            e.BeforehandTranslate();
            e.SetInCludeData();
        }

        DateTime ppEnd = System.DateTime.Now;
        TimeSpan ts = ppEnd - ppStart;
        CLog.Log("GoogleDocs PostProcessing2 / " + ts.TotalSeconds);
    }
    #endregion

    #region Sound
    private void loadData_Sound_Step1()
    {
        CheckStartLoadTime("Load_Sound/Load");
        if (isLoad_Sound)
        {
            Load_Sound = enumLoadData.LoadData_End;
            return;
        }

        StartCoroutine(DataMgr.instance.StartToLoadData(
            GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sound],
            AssetBundleData.DataType.DT_ASSETBUNDLE,
            DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.Sound),
            delegate ()
            {
                CheckCompleteLoadTime("Load_Sound/Load");
                // The bundle alone is not enough, because the clip names come from the Sound data
                // table. The track stays in Step1 until that table has loaded.
                StartCoroutine(check_LoadCompleteSoundTable());
            }
            ));
    }
    IEnumerator check_LoadCompleteSoundTable()
    {
        string sGid = DataGID.GameDataGID.Sound.ToString();

        while (true)
        {
            // Checks once per frame, at end of frame, until the Sound entry exists in
            // m_DocsLoadComplete and is true.
            yield return new WaitForEndOfFrame();

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(sGid) == true && LoadDataMgr.instance.m_DocsLoadComplete[sGid] == true)
            {
                Load_Sound = enumLoadData.LoadData_Step2;
                yield break;
            }
            

        }
    }

    private void loadData_Sound_Step2()
    {
        //googledocs에서 DataTable필요

        CheckStartLoadTime("Load_Sound/PostProcessing");
        List<AudioClip> listBgm = GetSoundAudioClipList(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sound], SoundTableMgr.Sound_Type.BGM);
        List<AudioClip> listEffect = GetSoundAudioClipList(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sound], SoundTableMgr.Sound_Type.Effect);
        List<AudioClip> listUI = GetSoundAudioClipList(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sound], SoundTableMgr.Sound_Type.UI);
        List<AudioClip> listNarration = GetSoundAudioClipList(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sound], SoundTableMgr.Sound_Type.Narration);

        // A null or empty list means the table names no clips of that type, and SoundMgr is left
        // unchanged for it.
        if (listBgm != null && listBgm.Count > 0)
        {
            SoundMgr.instance.SetThemeBGM(EBGM_THEMA.BGM, listBgm);
        }

        if (listEffect != null && listEffect.Count > 0)
        {
            SoundMgr.instance.SetSounds(ESOUND_TYPE.Effect, listEffect);
        }

        if (listUI != null && listUI.Count > 0)
        {
            SoundMgr.instance.SetSounds(ESOUND_TYPE.UI, listUI);
        }

        if (listNarration != null && listNarration.Count > 0)
        {
            SoundMgr.instance.SetSounds(ESOUND_TYPE.Narration, listNarration);
        }

        Load_Sound = enumLoadData.LoadData_End;
        isLoad_Sound = true;

        CheckCompleteLoadTime("Load_Sound/PostProcessing");
    }

    List<AudioClip> GetSoundAudioClipList(string assetName, SoundTableMgr.Sound_Type type)
    {
        List<string> dataList = SoundTableMgr.instance.GetSoundDataList(type);

        // Returns null rather than an empty list when the table has no names for the type.
        if (dataList == null || dataList.Count == 0)
            return null;

        return DataMgr.instance.GetAudioClip(assetName, dataList.ToArray());
    }
    #endregion

    #region Sprite
    private void loadData_Sprite_Step1()
    {
        CheckStartLoadTime("Load_Sprite/Load");
        if (isLoad_Sprite)
        {
            Load_Sprite = enumLoadData.LoadData_End;
            return;
        }

        StartCoroutine(DataMgr.instance.StartToLoadData(
          GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sprite],
          AssetBundleData.DataType.DT_ASSETBUNDLE,
          DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.Sprite),
          delegate ()
          {
              CheckCompleteLoadTime("Load_Sprite/Load");
              Load_Sprite = enumLoadData.LoadData_Step2;
          }
          ));
    }

    private void loadData_Sprite_Step2()
    {
        CheckStartLoadTime("Load_Sprite/PostProcessing");
        DataMgr.instance.LoadAllSpriteFromAssetbundle(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Sprite]);
        Load_Sprite = enumLoadData.LoadData_End;
        isLoad_Sprite = true;

        CheckCompleteLoadTime("Load_Sprite/PostProcessing");
    }
    #endregion

    #region Object
    private void loadData_Object_Step1()
    {
        CheckStartLoadTime("Load_Object/Load");
        if (isLoad_Object)
        {
            Load_Object = enumLoadData.LoadData_End;
            return;
        }

        StartCoroutine(DataMgr.instance.StartToLoadData(
          GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Object],
          AssetBundleData.DataType.DT_ASSETBUNDLE,
          DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.Object),
          delegate ()
          {
              CheckCompleteLoadTime("Load_Object/Load");
              Load_Object = enumLoadData.LoadData_Step2;
          }
          ));
    }

    private void loadData_Object_Step2()
    {
        CheckStartLoadTime("Load_Object/PostProcessing");
        // Loading every object is optional, and the track completes either way.
        if (GameDefine.WhetherLoadObjectABWhenOutGameLoading)
        {
            ObjectMgr.instance.LoadAllObject(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.Object]);
        }
        Load_Object = enumLoadData.LoadData_End;
        isLoad_Object = true;

        CheckCompleteLoadTime("Load_Object/PostProcessing");
    }
    #endregion

    #region Created Scene
    private IEnumerator loadData_ResourceScene()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("ResourceScene", LoadSceneMode.Additive);

        // A priority of 100 puts this load ahead of queued async operations that have a lower
        // priority.
        async.priority = 100;
        yield return async;

        // The scene track records no timing, so it does not appear in ShowLoadTimeLog.
        Load_ResourceScene = enumLoadData.LoadData_End;
    }
    #endregion


    public void CheckStartLoadTime(string step)
    {
        // Overwrites any earlier start for the same step, so a repeated run times only its latest
        // attempt.
        StartLoadTime[step] = DateTime.Now;
    }

    public void CheckCompleteLoadTime(string step)
    {
        // Needs an earlier CheckStartLoadTime call with the same key, or the indexer throws
        // KeyNotFoundException.
        CompleteLoadTime[step] = DateTime.Now - StartLoadTime[step];
    }

    public void ShowLoadTimeLog()
    {
        // The total adds up every completed step, including UI and Object. The percentages of the
        // three reported tracks therefore need not sum to 100.
        double totalTime = 0;
        foreach (var loadTime in CompleteLoadTime.Values)
            totalTime += loadTime.TotalSeconds;

        totalTime = Math.Round(totalTime, 4);

        StringBuilder sb = new StringBuilder();
        // Each reported track must have recorded both its Load and PostProcessing times, or
        // GetLoadDataTime throws KeyNotFoundException.
        sb.AppendFormat("[GoogleDocs : Load_{0}, PostProcessing_{1}, Total_{2}]\n", GetLoadDataTime("Load_GoogleDocs", totalTime, 1), GetLoadDataTime("Load_GoogleDocs", totalTime, 2), GetLoadDataTime("Load_GoogleDocs", totalTime));
        sb.AppendFormat("[Sound : Load_{0}, PostProcessing_{1}, Total_{2}]\n", GetLoadDataTime("Load_Sound", totalTime, 1), GetLoadDataTime("Load_Sound", totalTime, 2), GetLoadDataTime("Load_Sound", totalTime));
        sb.AppendFormat("[Sprite : Load_{0}, PostProcessing_{1}, Total_{2}]\n", GetLoadDataTime("Load_Sprite", totalTime, 1), GetLoadDataTime("Load_Sprite", totalTime, 2), GetLoadDataTime("Load_Sprite", totalTime));
        sb.AppendFormat("AllTotal : {0}(100%)", totalTime);

        CLog.Log(sb.ToString());
    }

    /// <summary>
    /// With Load set to 1 or 2 it formats one step as seconds and a percentage of totaltime. With 0
    /// it formats the sum of both steps.
    /// </summary>
    string GetLoadDataTime(string key, double totaltime, int Load = 0)
    {
        string step = string.Empty;
        if (Load > 0)
        {
            step = string.Format("{0}/{1}", key, Load == 1 ? "Load" : "PostProcessing");
            double loadtime = Math.Round(CompleteLoadTime[step].TotalSeconds, 4);
            // For example, 0.5 s of a 10 s total gives 5%. A step of 0.04 s gives 0.4, which
            // truncates to 0 and is raised to 1%, so a non-zero step never shows 0%.
            int p = (int)((loadtime / totaltime) * 100.0);
            if (loadtime > 0 && p == 0)
                p = 1;

            return string.Format("{0}({1}%)", loadtime, p);
        }

        double total = CompleteLoadTime[string.Format("{0}/Load", key)].TotalSeconds + CompleteLoadTime[string.Format("{0}/PostProcessing", key)].TotalSeconds;
        total = Math.Round(total, 4);

        // The combined figure is truncated without the 1% floor.
        return string.Format("{0}({1}%)", total, (int)((total / totaltime) * 100.0));
    }
}
