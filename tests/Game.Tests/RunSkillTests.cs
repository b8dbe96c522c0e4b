using System.Linq;
using System.Reflection;
using RennoTro;
using Tangent.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>In a run, what nothing prints: Space goes through TomInGameInputManager.UseSkill to the runner's SkillManager
    /// and the InGameSkill below it, and a felled mob drops the item of its drop row.</summary>
    [Collection("engine")]
    public class RunSkillTests
    {
        static void ToRun()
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
        }

        [Fact]
        public void SpaceUsesTheRunnersSkill()
        {
            ToRun();
            InGameSkill skill = ((ATBattleManager)BattleManager.Instance).GetMain().GetComponentInChildren<InGameSkill>();
            Assert.False(skill.isActive);
            Input.SimulateKey(KeyCode.Space);
            EngineLoop.Run(0.1f);
            Assert.True(skill.isActive);
        }

        [Fact]
        public void AMobFelledInARunDropsTheItemOfItsDropRow()
        {
            ToRun();
            // The Ice King's one drop row is a mystery box at a chance of 10000; the coin is not the only item a mob drops.
            int Boxes() => UnityEngine.Object.FindObjectsOfType<TomInGameItem>().Count(i => i.name.StartsWith("MysteryBox"));
            int before = Boxes();
            TomInGameManager game = (TomInGameManager)TomRunner.InGameManager.Instance;
            InGameObject iceKing = game.AddItem(((ATBattleManager)BattleManager.Instance).GetMain().GetPosition() + new Vector3(0, 0, 20), 400011);
            iceKing.DieInstantly();
            Assert.True(Boxes() > before);
        }
    }
}
