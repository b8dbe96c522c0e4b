using System;
using System.Linq;
using System.Reflection;
using RennoTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>In-process set-up through the game's own loaders, as UIBuilderOutGame joins them (its patch and sound steps left out).</summary>
    internal static class InProcess
    {
        /// <summary>A fresh run: own data folder, empty engine, and BuildUI's and LocalizationMgr's static caches gone as in a new process (its LoadData run twice throws on the loading tips).</summary>
        public static void Fresh()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Start.NewDataDir());
            Restart();
        }

        /// <summary>The same data folder, the rest as in a new process.</summary>
        public static void Restart()
        {
            EngineLoop.Reset();
            typeof(BuildUI).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MonoSingleton<LocalizationMgr>.instance.ClearData();
        }

        /// <summary>The first scene's pre-placed objects from their view (without the UIBuilder, whose loading steps the tests take one by one), with the canvases that addHierachy registers.</summary>
        public static void Scene()
        {
            GameObject holder = UnityEngine.Object.Instantiate(AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/Scenes").LoadAsset<GameObject>("OutGameScene"));
            UnityEngine.Object.DestroyImmediate(holder.transform.Find("UIBuilder").gameObject);
            foreach (Transform root in holder.transform.Cast<Transform>().ToList())
                root.SetParent(null, false);
            UnityEngine.Object.Destroy(holder);
            EngineLoop.Frame();
            BuildUI.Instance.CreateCanvas("InGameCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
            BuildUI.Instance.CreateCanvas("d2_InGamePopupCanvas", RenderMode.ScreenSpaceCamera, Camera.main, -999);
            BuildUI.Instance.AddCanvasElementTodicCanvas("d11_SubUIPopupCanvas", GameObject.Find("d11_SubUIPopupCanvas").GetComponent<Canvas>());
        }

        public static void LoadUI()
        {
            bool done = false;
            DataMgr.instance.StartCoroutine(DataMgr.instance.StartToLoadData(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.UI], AssetBundleData.DataType.DT_ASSETBUNDLE, false, () => done = true));
            Until(() => done);
        }

        /// <summary>All tables, as UIBuilderOutGame.startToLoadGoogleDocs starts them.</summary>
        public static void LoadTables()
        {
            bool done = false;
            LoadDataMgr.instance.Load_GoogleDocs = LoadDataMgr.enumLoadData.LoadData_Start;
            LoadDataMgr.instance.notifyLoaded += () => done = true;
            Until(() => done);
        }

        /// <summary>StageBI's offline choice: the local stream and its ConnectInit, before anything loads.</summary>
        public static void Offline()
        {
            bool connected = false;
            MonoSingleton<PlayerDataMgr>.instance.CreatePlayerDataSteam(false);
            MonoSingleton<PlayerDataMgr>.instance.ConnectInit((p, ok) => connected = ok && ((CustomNetwork.ConnectInitInfo)p).isServerWorking == 1);
            Assert.True(connected);
        }

        /// <summary>UIBuilderOutGame.GSPLogin's CheckLogin, once the tables are loaded.</summary>
        public static void Login()
        {
            bool logged = false;
            MonoSingleton<PlayerDataMgr>.instance.CheckLogin(SystemInfo.deviceUniqueIdentifier, (p, ok) => logged = ok);
            Assert.True(logged);
        }

        public static void Until(Func<bool> done, int frames = 300)
        {
            for (int i = 0; i < frames && !done(); i++)
                EngineLoop.Frame();
            Assert.True(done(), "not reached within " + frames + " frames");
        }
    }

    [Collection("engine")]
    public class EngineTests
    {
        [Fact]
        public void AStageFromTheUIBundleBindsItsViewAndItsButtonReachesOnBtnClickEvent()
        {
            InProcess.Fresh();
            InProcess.Scene();
            InProcess.LoadUI();
            StageMgr stages = MonoSingleton<StageMgr>.instance;

            stages.SetCurStage("StageInGamePause");
            EngineLoop.Run(0.2f);
            GameObject pause = stages.GetStageObj("StageInGamePause");
            Assert.True(pause.activeInHierarchy);
            Assert.Equal("d2_InGamePopupCanvas", pause.transform.parent.name);

            EventSystem.SimulateTap(pause.transform.Find("Button_Resume").gameObject);
            EngineLoop.Run(0.2f);
            Assert.Equal("StageInGameTimeCount", stages.CurStageName);
            Assert.False(pause.activeSelf);

            StageInGameTimeCount count = stages.GetStageObj("StageInGameTimeCount").GetComponent<StageInGameTimeCount>();
            Assert.Same(count.transform.Find("sp_txt_Count").GetComponent<Text>(), count.sp_txt_Count);
            Assert.True(StageInGameTimeCount.IsCounting());
            EngineLoop.Run(2.5f);
            Assert.Equal("2", count.sp_txt_Count.text);
        }

        [Fact]
        public void TheFirstSceneBuiltAgainAfterARestartUsesItsOwnUIBuilders()
        {
            MethodInfo buildScene = typeof(Program).GetMethod("BuildScene", BindingFlags.NonPublic | BindingFlags.Static);
            InProcess.Fresh();
            buildScene.Invoke(null, new object[] { "OutGameScene" });
            EngineLoop.Run(1);
            InProcess.Fresh();
            buildScene.Invoke(null, new object[] { "OutGameScene" });
            EngineLoop.Run(30);
            Assert.Same(GameObject.Find("UIBuilder").GetComponent<UIBuilderOutGame>(), UIBuilderMgr.GetUIBuilder("UIBuilderOutGame"));
            Assert.Equal("StageLobby", MonoSingleton<StageMgr>.instance.CurStageName);
        }
    }
}
