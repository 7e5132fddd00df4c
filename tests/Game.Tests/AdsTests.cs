using Play;
using Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rewarded-ad boosts, the UFO and offline earnings.</summary>
    public class AdsTests
    {
        const string AdButtons = Scripts.Ads + "AdsButtons/";
        const string Ufo = Scripts.Ads + "UFOWindow/";

        static int Counter(string key)
        {
            return SaveData.GetInt(key, 0);
        }

        /// <summary>
        /// A save past the tutorial and the task tutorial (their own tests play them; no cheat sets
        /// them) at the given level; the game starts.
        /// </summary>
        static void Boot(int level)
        {
            Scripts.BootPastTheTutorial();
            SaveData.SetInt(SaveData.IKEY_TASK_TUTORIAL, 1);
            SaveData.MISSION_LEVEL.VALUE = level;
            Host.Do("wait 3");
        }

        static void WaitForUFO()
        {
            Scripts.WaitFor(() => Host.Find("Battle/UFO(Clone)") != null, 600, 5);
        }

        /// <summary>The boost buttons, their panels, the rewarded ad, the switches and the countdown.</summary>
        [Fact]
        public void Boosts()
        {
            Fresh.Run(() =>
            {
                Boot(11);
                Host.Do(Scripts.Buy);
                Host.Do("drag Battle/ContainerOnMerge/0 Battle/ContainerOnTurret/0");
                Cube turret = GameManager.Instance.CubeManager.ContainerOnTurretList[0].Cube;
                double damage = turret.BaseProperty.AttackPower;
                Assert.True(Scripts.Visible("AdsButtons"));
                Assert.True(Host.Find(AdButtons + "attackX2Button/Finger").activeSelf);

                // Attack x2: the panel, the ad, 300 s, 290 ten seconds later, the damage doubled.
                Host.Do("tap " + AdButtons + "attackX2Button");
                Assert.True(Scripts.Visible("AttackX2Panel"));
                Scripts.WatchAd("AttackX2");
                Assert.Equal(300, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
                Assert.Equal(1, Counter("exwatchad"));
                Scripts.CloseAd("AttackX2");
                Assert.False(Scripts.Visible("AttackX2Panel"));
                Host.Do("wait 10");
                Assert.Equal(290, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
                Assert.Equal(2 * damage, turret.BaseProperty.AttackPower);
                Assert.Equal("00:04:50", Scripts.TextAt(AdButtons + "attackX2Button/TimeText"));
                Assert.False(Host.Find(AdButtons + "attackX2Button/Finger").activeSelf);

                // Speed x2: without time the toggle opens its panel; with time it switches the speed.
                Host.Do("tap " + AdButtons + "speedX2Toggle");
                Assert.True(Scripts.Visible("SpeedX2Panel"));
                Assert.False(SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE);
                Scripts.WatchAd("SpeedX2");
                Scripts.CloseAd("SpeedX2");
                Host.Do("tap " + AdButtons + "speedX2Toggle");
                Assert.Equal(1.6f, Time.timeScale);
                Assert.Equal(1, Counter(SaveData.KEY_ACTIVE_SPEEDX2));
                Host.Do("tap " + AdButtons + "speedX2Toggle");
                Assert.Equal(1f, Time.timeScale);

                // Auto merge: switched on, it merges two equal cubes.
                Host.Do("tap " + AdButtons + "autoMergeToggle");
                Scripts.WatchAd("AutoMerge");
                Scripts.CloseAd("AutoMerge");
                Host.Do("tap " + AdButtons + "autoMergeToggle");
                Assert.True(SaveData.AUTO_MERGE_SWITCH.VALUE);
                Assert.Equal(1, Counter(SaveData.KEY_ACTIVE_AUTOMERGE));
                Host.Do(Scripts.Buy);
                Host.Do(Scripts.Buy);
                Host.Do("wait 2");
                Assert.Single(GameManager.Instance.CubeManager.cubeList.FindAll(c => c.CubeLevel == 2));

                // Coin x2: its time and the doubled gold drop while it lasts.
                Host.Do("tap " + AdButtons + "coinX2Button");
                Scripts.WatchAd("CoinX2");
                Scripts.CloseAd("CoinX2");
                Host.Do("wait 1");
                Assert.True(SaveData.ADS_DOUBLE_COIN.VALUE);
                Assert.InRange(SaveData.ADS_DOUBLE_COIN_TIME.VALUE, 298, 300);
                Assert.Equal(4, Counter("exwatchad"));
            });
        }

        /// <summary>A UFO that is not free: tapped, it is counted and gone; its coins come after the ad.</summary>
        [Fact]
        public void UFO()
        {
            Fresh.Run(() =>
            {
                // A player who has tapped a UFO before, with a strong yellow crystal, wins every wave.
                SaveData.SetInt(SaveData.KEY_CLICK_UFO, 1);
                SaveData.SET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.YellowCrystal, 300);
                Boot(30);
                Host.Do(Scripts.Buy);
                Host.Do("drag Battle/ContainerOnMerge/0 Battle/ContainerOnTurret/0");
                WaitForUFO();
                Assert.False(AdsManager.Instance.FreeUFO);
                Assert.Equal(AdsManager.AdsType.Coin, AdsManager.Instance.CurrentUFOAdType);

                // The turret is taken off so no kill drops gold while the reward is counted.
                Host.Do("drag Battle/ContainerOnTurret/0 Battle/ContainerOnMerge/0");
                Host.Do("wait 4");
                uint gold = SaveData.GOLD.GetGold();
                Host.Do("tap Battle/UFO(Clone)");
                Assert.True(Scripts.Visible("UFOWindow"));
                Assert.Equal(2, Counter(SaveData.KEY_CLICK_UFO));
                Host.Do("wait 0.1");
                Assert.Null(Host.Find("Battle/UFO(Clone)"));
                Assert.Equal("+120", Scripts.TextAt(Ufo + "ufoRewardText"));
                Assert.False(Host.Find(Ufo + "ufoCollectButton").activeSelf);

                Host.Do("tap " + Ufo + "ufoWatchButton");
                Host.Do("wait 1");
                Assert.Equal(gold + 120, SaveData.GOLD.GetGold());
                Assert.Equal(1, Counter("exwatchad"));
                Assert.False(Scripts.Visible("UFOWindow"));
            });
        }

        /// <summary>Two hours away at level 50 pay 50*120/12 gold and bank 120/5 cubes.</summary>
        [Fact]
        public void OfflineEarnings()
        {
            Fresh.Run(() =>
            {
                Boot(50);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Host.Do("clock +2h");
                Host.Do("wait 4");
                // Banked cubes placed on free merge slots are charged as purchases (UIMainButtons).
                Assert.InRange(SaveData.GOLD.GetGold(), 500u, 520u);
                Assert.Equal(24, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE + GameManager.Instance.CubeManager.cubeList.Count);
                Assert.True(Scripts.Visible("Tip"));
                Assert.Equal("+500", Scripts.TextAt(Scripts.Tip + "valueText"));
            });
        }

        /// <summary>Rule: an ad closed before its end gives nothing.</summary>
        [Fact]
        public void NoRewardWhenTheAdDoesNotComplete()
        {
            Fresh.Run(() =>
            {
                Boot(11);
                Host.Do("tap " + AdButtons + "attackX2Button");
                AdNetwork.SkipNextForTest();
                Scripts.WatchAd("AttackX2");
                Host.Do("wait 1");
                Assert.Equal(0, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
                Assert.Equal(0, Counter("exwatchad"));
                // The music paused for the ad plays again.
                Assert.True(DoozyUI.UIManager.MusicAudioSource.isPlaying);
            });
        }

        /// <summary>Rule: boost time does not run down while a window pauses the game.</summary>
        [Fact]
        public void TimeStopsWhileThePauseLasts()
        {
            Fresh.Run(() =>
            {
                Boot(11);
                Host.Do("tap " + AdButtons + "attackX2Button");
                Scripts.WatchAd("AttackX2");
                Scripts.CloseAd("AttackX2");
                Host.Do("tap " + Scripts.Buttons + "upgradesButton");
                Host.Do("wait 1");
                int left = SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE;
                Host.Do("wait 10");
                Assert.Equal(left, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
                Host.Do("tap " + Scripts.Buttons + "mainWindowCloseButton");
                Host.Do("wait 5");
                Assert.InRange(SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE, left - 6, left - 4);
            });
        }

        /// <summary>Rule: ten hours away pay as 240 minutes.</summary>
        [Fact]
        public void OfflineMinutesCappedAt240()
        {
            Fresh.Run(() =>
            {
                Boot(50);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Host.Do("clock +10h");
                Host.Do("wait 4");
                Assert.Equal("+1K", Scripts.TextAt(Scripts.Tip + "valueText"));
                Assert.Equal(48, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE + GameManager.Instance.CubeManager.cubeList.Count);
            });
        }

        /// <summary>Rule: a free UFO (the first one a player taps) pays at once, with no ad.</summary>
        [Fact]
        public void FreeUFONeedsNoAd()
        {
            Fresh.Run(() =>
            {
                Boot(11);
                WaitForUFO();
                Assert.True(AdsManager.Instance.FreeUFO);
                AdsManager.AdsType type = AdsManager.Instance.CurrentUFOAdType;
                uint gold = SaveData.GOLD.GetGold();
                Host.Do("tap Battle/UFO(Clone)");
                Assert.False(Host.Find(Ufo + "ufoWatchButton").activeSelf);
                Host.Do("tap " + Ufo + "ufoCollectButton");
                Assert.False(Scripts.Visible("UFOWindow"));
                Assert.Equal(0, Counter("exwatchad"));
                Assert.Equal(1, Counter(SaveData.KEY_CLICK_UFO));
                if (type == AdsManager.AdsType.Coin)
                {
                    Assert.Equal(gold + 120, SaveData.GOLD.GetGold());
                }
                else
                {
                    Assert.Equal(300, type == AdsManager.AdsType.AttackX2 ? SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE : SaveData.ADS_DOUBLE_COIN_TIME.VALUE);
                }
            });
        }
    }
}
