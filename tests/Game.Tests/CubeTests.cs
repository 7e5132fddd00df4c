using System.Collections.Generic;
using EnergyBarToolkit;
using Play;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Cubes: buying, the cube maker, dragging, merging, turrets, selling, auto merge, the kept board.</summary>
    public class CubeTests
    {
        /// <summary>What the board broadcast; static, so it lives in the fresh engine.</summary>
        static readonly List<string> events = new List<string>();

        const string Bar = "Main/Canvas/MainUI/MainButtons/buyCubeButton/cubeCreaterContainer_Click/cubeCreaterBar";
        const string Ashcan = "Battle/ContainerOnAshcan";

        static string M(int i) => "Battle/ContainerOnMerge/" + i;

        static string T(int i) => "Battle/ContainerOnTurret/" + i;

        static void Drag(string from, string to) => Host.Do("drag " + from + " " + to);

        static string Name(Cube c) => c == null ? "-" : c.ColorType.ToString().Substring(0, 1) + c.CubeLevel;

        /// <summary>The four open merge slots, then the first two turret slots, e.g. "y1 - - - | y2 -".</summary>
        static string Board()
        {
            CubeManager m = GameManager.Instance.CubeManager;
            return string.Join(" ", m.ContainerOnMergeList.GetRange(0, 4).ConvertAll(c => Name(c.Cube))) + " | "
                + string.Join(" ", m.ContainerOnTurretList.GetRange(0, 2).ConvertAll(c => Name(c.Cube)));
        }

        static void Listen()
        {
            events.Clear();
            Messenger<Cube, int>.AddListener("add-cube", (c, n) => events.Add("add-cube " + n));
            Messenger<Cube, int>.AddListener("cube-settled", (c, n) => events.Add("cube-settled " + n));
            Messenger<Cube, int>.AddListener("cube-picked", (c, n) => events.Add("cube-picked " + Name(c)));
            Messenger<Cube, Cube, Cube>.AddListener("cubes-merged", (a, b, c) => events.Add("merged " + Name(a) + "+" + Name(b) + "=" + Name(c)));
            Messenger<Cube, bool>.AddListener("turret-settled", (c, b) => events.Add("turret-settled " + Name(c) + " " + b));
            Messenger<string, object, object>.AddListener("simple-trigger", (s, a, b) => events.Add(s));
            Messenger<Cube>.AddListener("cube-sold", c => events.Add("sold " + Name(c)));
            Messenger<string, int>.AddListener("game-event-0", (s, n) => events.Add(s + " " + n));
        }

        static int Merges(string colour = "") => SaveData.GetInt(SaveData.KEY_COUNT_CUBE_MERGES + colour, 0);

        static void Taps(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Host.Do(Scripts.Buy);
            }
        }

        static void BuyTwo()
        {
            Taps(2);
            Host.Do("wait 0.5");
        }

        [Fact]
        public void BuyingACube()
        {
            Fresh.Run(() =>
            {
                // After the tutorial's four cubes (20 - 4 x 4) the player has one cube's price left.
                Scripts.TutorialStart();
                Listen();
                Assert.Equal(4u, SaveData.GOLD.GetGold());
                Host.Do(Scripts.Buy);
                Assert.Equal("y1 - - - | y3 -", Board());
                Assert.Equal(0u, SaveData.GOLD.GetGold());
                Assert.Equal(new[] { "add-cube 1", "buycube 5" }, events);
                Host.Do("wait 0.5");
                Assert.Contains("cube-settled 1", events);

                // Without the gold nothing is bought and the gold label flashes red.
                Host.Do(Scripts.Buy);
                Host.Do("wait 0.2");
                Assert.Equal("y1 - - - | y3 -", Board());
                Assert.Equal(0u, SaveData.GOLD.GetGold());
                Color flash = Host.Find("Main/Canvas/MainUI/MainButtons/currentGoldValueLabel").GetComponent<TextMeshProUGUI>().color;
                Assert.True(flash.g < 0.9f && flash.r > 0.9f);
            });
        }

        [Fact]
        public void CubeMakerInClickModeAndTheBank()
        {
            Fresh.Run(() =>
            {
                Scenes.CubeCreaterMode = "Click";
                Scripts.Boot();
                EnergyBar bar = Host.Find(Bar).GetComponent<EnergyBar>();
                Assert.Equal(3, bar.valueMax);
                Taps(3);
                Assert.Equal(3, bar.valueCurrent);
                Assert.Equal("- - - - | - -", Board());
                // The full bar makes a cube; Click mode costs no gold.
                Host.Do(Scripts.Buy);
                Assert.Equal(0, bar.valueCurrent);
                Assert.Equal("y1 - - - | - -", Board());
                Assert.Equal(20u, SaveData.GOLD.GetGold());

                // Three cubes banked; the buying step holds the cube maker's timer, so they stay banked
                // until a made cube takes one.
                Scripts.Cheat("增加累积方块： 3");
                Host.Do("wait 1");
                Assert.Equal("y1 - - - | - -", Board());
                Assert.Equal(3, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE);
                Taps(4);
                Assert.Equal("y1 y1 - - | - -", Board());
                Assert.Equal(2, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE);
                Host.Do("wait 0.5");
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                // Past the buying step the bank empties onto the free slots and the timer fills the bar.
                Scenes.CubeCreaterMode = "Click";
                Scripts.Boot();
                Assert.Equal("y1 y1 y1 y1 | - -", Board());
                Assert.Equal(0, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE);
                EnergyBar bar = Host.Find(Bar).GetComponent<EnergyBar>();
                Assert.Equal(0, bar.valueCurrent);
                Host.Do("wait 5");
                Assert.Equal(1, bar.valueCurrent);
            });
        }

        [Fact]
        public void DraggingCubes()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                Listen();
                Host.Do("wait 3");
                BuyTwo();

                // Onto an empty open slot: it moves there.
                events.Clear();
                Drag(M(0), M(2));
                Assert.Equal("- y1 y1 - | - -", Board());
                Assert.Equal(Host.Find(M(2)).transform.position, GameManager.Instance.CubeManager.ContainerOnMergeList[2].Cube.transform.position);
                Assert.Equal(new[] { "cube-picked y1", "cube-settled 2" }, events);

                // The tutorial forbids a turret before the merge (EnableTurretBuild): the cube goes back.
                Drag(M(1), T(0));
                Assert.Equal("- y1 y1 - | - -", Board());

                // Onto an equal cube: they merge, counted.
                events.Clear();
                Drag(M(2), M(1));
                Assert.Equal("- y2 - - | - -", Board());
                Assert.Equal(new[] { "cube-picked y1", "merged y1+y1=y2", "mergecube 1" }, events);
                Assert.Equal(1, Merges());
                Assert.Equal(1, Merges("_yellow"));

                // Onto the empty turret slot: it becomes a turret.
                events.Clear();
                Drag(M(1), T(0));
                Assert.Equal("- - - - | y2 -", Board());
                Assert.Contains("turret-settled y2 True", events);
                Assert.Equal(400, SaveData.TUTORIAL_PHASE.VALUE);

                BuyTwo();
                // At 450 turrets can't be picked (TurretsPickable).
                events.Clear();
                Drag(T(0), M(2));
                Assert.Equal("y1 y1 - - | y2 -", Board());
                Assert.Empty(events);
                Drag(M(0), M(1));

                // Onto a turret of the same colour and level: they merge into the turret.
                events.Clear();
                Drag(M(1), T(0));
                Assert.Equal("- - - - | y3 -", Board());
                Assert.Contains("merged y2+y2=y3", events);
                Assert.Equal(3, Merges());

                // A turret dropped back where it was, then moved to the new turret slot.
                Host.Do("wait 20");
                events.Clear();
                Drag(T(0), T(0));
                Assert.Equal("- - - - | y3 -", Board());
                Assert.Contains("turret-settled y3 False", events);
                events.Clear();
                Drag(T(0), T(1));
                Assert.Equal("- - - - | - y3", Board());
                Assert.Equal(new[] { "cube-picked y3", "turret-settled y3 True", "turret-moved" }, events.GetRange(0, 3));
                Assert.Equal(700, SaveData.TUTORIAL_PHASE.VALUE);

                // Onto the ashcan: sold.
                Host.Do(Scripts.Buy);
                Host.Do("wait 0.5");
                events.Clear();
                Drag(M(0), Ashcan);
                Assert.Equal("- - - - | - y3", Board());
                Assert.Contains("sold y1", events);
                Assert.Single(GameManager.Instance.CubeManager.cubeList);
            });
        }

        [Fact]
        public void AutoMerge()
        {
            Fresh.Run(() =>
            {
                // The tutorial's ad steps: a lost mission (the turret sold) brings attack x2, then auto merge.
                Scripts.TutorialTo700();
                Drag(T(1), Ashcan);
                Host.Do("wait 15");
                Scripts.BoostWithAd("attackX2Button", "AttackX2");
                Scripts.BoostWithAd("autoMergeToggle", "AutoMerge");
                Assert.True(SaveData.ADS_AUTO_MERGE_TIME.VALUE > 0);

                // Switched off, equal cubes stay; switched on, they merge by themselves.
                Taps(2);
                Host.Do("wait 1.5");
                Assert.Equal("y1 y1 - - | - -", Board());
                int merges = Merges();
                Host.Do("tap " + Scripts.Ads + "AdsButtons/autoMergeToggle");
                Assert.True(SaveData.AUTO_MERGE_SWITCH.VALUE);
                Host.Do("wait 1.5");
                Assert.Equal("y2 - - - | - -", Board());
                Assert.Equal(merges + 1, Merges());
            });
        }

        [Fact]
        public void TheBoardIsKept()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Scripts.BuyMergePlace();
                Assert.Equal(400, SaveData.TUTORIAL_PHASE.VALUE);
                BuyTwo();
                Assert.Equal("y1 y1 - - | y2 -", Board());
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Scripts.Boot();
                Assert.Equal("y1 y1 - - | y2 -", Board());
                Assert.Equal(3, GameManager.Instance.CubeManager.cubeList.Count);
                Assert.Equal(4u, SaveData.GOLD.GetGold());
            });
        }

        /// <summary>After the tutorial, on a restart before the first enemy; then the turret is kept.</summary>
        [Fact]
        public void BoardRules()
        {
            Fresh.Run(() =>
            {
                Scripts.TutorialTo700();
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Host.Do("wait 2.5");
                uint gold = SaveData.GOLD.GetGold();
                // A level-3 turret sells for 36 / 3 + 1.
                Drag(T(1), Ashcan);
                Assert.Equal("- - - - | - -", Board());
                Assert.Equal(gold + 13, SaveData.GOLD.GetGold());

                // Every open slot taken: nothing bought, no gold taken.
                Taps(5);
                Assert.Equal("y1 y1 y1 y1 | - -", Board());
                Assert.Equal(gold + 13 - 16, SaveData.GOLD.GetGold());

                // A locked slot takes nothing.
                Drag(M(0), M(4));
                Assert.Equal("y1 y1 y1 y1 | - -", Board());
                Assert.Null(GameManager.Instance.CubeManager.ContainerOnMergeList[4].Cube);

                // Same colour, other level: no merge, a swap.
                Drag(M(0), M(1));
                int merges = Merges();
                Drag(M(1), M(2));
                Assert.Equal("- y1 y2 y1 | - -", Board());
                Assert.Equal(merges, Merges());

                // A cube onto a turret of another level: they swap.
                Drag(M(2), T(0));
                Drag(M(3), T(0));
                Assert.Equal("- y1 - y2 | y1 -", Board());
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Scripts.Boot();
                Assert.Equal("- y1 - y2 | y1 -", Board());
            });
        }
    }
}
