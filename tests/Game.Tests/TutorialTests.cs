using DoozyUI;
using I2.Loc;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial, from a new player on, played with taps and drags.</summary>
    public class TutorialTests
    {
        /// <summary>The walk 100 → 600: each step's hint, then the first wave.</summary>
        [Fact]
        public void WalkFrom100To600()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Step(Scripts.Buy, 100);
                Step(Scripts.Buy, 200);
                Assert.Equal(ScriptLocalization.GuideTipMerge, Tip("MergeOrMoveTip"));
                Assert.False(UIManager.IsClickable);
                Step(Scripts.Merge, 300);
                Assert.Equal(ScriptLocalization.GuideTipMoveToTurret, Tip("MergeOrMoveTip"));
                Step(Scripts.ToTurret, 400);
                AssertMaskOn("Main/Canvas/MainUI/MainButtons/buyCubeButton");
                Assert.True(UIManager.IsClickable);
                Step(Scripts.Buy, 400);
                Step(Scripts.Buy, 450);
                Assert.Equal(ScriptLocalization.GuideTipMerge, Tip("MergeOrMoveTip"));
                Step(Scripts.Merge, 500);
                Assert.Equal(ScriptLocalization.GuideTipCubeAndTurret, Tip("MergeOrMoveTip"));
                Assert.Empty(GameManager.Instance.MissionManager.enemyList);
                Step(Scripts.ToTurret, 600);
                Assert.Equal(3, GameManager.Instance.CubeManager.ContainerOnTurretList[0].Cube.CubeLevel);

                // The first wave walks in; no turret slot is free yet, so nothing halts it.
                Host.Do("wait 6");
                Assert.NotEmpty(GameManager.Instance.MissionManager.enemyList);
                Assert.False(GameManager.Instance.HaltTroops);
                Assert.Equal(1, SaveData.MISSION_LEVEL.VALUE);
                Host.Do("quit");
            });
        }

        /// <summary>A restart at 200 brings the merge hint and the blocked buttons back; the merge goes on to 300.</summary>
        [Fact]
        public void RestartAt200()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Step(Scripts.Buy, 100);
                Step(Scripts.Buy, 200);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Scripts.Boot();
                Assert.Equal(200, SaveData.TUTORIAL_PHASE.VALUE);
                Assert.Equal(ScriptLocalization.GuideTipMerge, Tip("MergeOrMoveTip"));
                Assert.False(UIManager.IsClickable);
                Assert.False(GameManager.Instance.CubeManager.EnableTurretBuild);
                // The buy button stays shut.
                Host.Do(Scripts.Buy);
                Assert.Equal(2, GameManager.Instance.CubeManager.cubeList.Count);
                Step(Scripts.Merge, 300);
                Assert.Equal(ScriptLocalization.GuideTipMoveToTurret, Tip("MergeOrMoveTip"));
            });
        }

        /// <summary>
        /// Phase 600: after the first wave the turret unlock window pauses the game; once it closes the
        /// troops halt for the move hint. A restart there brings the hint and the halt back, and the move
        /// goes on to 700.
        /// </summary>
        [Fact]
        public void RestartAt600()
        {
            Fresh.Run(() =>
            {
                Scripts.TutorialStart();
                Scripts.WaitFor(() => UIManager.GetUiElements("TurretUnlocked", "Popup")[0].isVisible, 60);
                Assert.Equal(2, SaveData.MISSION_LEVEL.VALUE);
                Assert.True(GameSettings.GAME_PAUSED_UI);
                Assert.False(GameManager.Instance.HaltTroops);
                Scripts.WaitFor(() => !UIManager.GetUiElements("TurretUnlocked", "Popup")[0].isVisible, 60);
                Host.Do("wait 0.5");
                Assert.False(GameSettings.GAME_PAUSED_UI);
                Assert.True(GameManager.Instance.HaltTroops);
                Assert.Equal(ScriptLocalization.GuideTipMoveTurret, Tip("MergeOrMoveTip"));
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Scripts.Boot();
                Assert.Equal(600, SaveData.TUTORIAL_PHASE.VALUE);
                Assert.Equal(ScriptLocalization.GuideTipMoveTurret, Tip("MergeOrMoveTip"));
                Assert.True(GameManager.Instance.HaltTroops);
                Assert.False(PlayerController.Instance.CubesPickable);
                Host.Do("wait 8");
                Assert.Empty(GameManager.Instance.MissionManager.enemyList);

                Step(Scripts.MoveTurret, 700);
                Assert.False(GameManager.Instance.HaltTroops);
                Assert.True(UIManager.IsClickable);
                Host.Do("wait 3");
                Assert.NotEmpty(GameManager.Instance.MissionManager.enemyList);
            });
        }

        /// <summary>
        /// Mission 6 (reached with the console's level cheat) starts the crystal upgrade side tutorial:
        /// the game pauses, the mask leads to the upgrades, the yellow crystal and the close button.
        /// </summary>
        [Fact]
        public void CrystalUpgradeAtMission6()
        {
            Fresh.Run(() =>
            {
                Scripts.TutorialTo700();
                Scripts.Cheat("ModifyLevel 6");
                Host.Do("wait 6");

                Assert.Equal(6, SaveData.MISSION_LEVEL.VALUE);
                Assert.True(GameSettings.GAME_PAUSED_UI);
                Assert.Equal(ScriptLocalization.GuideTipUpgrade, Tip("MainButtonTip"));
                AssertMaskOn("Main/Canvas/MainUI/MainButtons/upgradesButton");

                Host.Do("tap Main/Canvas/MainUI/MainButtons/upgradesButton");
                Host.Do("wait 1");
                Assert.True(UIManager.GetUiElements("Upgrades", "MainWindow")[0].isVisible);
                TutorialAnchor yellow = TutorialController.Instance.GetAnchor("Upgrade_BT_Yellow");
                Assert.Equal(UpgradeData.UpgradeDataType.YellowCrystal, yellow.GetComponentInParent<UpgradeListItem>().ItemData.upgradeDataType);
                Assert.Equal(yellow.transform.position, Host.Find(Scripts.MaskHole).transform.position);

                Host.Do("tap " + Scripts.UpgradeItems + yellow.transform.parent.name + "/Upgrade_BT");
                Host.Do("wait 0.5");
                Assert.True(SaveData.UPGRADE_BEFORE.VALUE);
                Host.Do("tap Main/Canvas/MainUI/MainButtons/mainWindowCloseButton");
                Host.Do("wait 0.5");
                Assert.Equal(1, SaveData.TUTORIAL_UPGRADE_CRYSTAL.VALUE);
                Assert.False(GameSettings.GAME_PAUSED_UI);
                Assert.False(Host.Find(Scripts.TutorialCanvas).activeSelf);
            });
        }

        /// <summary>
        /// Phases 1000 and 1100: at level 31 with two cards held the mask leads to the time machine; after the leap
        /// and the new cards collected, the cards hint leads to Cards, and opening them ends the walk (2000).
        /// </summary>
        [Fact]
        public void TimeMachineThenCards()
        {
            Fresh.Run(() =>
            {
                Scripts.TutorialTo700();
                Scripts.AdStepsTo1000();
                Scripts.Cheat("ModifyLevel 31", "AddARandomCard 1", "AddARandomCard 1");
                Scripts.SeeTheTasks();
                Assert.Equal(ScriptLocalization.GuideTipTimeMachine, Tip("MainButtonTip"));
                AssertMaskOn(Scripts.Buttons + "timeMachineButton");

                // The tutorial's leap needs no confirming.
                Scripts.TapTheLeapWithTwoCards();
                Assert.Equal(1100, SaveData.TUTORIAL_PHASE.VALUE);
                Host.Do("wait 8");
                Assert.True(Scripts.Visible("GetNewCards"));
                Scripts.Do("touch", "wait 2", "touch", "wait 2", "touch", "wait 2", "touch", "wait 2");
                Scripts.Do("tap Main/Canvas/Popup/GetNewCards/collectButton", "wait 1");
                Assert.Equal(ScriptLocalization.GuideTipCardsView, Tip("MainButtonTip"));
                AssertMaskOn(Scripts.Buttons + "cardsButton");
                Step("tap " + Scripts.Buttons + "cardsButton", 2000);
            });
        }

        /// <summary>One player's action, a second to settle, then the phase it leads to.</summary>
        static void Step(string action, int phase)
        {
            Host.Do(action);
            Host.Do("wait 1");
            Assert.Equal(phase, SaveData.TUTORIAL_PHASE.VALUE);
        }

        /// <summary>The text of a visible tutorial tip, null when hidden.</summary>
        static string Tip(string name)
        {
            UIElement tip = UIManager.GetUiElements(name, "Tutorial")[0];
            return tip.isVisible ? tip.GetComponentInChildren<Text>(true).text : null;
        }

        static void AssertMaskOn(string path)
        {
            Assert.True(Host.Find(Scripts.TutorialCanvas).activeSelf);
            Assert.Equal(Host.Find(path).transform.position, Host.Find(Scripts.MaskHole).transform.position);
        }
    }
}
