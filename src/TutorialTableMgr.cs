/*
 * Builds tutorial step data from sheet rows. Each TutorialInfo parses the Action and Pause enum
 * names, falling back to None, and turns the int flag columns into bools. Steps are grouped into
 * lists keyed by QuestId by scanning consecutive rows. BeforehandTranslate localizes each step's
 * Text by quest and step. GetTutorialInfo finds one step of a quest, and GetInProgressTutorialId
 * asks QuestTableMgr for tutorial quests and returns the first one PlayerData does not report as
 * cleared.
 */
using System;
using TangentFramework;
using System.Collections.Generic;
using static DataGID;
using UnityEngine;

/// <summary>
/// Raw row: the flags are ints where any nonzero value means true, and Action and Pause are enum
/// names as text.
/// </summary>
public class TutorialCSV
{
    public int QuestId;
    public int Step;
    public string Action;
    public string UIStageName;
    public string ActivateObjectName;
    public string DeactivateObjectNameWhenStepUpToNext;
    public string TextObjectName;
    public string Text;
    public int IsInGameInputBlocked;
    public int IsButtonBlocked;
    public string AllowableButtonStage;
    public string AllowableButtonName;
    public string WaitingListenerEvent;
    public string Target;
    public string Pause;
    public string ListenerTrigger;
    public string PatternName;
    public int IsInGameLast;
    public int IsLast;
}

public class TutorialInfo
{
    public int QuestId;
    public int Step;
    public TutorialTableMgr.ActionType Action;
    public string UIStageName;
    public string ActivateObjectName;
    public string DeactivateObjectNameWhenStepUpToNext;
    public string TextObjectName;
    public string Text;
    public bool IsInGameInputBlocked;
    public bool IsButtonBlocked;
    public string AllowableButtonStage;
    public string AllowableButtonName;
    public string WaitingListenerEvent;
    public string Target;
    public TutorialTableMgr.PauseType Pause;
    public string ListenerTrigger;
    public bool IsInGameLast;
    public bool IsLast;
    public string PatternName;

    /// <summary>
    /// Not read from the row; the constructor always starts it at false.
    /// </summary>
    public bool IsBeginning;

    public TutorialInfo(TutorialCSV csvinfo)
    {
        QuestId = csvinfo.QuestId;
        Step = csvinfo.Step;

        // Unknown Action or Pause names fall back to None instead of throwing.
        if (Utils.IsEnumParseName(typeof(TutorialTableMgr.ActionType), csvinfo.Action))
            Action = (TutorialTableMgr.ActionType)System.Enum.Parse(typeof(TutorialTableMgr.ActionType), csvinfo.Action);
        else
            Action = TutorialTableMgr.ActionType.None;

        if (Utils.IsEnumParseName(typeof(TutorialTableMgr.PauseType), csvinfo.Pause))
            Pause = (TutorialTableMgr.PauseType)System.Enum.Parse(typeof(TutorialTableMgr.PauseType), csvinfo.Pause);
        else
            Pause = TutorialTableMgr.PauseType.None;
        UIStageName = csvinfo.UIStageName;
        ActivateObjectName = csvinfo.ActivateObjectName;
        DeactivateObjectNameWhenStepUpToNext = csvinfo.DeactivateObjectNameWhenStepUpToNext;
        TextObjectName = csvinfo.TextObjectName;
        Text = csvinfo.Text;
        // Any nonzero value, negative included, becomes true.
        IsInGameInputBlocked = csvinfo.IsInGameInputBlocked == 0 ? false : true;
        IsButtonBlocked = csvinfo.IsButtonBlocked == 0 ? false : true;
        AllowableButtonStage = csvinfo.AllowableButtonStage;
        AllowableButtonName = csvinfo.AllowableButtonName;
        PatternName = csvinfo.PatternName;
        IsLast = csvinfo.IsLast == 0 ? false : true;
        IsInGameLast = csvinfo.IsInGameLast == 0 ? false : true;
        WaitingListenerEvent = csvinfo.WaitingListenerEvent;
        Target = csvinfo.Target;
        ListenerTrigger = csvinfo.ListenerTrigger;
        IsBeginning = false;
    }
};

public class TutorialTableMgr : RennoTro.MonoSingleton<TutorialTableMgr>
    , ILoadData
{    
    /// <summary>
    /// None is both the first member and the fallback for unrecognized Action names.
    /// </summary>
    public enum ActionType
    {
        None,
        GoToInGameTutorial,
        ClickScreen,
        WaitForListenerEvent,
        WaitForSeconds
    }

    public enum PauseType
    {
        None,
        Pause,
        UnPause
    }

    /// <summary>
    /// Keyed by QuestId; each list keeps that quest's rows in sheet order.
    /// </summary>
    private Dictionary<int, List<TutorialInfo>> m_tutorialTable;

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.Tutorial, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Tutorial.ToString()] = false;

        WWWData.Callback newTutorialDataDownloaded = delegate (WWWData docs)
        {
            TutorialCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<TutorialCSV[]>(docs.dataString) : Utils.GetInstance_Docs<TutorialCSV[]>(docs.Lines);

            // An empty result keeps any earlier table but still marks the document complete.
            if (infos.Length > 0)
            {
                m_tutorialTable = SetTutorialData(infos);
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.Tutorial.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Tutorial.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.Tutorial, 
            newTutorialDataDownloaded);
    }

    /// <summary>
    /// The second key is the step number, so each step of a quest is localized separately; an empty
    /// result keeps the sheet text.
    /// </summary>
    public void BeforehandTranslate()
    {
        foreach (var tutorialInfoList in m_tutorialTable.Values)
        {
            foreach (TutorialInfo tutorialinfo in tutorialInfoList)
            {
                // Text.         
                var translatestring = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.TutorialText, tutorialinfo.QuestId, tutorialinfo.Step);
                if (translatestring != string.Empty)
                    tutorialinfo.Text = translatestring;
            }
        }
    }

    public void SetInCludeData() { }
    public void SetGameEvent(CustomNetwork.GameEventInfo info) { }

    /// <summary>
    /// 튜토리얼 DataTable 만들기
    /// </summary>
    private Dictionary<int, List<TutorialInfo>> SetTutorialData(TutorialCSV[] infos)
    {
        // Rows for one quest must be adjacent. Quest ids 1001, 1001, 1002 give {1001: [step a,
        // step b], 1002: [step c]}, while a later, non-adjacent 1001 run would replace the first.
        // An empty array fails at infos[0], so the caller checks Length first.
        List<TutorialInfo> tutoriallist = new List<TutorialInfo>();
        Dictionary<int, List<TutorialInfo>> tutorialtable = new Dictionary<int, List<TutorialInfo>>();

        int comparequestid = infos[0].QuestId;

        for (int n = 0; n < infos.Length; ++n)
        {
            TutorialInfo tutorialinfo = new TutorialInfo(infos[n]);

            tutoriallist.Add(tutorialinfo);

            // Testing for the last index first keeps infos[n + 1] within bounds.
            if (((infos.Length - 1) == n) || (infos[n + 1].QuestId != comparequestid))
            {
                tutorialtable[comparequestid] = tutoriallist;

                if (infos.Length > n + 1)
                {
                    tutoriallist = new List<TutorialInfo>();
                    comparequestid = infos[n + 1].QuestId;
                }
            }
        }

        return tutorialtable;
    }

    /// <summary>
    /// 튜토리얼 정보 얻어오기
    /// </summary>
    /// <remarks>questid 는 tutorial type 만 해당된다</remarks>
    public TutorialInfo GetTutorialInfo(int questid, int step)
    {
        // Returns null for an unknown quest; List.Find also yields null when no row has the
        // requested step.
        if (m_tutorialTable.ContainsKey(questid) == false)
            return null;

        List<TutorialInfo> temptutoriallist = m_tutorialTable[questid];

        return temptutoriallist.Find(item => item.Step == step);
    }

    /// <summary>
    /// Walks the tutorial quests in the order QuestTableMgr returns them; returns 0 when every one
    /// is cleared or there are none.
    /// </summary>
    public int GetInProgressTutorialId()
    {
        List<QuestInfo> tempquestinfoinfolist = QuestTableMgr.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Tutorial);

        for (int n = 0; n < tempquestinfoinfolist.Count; ++n)
        {
            if (PlayerData.instance.IsClearQuest(tempquestinfoinfolist[n].Id) == false)
            {
                return tempquestinfoinfolist[n].Id;
            }
        }

        return 0;
    }

    public Dictionary<int, List<TutorialInfo>> GetDataForUnitTesting() { return m_tutorialTable; }

    public void ClearData()
    {
        // Clears in place; the table must have been built by a load first.
        m_tutorialTable.Clear();
    }
}
