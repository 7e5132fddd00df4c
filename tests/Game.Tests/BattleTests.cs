/*
 * Plays battles through the host and checks what they leave in the save, the enemy list, the pools
 * and the UI. Each test starts a fresh game and gets its state by playing the tutorial
 * (TutorialStart, TutorialTo700) and then by console cheats. Listen hooks Messenger broadcasts
 * into static lists and a counter, and each call resets them. ToLevel calls Listen after the
 * cheats, so the lists hold only what the cheated level brings. The tests then advance game time
 * with "wait" commands or WaitFor and compare the counters against GameSettings and MissionData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The battle. Saves are made by playing the tutorial, then by console cheats.</summary>
    public class BattleTests
    {
        /// <summary>
        /// Prefix for a tap on a named button, e.g. TapButton + "upgradesButton".
        /// </summary>
        const string TapButton = "tap " + Scripts.Buttons;

        // Broadcasts since Listen().
        static List<Enemy> spawned;
        static List<int> tipsDone;
        static List<CardsData.Data> cardsArrived;
        /// <summary>
        /// Number of UI_END_MISSION broadcasts whose first argument is false, i.e. waves lost since
        /// Listen; a won wave adds 0.
        /// </summary>
        static int lostWaves;

        /// <summary>
        /// Read on every use, so they follow whichever GameManager the current fresh run created.
        /// </summary>
        static GameManager Game => GameManager.Instance;
        static MissionManager Mission => Game.MissionManager;

        static void Listen()
        {
            // The handlers are added only on the first call, guarded by spawned still being null;
            // a second subscription would record every broadcast twice. The lambdas read the
            // static fields at broadcast time, so the fresh lists assigned below receive later
            // broadcasts without subscribing again.
            if (spawned == null)
            {
                Messenger<Enemy>.AddListener(DLEvents.UI_NEW_ENEMY, e => spawned.Add(e));
                Messenger<int>.AddListener("ui_battle_tip_done", l => tipsDone.Add(l));
                Messenger<CardsData.Data>.AddListener(DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP, c => cardsArrived.Add(c));
                // The second bool of the broadcast is ignored; only the won flag matters.
                Messenger<bool, bool>.AddListener(DLEvents.UI_END_MISSION, (won, _) => lostWaves += won ? 0 : 1);
            }
            // Fresh lists and a zero count, so each test sees only broadcasts from this point on.
            spawned = new List<Enemy>();
            tipsDone = new List<int>();
            cardsArrived = new List<CardsData.Data>();
            lostWaves = 0;
        }

        /// <summary>The tutorial up to the first wave, heard from the start.</summary>
        static void FirstWave()
        {
            Listen();
            Scripts.TutorialStart();
        }

        /// <summary>At phase 700 level 15 brings the ad steps, both closed (1000); then the cheats.</summary>
        static void ToLevel(int level, params string[] more)
        {
            // The ad steps come before the cheats; Listen runs after them so the cheated level's
            // wave is heard from its start.
            Scripts.AdStepsTo1000();
            Scripts.Cheat(new[] { "修改关卡号： " + level }.Concat(more).ToArray());
            Listen();
            Host.Do("wait 2");
        }

        /// <summary>
        /// Tutorial to phase 700 (turret moved), then the cheated level.
        /// </summary>
        static void AtLevel(int level, params string[] more)
        {
            Scripts.TutorialTo700();
            ToLevel(level, more);
        }

        /// <summary>The yellow crystal raised in the upgrades window.</summary>
        static void UpgradeYellow(int levels)
        {
            // Opens the upgrades window, taps the first item's upgrade button once per level, then
            // closes the window.
            Scripts.Do(TapButton + "upgradesButton", "wait 1");
            Scripts.Do(Enumerable.Repeat("tap " + Scripts.UpgradeItems + "UpgradeItem_1/Upgrade_BT", levels).ToArray());
            Scripts.Do(TapButton + "mainWindowCloseButton");
        }

        /// <summary>
        /// Thin wrapper passing 0.1 as Scripts.WaitFor's third argument; seconds is the limit for
        /// the condition to come true.
        /// </summary>
        static void WaitFor(Func<bool> condition, float seconds) => Scripts.WaitFor(condition, seconds, 0.1f);

        /// <summary>
        /// Monster and elite kills only; boss kills are kept under a separate key.
        /// </summary>
        static int Kills() => SaveData.GetInt("exmonster_kills") + SaveData.GetInt("exelite_kills");

        /// <summary>
        /// Life lost summed over the enemies, e.g. one at 120 of 150 and one at full life give 30.
        /// </summary>
        static double Damage(IEnumerable<Enemy> enemies) => enemies.Sum(e => e.MaxLife - e.Life);

        [Fact]
        public void AWave()
        {
            Fresh.Run(() =>
            {
                // Level 9 with the tutorial's level-3 yellow turret.
                AtLevel(9);
                Host.Do("wait 4");
                // Every enemy starts at the life GameSettings gives for its elite flag, with false
                // as the second argument.
                Assert.All(spawned, e => Assert.Equal(GameSettings.GET_ENEMY_LIFE(e.IsElite, false), e.MaxLife));
                Enemy walker = Mission.enemyList.Last();
                Vector3 from = walker.transform.position;
                Host.Do("wait 1");
                // The last spawned enemy walks about 3 units along x per second.
                Assert.InRange(walker.transform.position.x - from.x, 2.8f, 3.2f);

                // HaltTroops freezes the enemies in place; once cleared they walk on.
                Game.HaltTroops = true;
                from = walker.transform.position;
                Host.Do("wait 2");
                Assert.Equal(from, walker.transform.position);
                Game.HaltTroops = false;
                Host.Do("wait 1");
                Assert.True(walker.transform.position.x > from.x);

                // Rule: as many elites as MissionData says.
                WaitFor(() => lostWaves == 1, 15);
                // The wave ends only after all its enemies spawned, ENEMY_COUNT_PER_MISSION in
                // total.
                Assert.Equal(GameSettings.ENEMY_COUNT_PER_MISSION, spawned.Count);
                Assert.Equal(new MissionData(9).EliteCount, spawned.Count(e => e.IsElite));
            });
        }

        [Fact]
        public void TurretsShoot()
        {
            Fresh.Run(() =>
            {
                AtLevel(15, "修改金币： 100000");
                // The turret sits in the second turret slot, where phase 700 moved it.
                Cube turret = Game.CubeManager.ContainerOnTurretList[1].Cube;
                Assert.Equal(15, turret.BaseProperty.AttackPower);
                Host.Do("wait 3.5");
                // Damage before the 5.5 s window; earlier shots are left out of the count.
                double before = Damage(spawned);
                // At 0.55 s per shot, 5.5 s gives 10 shots of 15, i.e. 150 damage and a ratio of
                // 10; 9 to 11 allows for where the window starts.
                Host.Do("wait 5.5");
                // A shot every 0.55 s (yellow: BASE_SPEED_TIME × 1.1), each taking AttackPower.
                Assert.InRange((Damage(spawned) - before) / 15, 9, 11);
                // Each enemy's lost life is a multiple of 15, so only whole shots land.
                Assert.All(spawned, e => Assert.Equal(0, (e.MaxLife - e.Life) % 15));
                // Inactive bullets are counted too, so the pool stays at 1 to 3 instead of growing
                // with every shot.
                Assert.InRange(Game.BulletContainer.GetComponentsInChildren<Bullet>(true).Length, 1, 3);

                // One yellow crystal level more doubles the damage.
                UpgradeYellow(1);
                Assert.Equal(30, turret.BaseProperty.AttackPower);
                // Only enemies spawned after the upgrade are checked below, so every hit on them
                // is one of 30.
                spawned.Clear();
                Host.Do("wait 10");
                Assert.Contains(spawned, e => e.MaxLife - e.Life >= 30);
                Assert.All(spawned, e => Assert.Equal(0, (e.MaxLife - e.Life) % 30));
            });
        }

        [Fact]
        public void AKill()
        {
            Fresh.Run(() =>
            {
                FirstWave();
                WaitFor(() => SaveData.GetInt("exmonster_kills") == 1, 10);
                // The first kill drops one gold unit; gold is still 4 (20 less four cubes at 4)
                // until it is picked up.
                Assert.Single(Game.Coin3DContainer.GetComponentsInChildren<GoldUnit>());
                Assert.Equal(4u, SaveData.GOLD.GetGold());
                Host.Do("wait " + GameSettings.GOLD_AUTO_PICK_WAIT_TIME);
                // After GOLD_AUTO_PICK_WAIT_TIME the unit is picked up by itself, giving 4 + 1.
                Assert.Equal(5u, SaveData.GOLD.GetGold());

                WaitFor(() => SaveData.MISSION_LEVEL.VALUE == 2, 25);
                Host.Do("wait " + GameSettings.GOLD_AUTO_PICK_WAIT_TIME);
                Assert.Equal(10, SaveData.GetInt("exmonster_kills"));
                // Ten level-1 kills, one gold each: 4 + 10 = 14.
                Assert.Equal(14u, SaveData.GOLD.GetGold());
                // Rule: the units went back to the pool, reused.
                GoldUnit[] units = Game.Coin3DContainer.GetComponentsInChildren<GoldUnit>(true);
                // At most 9 units for 10 kills means at least one unit was reused.
                Assert.InRange(units.Length, 1, 9);
                Assert.All(units, u => Assert.False(u.gameObject.activeSelf));
            });
        }

        [Fact]
        public void WinningAndLosing()
        {
            Fresh.Run(() =>
            {
                FirstWave();
                WaitFor(() => SaveData.MISSION_LEVEL.VALUE == 2, 30);
                Assert.Equal(2, SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE);
                // Winning level 1 unlocks the second turret slot and shows its popup.
                Assert.False(Game.CubeManager.ContainerOnTurretList[1].Locked);
                Assert.True(Host.Find("Main/Canvas/Popup/TurretUnlocked").activeInHierarchy);

                // The turret moved (phase 700), then a level far above what the turret kills.
                Scripts.Do("wait 5", Scripts.MoveTurret, "wait 3");
                // Level 15 is far above what the level-3 turret kills, so the wave is lost.
                ToLevel(15);
                // Lost count before the loss; the loss must add exactly one.
                int lost = SaveData.LOST_COUNT_FOR_UFO.VALUE;
                WaitFor(() => lostWaves == 1, 20);
                // A lost wave drops the level by one, 15 to 14, and clears the enemies.
                Assert.Equal(14, SaveData.MISSION_LEVEL.VALUE);
                Assert.Empty(Mission.enemyList);
                Assert.Equal(lost + 1, SaveData.LOST_COUNT_FOR_UFO.VALUE);
            });
        }

        [Fact]
        public void BossChallenge()
        {
            Fresh.Run(() =>
            {
                // Level 10 is a boss level with a single boss; the gold cheat pays for the
                // upgrades below.
                AtLevel(10, "修改金币： 1000000");
                Host.Do("wait 3");
                Assert.True(spawned.Single().IsBoss);
                WaitFor(() => lostWaves == 1, 15);
                Assert.Equal(9, SaveData.MISSION_LEVEL.VALUE);
                // Losing the boss drops to 9 and marks the boss as ready to fight, but the boss
                // button stays hidden while the turret is too weak.
                Assert.True(SaveData.READY_TO_FIGHT_BOSS.VALUE);
                GameObject bossButton = Host.Find("Main/Canvas/MainUI/MissionInfo_Panel/btBossFightContainer");
                Assert.False(bossButton.activeSelf);

                // Nine yellow levels show the button within 3 s; tapping it goes back to level 10
                // and hides it.
                UpgradeYellow(9);
                WaitFor(() => bossButton.activeSelf, 3);
                spawned.Clear();
                Host.Do("tap Main/Canvas/MainUI/MissionInfo_Panel/btBossFightContainer/btBossFight");
                Assert.Equal(10, SaveData.MISSION_LEVEL.VALUE);
                Assert.False(bossButton.activeSelf);

                WaitFor(() => SaveData.GetInt("exboss_kills") == 1, 10);
                Assert.True(spawned.Single().IsBoss);
                // The boss dropped cards on the field but none has been collected yet.
                Assert.Empty(cardsArrived);
                Assert.True(Game.Card3DContainer.childCount > 0);
                // The win's slow motion stretches CARD_AUTO_PICK_WAIT_TIME.
                WaitFor(() => cardsArrived.Count > 0, 10);
                // Each collected card is in the save with a count above 0; the win goes on to 11
                // and clears the boss flag.
                Assert.Equal(0, Game.Card3DContainer.childCount);
                Assert.All(cardsArrived, c => Assert.True(SaveData.CARD.LOAD(c.type, c.quality, false) > 0));
                Assert.True(Host.Find("Main/Canvas/MainUI/MainButtons/getCardTip").GetComponent<CanvasGroup>().alpha > 0);
                Assert.Equal(11, SaveData.MISSION_LEVEL.VALUE);
                Assert.False(SaveData.READY_TO_FIGHT_BOSS.VALUE);
            });
        }

        [Fact]
        public void TheBattleScreen()
        {
            Fresh.Run(() =>
            {
                FirstWave();
                Host.Do("wait 1.5");
                GameObject panel = Host.Find("Main/Canvas/MainUI/Battle_Panel");
                // The battle panel's label shows level 1.
                Assert.Equal("1", panel.GetComponentInChildren<UnityEngine.UI.Text>().text);
                Host.Do("wait 2");
                // The level-1 battle tip is done once, and each live enemy has a life bar
                // following it, in the same order.
                Assert.Equal(new[] { 1 }, tipsDone);
                Assert.NotEmpty(Mission.enemyList);
                Assert.Equal(Mission.enemyList.Select(e => e.gameObject), panel.GetComponentsInChildren<EnemyLifeBar>().Select(b => b.followObject));

                WaitFor(() => SaveData.MISSION_LEVEL.VALUE == 2, 30);
                // A won wave takes its life bars away.
                Assert.Empty(panel.GetComponentsInChildren<EnemyLifeBar>());
                Host.Do("wait 5");
                // The strip's middle label (full size) is the level.
                Assert.Equal("2", Host.Find("Main/Canvas/MainUI/MissionInfo_Panel").GetComponentsInChildren<TMPro.TextMeshProUGUI>()
                    .Single(t => t.transform.parent.localScale.x == 1f).text);

                // The turret moved, the level-2 wave comes; level 3 brings rain in world 1 for 40 to 60 s.
                Host.Do(Scripts.MoveTurret);
                ParticleSystem rain = Host.Find("Main/VideoEffectManager/rain").GetComponent<ParticleSystem>();
                // Inactive before level 3.
                Assert.False(rain.gameObject.activeSelf);
                WaitFor(() => SaveData.MISSION_LEVEL.VALUE == 3, 30);
                Assert.True(rain.isPlaying);
                Host.Do("wait 5");
                Assert.NotEmpty(panel.GetComponentsInChildren<EnemyLifeBar>());
                // CleanAllItems clears the life bars within 0.1 s even with enemies alive.
                panel.GetComponent<UIBattle>().CleanAllItems();
                Host.Do("wait 0.1");
                Assert.Empty(panel.GetComponentsInChildren<EnemyLifeBar>());
                // 5 + 0.1 + 34 ≈ 39 s since level 3 began: still raining, under the 40 s minimum.
                Host.Do("wait 34");
                Assert.True(rain.isPlaying);
                // About 60 s now, past the 60 s maximum, so the rain has stopped.
                Host.Do("wait 21");
                Assert.False(rain.isPlaying);
            });
        }

        [Fact]
        public void TwoBulletsInOneFrameKillOnce()
        {
            Fresh.Run(() =>
            {
                AtLevel(15);
                // A second enemy is needed so the wave goes on after the target dies.
                WaitFor(() => Mission.enemyList.Count >= 2, 6);
                Enemy target = Mission.enemyList.Last();
                int kills = Kills();
                int gold = Game.Coin3DContainer.GetComponentsInChildren<GoldUnit>().Length;
                // A yellow property built by hand, strong enough for one hit to kill.
                var strong = new CubeBaseProperty(CubeSetting.ColorType.yellow, 1, 1, 1000);
                Vector3 aim = strong.GetAimPosition(target.transform);
                for (int i = 0; i < 2; i++)
                {
                    // Two bullets from the bullet cache, launched in the same frame at the same
                    // aim point and target.
                    CacheController.Instance.InstantiatePrefab(Resources.Load<GameObject>(Bullet.RES_BULLET), aim, Quaternion.identity,
                        Game.BulletContainer, CacheController.CACHE_TAG_BULLET).GetComponent<Bullet>().Launch(strong, target, Vector3.one);
                }
                Host.Do("wait 0.05");
                // The target is gone, and its death counts once: one kill and one gold unit, not
                // two.
                Assert.DoesNotContain(target, Mission.enemyList);
                Assert.Equal(kills + 1, Kills());
                Assert.Equal(gold + 1, Game.Coin3DContainer.GetComponentsInChildren<GoldUnit>().Length);
            });
        }

        [Fact]
        public void TwoEnemiesAtTheEndInOneFrameLoseOnceAndNotOntoABossLevel()
        {
            Fresh.Run(() =>
            {
                AtLevel(11);
                WaitFor(() => Mission.enemyList.Count >= 2, 6);
                int lost = SaveData.LOST_COUNT_FOR_UFO.VALUE;
                // Just short of the end point on x, so both enemies cross it in the same frame.
                Vector3 end = Host.Find("Battle/EnemyEndPoint").transform.position - new Vector3(0.01f, 0f, 0f);
                Mission.enemyList[0].transform.position = Mission.enemyList[1].transform.position = end;
                Host.Do("wait 0.05");
                // Two arrivals make one lost wave and add one to the lost count.
                Assert.Equal(1, lostWaves);
                Assert.Equal(lost + 1, SaveData.LOST_COUNT_FOR_UFO.VALUE);
                // Level 10 below is a boss level: the level stays.
                Assert.Equal(11, SaveData.MISSION_LEVEL.VALUE);
            });
        }
    }
}
