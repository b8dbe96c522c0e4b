using System.Linq;
using System.Reflection;
using RennoTro;
using Tangent.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>Space in a run goes through TomInGameInputManager.UseSkill to the runner's SkillManager and the InGameSkill
    /// below it; nothing is printed of it, so the test looks at the skill itself.</summary>
    [Collection("engine")]
    public class RunSkillTests
    {
        [Fact]
        public void SpaceUsesTheRunnersSkill()
        {
            InProcess.Fresh();
            typeof(Program).GetMethod("BuildScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "OutGameScene" });
            EngineLoop.Run(30);
            foreach (string step in Start.LobbyTutorial.Split(';').Where(c => c.StartsWith("tap ")))
            {
                EventSystem.SimulateTap(GameObject.Find(step.Substring(4)));
                EngineLoop.Run(2);
            }
            EngineLoop.Run(3);
            EventSystem.SimulateTap(GameObject.Find("Button_Run"));
            EngineLoop.Run(2);
            EventSystem.SimulateTap(GameObject.Find("Button_AdventureRun"));
            EngineLoop.Run(12);
            InGameSkill skill = ((ATBattleManager)BattleManager.Instance).GetMain().GetComponentInChildren<InGameSkill>();
            Assert.False(skill.isActive);
            Input.SimulateKey(KeyCode.Space);
            EngineLoop.Run(0.1f);
            Assert.True(skill.isActive);
        }
    }
}
