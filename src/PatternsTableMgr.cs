/*
 * Loads platform pattern tables and per-mode setting tables from remote documents and answers
 * gameplay lookups against them. LoadData registers each document with LoadDataMgr, marks it
 * incomplete and requests it; each callback parses the rows, converts them with one of the private
 * builders, stores the result and sets the completion flag. Platform patterns are kept in one
 * table per episode plus one shared table for mode patterns, and GetInGamePatterns maps a stage to
 * its episode table. The enemy, chase, rush and water setting tables map a portal count to a
 * settings row by scanning for the row whose start/end range holds that count. The setting tables
 * stay null until their callbacks run or ClearData is called, so their lookups need loading to
 * have finished.
 */
using UnityEngine;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;

public class PatternsTableMgr : MonoSingleton<PatternsTableMgr>, ILoadData
{
    /// <summary>
    /// One table per episode, keyed by pattern name. Each name maps to every pattern built under
    /// it, and the empty-string key holds the unnamed patterns. GetInGamePatterns chooses among
    /// these five.
    /// </summary>
    private Dictionary<string, List<PlatformPatternInfo>> m_inGamePatternsEpi1 = new Dictionary<string, List<PlatformPatternInfo>>();
    private Dictionary<string, List<PlatformPatternInfo>> m_inGamePatternsEpi2 = new Dictionary<string, List<PlatformPatternInfo>>();
    private Dictionary<string, List<PlatformPatternInfo>> m_inGamePatternsEpi3 = new Dictionary<string, List<PlatformPatternInfo>>();
    private Dictionary<string, List<PlatformPatternInfo>> m_inGamePatternsEpi4 = new Dictionary<string, List<PlatformPatternInfo>>();
    private Dictionary<string, List<PlatformPatternInfo>> m_inGamePatternsEpi5 = new Dictionary<string, List<PlatformPatternInfo>>();
    /// <summary>
    /// Shared table for the enemy, chase and rush pattern documents. All three merge into it, so a
    /// name used in more than one of them keeps only the list from the callback that ran last.
    /// </summary>
    private Dictionary<string, List<PlatformPatternInfo>> m_inGameModePatterns = new Dictionary<string, List<PlatformPatternInfo>>();

    /// <summary>
    /// Set only by the load callbacks or ClearData and null before that, so the scanning lookups
    /// below throw a NullReferenceException if called earlier. Each maps a row name to its
    /// settings, with portal ranges filled in by the builders.
    /// </summary>
    private Dictionary<string, EnemyPatternSettingInfo> m_enemyPatternSettingTable;
    private Dictionary<string, ChasePatternSettingInfo> m_chasePatternSettingTable;
    private Dictionary<string, RushPatternSettingInfo> m_rushPatternSettingTable;
    private Dictionary<string, WaterPatternSettingInfo> m_waterPatternSettingTable;

    public void LoadData()
    {
        // Every document is registered and marked incomplete before any request is sent, so the
        // loader cannot treat a document as done before its callback has run.
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Pattern, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Pattern2, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern2.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Pattern3, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern3.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Pattern4, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern4.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Pattern5, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern5.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.EnemyPatternSetting, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EnemyPatternSetting.ToString()] = false;
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.TutorialPattern, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.TutorialPattern.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.EnemyPattern, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EnemyPattern.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.EnemyPatternSetting, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EnemyPatternSetting.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.ChasePattern, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ChasePattern.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.ChasePatternSetting, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ChasePatternSetting.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.RushPattern, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.RushPattern.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.RushPatternSetting, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.RushPatternSetting.ToString()] = false;
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.WaterPatternSetting, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.WaterPatternSetting.ToString()] = false;

        // Each callback parses, builds, merges, then sets the completion flag. The flag is set
        // even when the document has no rows, and only if the key is still present in
        // m_DocsLoadComplete. Merging goes key by key, so a name already in the target table is
        // replaced, not appended to.
        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.Pattern, delegate(WWWData docs)
        {
			// The format is chosen globally: JSON text from dataString when IsTableEncodedAsJson
			// is true, otherwise the line-split text in Lines.
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi1[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Pattern.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern.ToString()] = true;
            }
        });

        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.Pattern2, delegate(WWWData docs)
        {
            PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi2[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Pattern2.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern2.ToString()] = true;
            }
        });

        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.Pattern3, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi3[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Pattern3.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern3.ToString()] = true;
            }
        });

        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.Pattern4, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi4[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Pattern4.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern4.ToString()] = true;
            }
        });

        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.Pattern5, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi5[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Pattern5.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Pattern5.ToString()] = true;
            }
        });

        // Tutorial patterns merge into the episode 1 table, so a tutorial name equal to an episode
        // 1 name replaces that entry if this callback runs later.
        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.TutorialPattern, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGamePatternsEpi1[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.TutorialPattern.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.TutorialPattern.ToString()] = true;
            }
        });

        // The enemy, chase and rush pattern documents all feed m_inGameModePatterns, which
        // GetPattern and GetOtherPattern read when mode is true.
        WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.EnemyPattern, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGameModePatterns[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.EnemyPattern.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EnemyPattern.ToString()] = true;
            }
        });

		// Setting documents replace their whole table instead of merging. An empty document leaves
		// the previous table in place, which may still be null.
		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.EnemyPatternSetting, delegate(WWWData docs)
        {
			EnemyPatternSettingCSV[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<EnemyPatternSettingCSV[]>(docs.dataString) : Utils.GetInstance_Docs<EnemyPatternSettingCSV[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                m_enemyPatternSettingTable = SetEnemyPatternData(rowInfos);
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.EnemyPatternSetting.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EnemyPatternSetting.ToString()] = true;
            }
        });

		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.ChasePattern, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGameModePatterns[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ChasePattern.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ChasePattern.ToString()] = true;
            }
        });

		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.ChasePatternSetting, delegate(WWWData docs)
        {
			ChasePatternSettingCSV[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ChasePatternSettingCSV[]>(docs.dataString) : Utils.GetInstance_Docs<ChasePatternSettingCSV[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                m_chasePatternSettingTable = SetChasePatternData(rowInfos);
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ChasePatternSetting.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ChasePatternSetting.ToString()] = true;
            }
        });

		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.RushPattern, delegate(WWWData docs)
        {
			PatternRowInfo[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<PatternRowInfo[]>(docs.dataString) : Utils.GetInstance_Docs<PatternRowInfo[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                var infos = SetPatternData(rowInfos);
                foreach (string key in infos.Keys)
                {
                    m_inGameModePatterns[key] = infos[key];
                }
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.RushPattern.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.RushPattern.ToString()] = true;
            }
        });

		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.RushPatternSetting, delegate(WWWData docs)
        {
			RushPatternSettingCSV[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<RushPatternSettingCSV[]>(docs.dataString) : Utils.GetInstance_Docs<RushPatternSettingCSV[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                m_rushPatternSettingTable = SetRushPatternData(rowInfos);
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.RushPatternSetting.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.RushPatternSetting.ToString()] = true;
            }
        });

		WWWData.RequestReadFromGoogleDrive((uint)DataGID.GameDataGID.WaterPatternSetting, delegate(WWWData docs)
        {
			WaterPatternSettingCSV[] rowInfos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<WaterPatternSettingCSV[]>(docs.dataString) : Utils.GetInstance_Docs<WaterPatternSettingCSV[]>(docs.Lines);
            if (rowInfos.Length > 0)
            {
                m_waterPatternSettingTable = SetWaterPatternData(rowInfos);
            }
            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.WaterPatternSetting.ToString()))
            {
                LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.WaterPatternSetting.ToString()] = true;
            }
        });
    }

    /// <summary>
    /// These ILoadData members do no work for this manager.
    /// </summary>
    public void BeforehandTranslate()
    {
    }

    public void SetInCludeData()
    {
    }

    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {
    }

	/// <summary>
	/// Groups flat rows into patterns. A row whose path0 is "Name" sets the name for the next
	/// pattern, an "E" row closes a pattern from the rows gathered since the last close, and any
	/// other row is gathered. Example: rows Name/A, r1, r2, E, r3, E give patterns["A"] with rows
	/// r1,r2 and patterns[""] with one pattern named noname_1 holding r3. Rows after the last E are
	/// dropped, and an E with nothing gathered keeps the pending name for the next pattern.
	/// </summary>
	private Dictionary<string, List<PlatformPatternInfo>> SetPatternData(PatternRowInfo[] infos)
    {
		List<PatternRowInfo> rows = new List<PatternRowInfo> ();
        Dictionary<string, List<PlatformPatternInfo>> patterns = new Dictionary<string, List<PlatformPatternInfo>>();
		string name = string.Empty;
		int noName = 0;
		for (int ii = 0; ii < infos.Length; ii++) 
		{
			PatternRowInfo info = infos [ii];
			// Stores the row's position in the source, offset so that the first array element gets
			// 2.
			info.lineNo = ii + 2;
			if (info.path0 == "Name") 
			{ 
				name = info.path1; 
			} 
			else if (info.path0 == "E") 
			{
				if (rows.Count > 0) 
				{
					//make pattern
					PlatformPatternInfo newPattern = new PlatformPatternInfo ();
					// Only the pattern's own name gets the noname_N label. The dictionary key
					// below is still the raw name, so unnamed patterns collect under the
					// empty-string key that GetRandomNormalPattern reads.
					newPattern.name = name == string.Empty ? string.Format ("noname_{0}", (++noName)) : name;
					newPattern.rows = rows.ToArray ();
					rows.Clear ();
					if (!patterns.ContainsKey (name)) 
					{
						patterns [name] = new List<PlatformPatternInfo> ();
					}
					patterns [name].Add (newPattern);
					// Reset so that a following pattern with no Name row of its own counts as
					// unnamed.
					name = string.Empty;
				}
			}
			else 
			{
				rows.Add (info);
			}
		}
		return patterns;
    }

	/// <summary>
	/// Builds a name-keyed table in which each row's portal range runs from its own
	/// EnterPortalNumber up to one less than the next row's. Example: rows starting at 1 and 11
	/// give the first row the range 1..10. A row whose name contains "End" gets the open upper
	/// bound 999999. Rows must be ordered by start, and every row except one with "End" in its name
	/// needs a following row, or infos[ii + 1] throws IndexOutOfRangeException. A duplicate name
	/// keeps the later row.
	/// </summary>
	private Dictionary<string, EnemyPatternSettingInfo> SetEnemyPatternData(EnemyPatternSettingCSV[] infos)
	{
		Dictionary<string, EnemyPatternSettingInfo> patterns = new Dictionary<string, EnemyPatternSettingInfo> ();
		for (int ii = 0; ii < infos.Length; ii++)
		{
			EnemyPatternSettingInfo temp = new EnemyPatternSettingInfo ();
			temp.PatternName = infos [ii].PatternName;
			temp.EnterPortalStartNumber = infos [ii].EnterPortalNumber;
			temp.EndWaveNumber = infos [ii].EndWaveNumber;
			temp.MinLevelIncrease = infos [ii].MinLevelIncrease;
			temp.MaxLevelIncrease = infos [ii].MaxLevelIncrease;
			if (infos [ii].PatternName.Contains ("End"))
			{
				temp.EnterPortalEndNumber = 999999;
			}
			else
			{
				temp.EnterPortalEndNumber = infos [ii + 1].EnterPortalNumber - 1;
			}
			patterns [infos [ii].PatternName] = temp;
		}
		return patterns;
	}

	/// <summary>
	/// Builds ranges the same way as SetEnemyPatternData. Values stored as whole-number percentages
	/// are scaled by 0.01 and then rounded to two places, so 150 becomes 1.5.
	/// </summary>
	private Dictionary<string, ChasePatternSettingInfo> SetChasePatternData(ChasePatternSettingCSV[] infos)
	{
		Dictionary<string, ChasePatternSettingInfo> patterns = new Dictionary<string, ChasePatternSettingInfo> ();
		for (int ii = 0; ii < infos.Length; ii++)
		{
			ChasePatternSettingInfo temp = new ChasePatternSettingInfo ();
			temp.ChaseName = infos [ii].ChaseName;
			temp.EnterPortalStartNumber = infos [ii].EnterPortalNumber;
			temp.IncreaseMonsterSpeed = Utils.RoundValue (infos [ii].IncreaseMonsterSpeed * 0.01f, 2);
			temp.IncreaseATKSpeed = Utils.RoundValue (infos [ii].IncreaseATKSpeed * 0.01f, 2);
			temp.ChaseTime = Utils.RoundValue (infos [ii].ChaseTime * 0.01f, 2);
			temp.ChaseStartPosition = infos [ii].ChaseStartPosition;
			temp.ChaseEndPosition = infos [ii].ChaseEndPosition;
			if (infos [ii].ChaseName.Contains ("End"))
			{
				temp.EnterPortalEndNumber = 999999;
			}
			else
			{
				temp.EnterPortalEndNumber = infos [ii + 1].EnterPortalNumber - 1;
			}
			patterns [infos [ii].ChaseName] = temp;
		}
		return patterns;
	}

	/// <summary>
	/// Builds ranges the same way as SetEnemyPatternData. The time and speed columns are scaled by
	/// 0.01 and rounded to two places, as in SetChasePatternData.
	/// </summary>
	private Dictionary<string, RushPatternSettingInfo> SetRushPatternData(RushPatternSettingCSV[] infos)
	{
		Dictionary<string, RushPatternSettingInfo> patterns = new Dictionary<string, RushPatternSettingInfo> ();
		for (int ii = 0; ii < infos.Length; ii++)
		{
			RushPatternSettingInfo temp = new RushPatternSettingInfo ();
			temp.RushName = infos [ii].RushName;
			temp.EnterPortalStartNumber = infos [ii].EnterPortalNumber;
			temp.RushTime = Utils.RoundValue (infos [ii].RushTime * 0.01f, 2);
			temp.IncreaseObjSpeed = Utils.RoundValue (infos [ii].IncreaseObjSpeed * 0.01f, 2);
			temp.IncreaseSpeed = Utils.RoundValue (infos [ii].IncreaseSpeed * 0.01f, 2);
			if (infos [ii].RushName.Contains ("End"))
			{
				temp.EnterPortalEndNumber = 999999;
			}
			else
			{
				temp.EnterPortalEndNumber = infos [ii + 1].EnterPortalNumber - 1;
			}
			patterns [infos [ii].RushName] = temp;
		}
		return patterns;
	}

	/// <summary>
	/// Builds ranges the same way as the other setting builders, with no extra columns to convert.
	/// </summary>
	private Dictionary<string, WaterPatternSettingInfo> SetWaterPatternData(WaterPatternSettingCSV[] infos)
	{
		Dictionary<string, WaterPatternSettingInfo> patterns = new Dictionary<string, WaterPatternSettingInfo> ();
		for (int ii = 0; ii < infos.Length; ii++)
		{
			WaterPatternSettingInfo temp = new WaterPatternSettingInfo ();
			temp.WaterName = infos [ii].WaterName;
			temp.EnterPortalStartNumber = infos [ii].EnterPortalNumber;
			if (infos [ii].WaterName.Contains ("End"))
			{
				temp.EnterPortalEndNumber = 999999;
			}
			else
			{
				temp.EnterPortalEndNumber = infos [ii + 1].EnterPortalNumber - 1;
			}
			patterns [infos [ii].WaterName] = temp;
		}
		return patterns;
	}

    /// <summary>
    /// Picks at random among the unnamed patterns of the table that GetInGamePatterns gives for
    /// stage 0. Logs an error and returns null when that table has no unnamed patterns. Any list in
    /// the table holds at least one pattern, because SetPatternData creates a list only when it
    /// adds to it, so Random.Range with its exclusive upper bound stays within range.
    /// </summary>
    public PatternRowInfo[] GetRandomNormalPattern()
    {
        var data = GetInGamePatterns(PlayerData.instance.CurEpisodeID);
        if (!data.ContainsKey(string.Empty))
        {
           CLog.LogError("Not Found Pattern Name : \"\"");
            return null;
        }

        List<PlatformPatternInfo> patternlist = data[string.Empty];
        PlatformPatternInfo pattern = patternlist[Random.Range(0, patternlist.Count)];
        return pattern.rows;
    }

    /// <summary>
    /// With mode true, the shared mode table is read and stageid is ignored; otherwise the stage's
    /// episode table is used. Returns the rows of a random pattern with the given name, or null
    /// when the name is absent.
    /// </summary>
    public PatternRowInfo[] GetPattern(string name, int stageid, bool mode = false)
    {
        List<PlatformPatternInfo> patternList = null;
        if (mode)
            patternList = GetModePatternList(name);
        else
            patternList = GetPatternList(stageid, name);

        if (patternList != null)
		{
			return patternList [Random.Range (0, patternList.Count)].rows;
		}
        return null;
    }

	/// <summary>
	/// Works like GetPattern, but avoids repeating the pattern at index previous and writes the
	/// chosen index back into it. Random.Range(1, Count) gives an offset from 1 to Count - 1, so
	/// the new index differs from previous whenever previous is in range. Example: Count 4,
	/// previous 2, offset 3 gives (3 + 2) % 4 = 1. With a single pattern, index 0 is returned and
	/// previous is left unchanged.
	/// </summary>
	public PatternRowInfo[] GetOtherPattern(string name, int stageid, ref int previous, bool mode = false)
	{
		List<PlatformPatternInfo> patternList = null;
		if (mode)
			patternList = GetModePatternList (name);
		else
			patternList = GetPatternList (stageid, name);

		if (patternList != null) 
		{
			if (patternList.Count > 1) 
			{
				previous = (Random.Range (1, patternList.Count) + previous) % patternList.Count;
				return patternList [previous].rows;
			} 
			else 
			{
				return patternList [0].rows;
			}
		}
		return null;
	}

    /// <summary>
    /// Returns null instead of throwing when the name is missing from the stage's episode table.
    /// </summary>
    private List<PlatformPatternInfo> GetPatternList(int stageid, string name)
    {
		if (GetInGamePatterns(stageid).ContainsKey(name))
            return GetInGamePatterns(stageid)[name];
        else
            return null;
    }

    private List<PlatformPatternInfo> GetModePatternList(string name)
    {
        if (m_inGameModePatterns.ContainsKey(name))
            return m_inGameModePatterns[name];
        else
            return null;
    }

	/// <summary>
	/// Scans the enemy settings for the first row, in dictionary enumeration order, whose name
	/// contains the current episode ID as a substring and whose portal range holds
	/// enterPortalNumber. With large true, rows without "_Big" are skipped. With large false, any
	/// row in range is accepted, including "_Big" rows. On a match, name and waveNumber
	/// (EndWaveNumber - 1) are written; otherwise both keep the caller's values.
	/// </summary>
	public void SetEnemyPatternData(int enterPortalNumber, bool large, ref string name, ref int waveNumber)
	{
		IEnumerator<KeyValuePair<string, EnemyPatternSettingInfo>> etor = m_enemyPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.PatternName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber)
			{
				if (large)
				{
					if (!temp.PatternName.Contains ("_Big"))
					{
						continue;
					}
				}
				name = temp.PatternName;
				waveNumber = temp.EndWaveNumber - 1;
				break;
			}
		}
	}

	/// <summary>
	/// Runs the same scan as SetEnemyPatternData but returns the matching row. When no row matches,
	/// it falls back to the "EndWave_Big" or "EndWave" entry, and the indexer throws
	/// KeyNotFoundException if that key is missing.
	/// </summary>
	public EnemyPatternSettingInfo GetEnemySettingData (int enterPortalNumber, bool large)
	{
		IEnumerator<KeyValuePair<string, EnemyPatternSettingInfo>> etor = m_enemyPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.PatternName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber)
			{
				if (large)
				{
					if (!temp.PatternName.Contains ("_Big"))
					{
						continue;
					}
				}
				return temp;
			}
		}
		return m_enemyPatternSettingTable [large ? "EndWave_Big" : "EndWave"];
	}

	/// <summary>
	/// Runs the enemy scan over the chase table. Only name is written, and it keeps the caller's
	/// value when no row matches.
	/// </summary>
	public void SetChasePatternData(int enterPortalNumber, bool large, ref string name)
	{
		IEnumerator<KeyValuePair<string, ChasePatternSettingInfo>> etor = m_chasePatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.ChaseName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber)
			{
				if (large)
				{
					if (!temp.ChaseName.Contains ("_Big"))
					{
						continue;
					}
				}
				name = temp.ChaseName;
				break;
			}
		}
	}

	/// <summary>
	/// Chase version of GetEnemySettingData. It falls back to "EndChaseWave_Big" or "EndChaseWave",
	/// and the indexer throws if that key is missing.
	/// </summary>
	public ChasePatternSettingInfo GetChaseSettingData (int enterPortalNumber, bool large)
	{
		IEnumerator<KeyValuePair<string, ChasePatternSettingInfo>> etor = m_chasePatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.ChaseName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber)
			{
				if (large)
				{
					if (!temp.ChaseName.Contains ("_Big"))
					{
						continue;
					}
				}
				return temp;
			}
		}
		return m_chasePatternSettingTable [large ? "EndChaseWave_Big" : "EndChaseWave"];
	}

	/// <summary>
	/// Runs the enemy scan over the rush table. Only name is written, and it is left unchanged when
	/// no row matches.
	/// </summary>
	public void SetRushPatternData(int enterPortalNumber, bool large, ref string name)
	{
		IEnumerator<KeyValuePair<string, RushPatternSettingInfo>> etor = m_rushPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.RushName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber) {
				if (large) {
					if (!temp.RushName.Contains("_Big")) {
						continue;
					}
				}
				name = temp.RushName;
				break;
			}
		}
	}

	/// <summary>
	/// Rush version of GetEnemySettingData. It falls back to "EndRushWave_Big" or "EndRushWave".
	/// </summary>
	public RushPatternSettingInfo GetRushSettingData (int enterPortalNumber, bool large)
	{
		IEnumerator<KeyValuePair<string, RushPatternSettingInfo>> etor = m_rushPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
			if (!temp.RushName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber) 
			{
				if (large)
				{
					if (!temp.RushName.Contains ("_Big"))
					{
						continue;
					}
				}
				return temp;
			}
		}
		return m_rushPatternSettingTable [large ? "EndRushWave_Big" : "EndRushWave"];
	}

	/// <summary>
	/// Runs the enemy scan over the water table. Only name is written, and it is left unchanged
	/// when no row matches.
	/// </summary>
	public void SetWaterPatternData(int enterPortalNumber, bool large, ref string name)
	{
		IEnumerator<KeyValuePair<string, WaterPatternSettingInfo>> etor = m_waterPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.WaterName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber) 
			{
				if (large)
				{
					if (!temp.WaterName.Contains ("_Big"))
					{
						continue;
					}
				}
				name = temp.WaterName;
				break;
			}
		}
	}

	/// <summary>
	/// Water version of GetEnemySettingData. It falls back to "EndWaterWave_Big" or "EndWaterWave".
	/// </summary>
	public WaterPatternSettingInfo GetWaterSettingData (int enterPortalNumber, bool large)
	{
		IEnumerator<KeyValuePair<string, WaterPatternSettingInfo>> etor = m_waterPatternSettingTable.GetEnumerator ();
		while (etor.MoveNext ()) 
		{
			var temp = etor.Current.Value;
            if (!temp.WaterName.Contains(PlayerData.instance.CurEpisodeID.ToString()))
				continue;
			if (enterPortalNumber >= temp.EnterPortalStartNumber && enterPortalNumber <= temp.EnterPortalEndNumber)
			{
				if (large)
				{
					if (!temp.WaterName.Contains ("_Big"))
					{
						continue;
					}
				}
				return temp;
			}
		}
		return m_waterPatternSettingTable [large ? "EndWaterWave_Big" : "EndWaterWave"];
	}

	/// <summary>
	/// When GetEpisodeStageInfo finds the stage, its PatternId overrides the current episode;
	/// otherwise the current episode ID is used. Any value other than 2 to 5, including 0, falls
	/// through to the episode 1 table. Example: a stage with PatternId 3 selects
	/// m_inGamePatternsEpi3 whichever episode the player is in.
	/// </summary>
	public Dictionary<string, List<PlatformPatternInfo>> GetInGamePatterns(int stageid = 0)
    {
        int eposide = PlayerData.instance.CurEpisodeID;
        EpisodeStageInfo stageInfo = EpisodeTableMgr.instance.GetEpisodeStageInfo(stageid);
        if (stageInfo != null)
        {
            eposide = stageInfo.PatternId;
        }

        switch (eposide)
        {
            case 1:
            default:
                return m_inGamePatternsEpi1;
            case 2:
                return m_inGamePatternsEpi2;
            case 3:
                return m_inGamePatternsEpi3;
            case 4:
                return m_inGamePatternsEpi4;
            case 5:
                return m_inGamePatternsEpi5;
        }
    }

    /// <summary>
    /// Returns the live table, not a copy. It is null until the enemy settings document has loaded
    /// or ClearData has run.
    /// </summary>
    public Dictionary<string, EnemyPatternSettingInfo> GetEnemyPatternSettingTable()
    {
        return m_enemyPatternSettingTable;
    }

    /// <summary>
    /// Replaces each table with a new empty dictionary instead of clearing it in place, so tables
    /// and lists handed out earlier keep their old contents. After this call the setting scans no
    /// longer hit a null table, but the Get...SettingData fallbacks throw until data is loaded
    /// again, because their End keys are missing.
    /// </summary>
    public void ClearData()
    {
        m_inGamePatternsEpi1 = new Dictionary<string, List<PlatformPatternInfo>>();
        m_inGamePatternsEpi2 = new Dictionary<string, List<PlatformPatternInfo>>();
        m_inGamePatternsEpi3 = new Dictionary<string, List<PlatformPatternInfo>>();
        m_inGamePatternsEpi4 = new Dictionary<string, List<PlatformPatternInfo>>();
        m_inGamePatternsEpi5 = new Dictionary<string, List<PlatformPatternInfo>>();
        m_inGameModePatterns = new Dictionary<string, List<PlatformPatternInfo>>();

        m_enemyPatternSettingTable = new Dictionary<string, EnemyPatternSettingInfo>();
        m_chasePatternSettingTable = new Dictionary<string, ChasePatternSettingInfo>();
        m_rushPatternSettingTable = new Dictionary<string, RushPatternSettingInfo>();
        m_waterPatternSettingTable = new Dictionary<string, WaterPatternSettingInfo>();
    }
}
