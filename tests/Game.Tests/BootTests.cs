/*
 * Checks what a new player boots into: the tutorial's first phase, 20 gold, level 1, four open
 * merge slots and one open turret slot, no cubes and no enemies, with the tutorial mask on the buy
 * button. Booting runs the same check on a fresh save and then in Fresh.Restart. BootToTheTutorial
 * ends the first run with quit before the restart boots again.
 */
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        /// <summary>A new player boots into the tutorial; a restart on that save boots to the same point.</summary>
        [Fact]
        public void Booting()
        {
            Fresh.Run(BootToTheTutorial);
            Fresh.Restart(BootToTheTutorial);
        }

        static void BootToTheTutorial()
        {
            Host.Boot();
            Host.Do("wait 5");

            // Phase 100 is the tutorial's first step, before any cube is bought.
            Assert.Equal(100, SaveData.TUTORIAL_PHASE.VALUE);
            Assert.Equal(20u, SaveData.GOLD.GetGold());
            Assert.Equal(0, SaveData.GEM.VALUE);
            Assert.Equal(1, SaveData.MISSION_LEVEL.VALUE);
            Assert.Equal(0, SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
            CubeManager cubes = GameManager.Instance.CubeManager;
            Assert.Equal(4, cubes.ContainerOnMergeList.FindAll(c => !c.Locked).Count);
            Assert.Single(cubes.ContainerOnTurretList.FindAll(c => !c.Locked));
            Assert.Empty(cubes.cubeList);
            Assert.Empty(GameManager.Instance.MissionManager.enemyList);

            // The tutorial's mask sits on the buy button.
            TutorialAnchor anchor = TutorialController.Instance.GetAnchor("button_buy_cube");
            Assert.NotNull(anchor);
            Assert.True(Host.Find(Scripts.TutorialCanvas).activeInHierarchy);
            Vector3 hole = Host.Find(Scripts.MaskHole).transform.position;
            // The mask's hole is exactly over the anchor of the buy button.
            Assert.Equal(anchor.transform.position, hole);

            Host.Do("quit");
        }
    }
}
