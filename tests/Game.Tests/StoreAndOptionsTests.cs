/*
 * Plays the game through its UI in a fresh engine per scenario and checks the store, premium
 * purchase, options, rating prompt, cheat console and FPS counter against the saved values. Each
 * test drives the game with Host.Do actions and the shared Scripts helpers, then reads SaveData,
 * PlayerPrefs or visible objects. A scenario that ends with "quit" is followed by Fresh.Restart,
 * whose block checks what the save carries into the next run. The cheat console is opened only
 * through Scripts.OpenConsole, which sets the remote settings file that serves the password.
 */
using DoozyUI;
using Opencoding.Console;
using Play;
using Services;
using UnityEngine;
using Xunit;
using Toggle = UnityEngine.UI.Toggle;

namespace Game.Tests
{
    // Premium, the store, options, rating, the cheat console, FPS.
    public class StoreAndOptionsTests
    {
        const string Store = "Main/Canvas/Windows/Store/";
        const string Opts = Scripts.Options;
        const string Rating = "Main/Canvas/Popup/RatingTip/";
        const string Buttons = Scripts.Buttons;
        /// <summary>
        /// Unlike the other paths, Window has no trailing slash, so its children are joined with
        /// "/".
        /// </summary>
        const string Window = "Main/Canvas/Popup/Premium";
        /// <summary>
        /// Points at the text inside the shared tip popup, where the store reports restore and
        /// purchase results.
        /// </summary>
        const string Tip = Scripts.Tip + "contentText";

        /// <summary>
        /// Counts the card shop refresh events once StoreWindow's restart block adds its listener;
        /// it is static so that lambda can raise it.
        /// </summary>
        static int shopRefreshes;

        static void Tap(params string[] paths)
        {
            foreach (string path in paths)
            {
                Host.Do("tap " + path);
            }
        }

        // The tutorial's board steps, up to the first wave won.
        static void WinFirstWave()
        {
            Scripts.TutorialStart();
            WaitForLevel(2);
        }

        static void WaitForLevel(int level)
        {
            // Waits up to 40 seconds for the level to reach the target, then requires it to be
            // exactly that level, so a wave won too far also fails.
            Scripts.WaitFor(() => SaveData.MISSION_LEVEL.VALUE >= level, 40);
            Assert.Equal(level, SaveData.MISSION_LEVEL.VALUE);
        }

        // The tutorial's next step, the turret moved to the new slot, and the second wave won.
        static void WinNextWave()
        {
            Host.Do("wait 5");
            Host.Do(Scripts.MoveTurret);
            // Moving the turret lets the halted troops go on, and the second win must leave the
            // level at exactly 3.
            WaitForLevel(3);
        }

        [Fact]
        public void Premium()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Tap(Buttons + "shopButton", Store + "restoreButton");
                Host.Do("wait 0.5");
                // With no purchase made, restore reports that nothing was found.
                Assert.Equal("No purchase to restore.", Scripts.TextAt(Tip));
                Tap(Store + "buyPremiumUserButton");
                Assert.True(Scripts.Shown(Window));
                // Until AnswerPaidForTest(true), the store answers unpaid, so this purchase fails
                // and the window stays open.
                Tap(Window + "/buyButton");
                Host.Do("wait 0.5");
                Assert.False(SaveData.IS_PREMIUM_USER.VALUE);
                Assert.Equal("The purchase failed.", Scripts.TextAt(Tip));
                Assert.True(Scripts.Shown(Window));
                // The unpaid answers leave no premium key in the save.
                foreach (string key in new[] { "IS_PREMIUM_USER", "PREMIUM_ACTIVED_BEFORE", "PREMIUM_ACTIVE_TIME" })
                {
                    Assert.False(PlayerPrefs.HasKey(key), key);
                }

                // From here the store answers paid, so the same tap grants premium.
                AppStore.AnswerPaidForTest(true);
                Tap(Window + "/buyButton");
                Host.Do("wait 0.5");
                Assert.True(SaveData.IS_PREMIUM_USER.VALUE && SaveData.PREMIUM_ACTIVED_BEFORE.VALUE);
                Assert.NotEqual(0L, SaveData.PREMIUM_ACTIVE_TIME.VALUE);
                Assert.False(Scripts.Shown(Window));
                // A fresh save holds no gems, so the 100 here all come from the premium bonus.
                Assert.Equal(100, SaveData.GEM.VALUE);
                Assert.True(Scripts.Shown("Main/Canvas/Popup/PremiumBonus"));

                Tap(Store + "isPremiumUserButton");
                // The management button's tap is checked through its printed link line.
                Assert.Contains("[url] https://buy.itunes.apple.com/", Scripts.Printed("tap Main/Canvas/Popup/ManagementPremium/managementPremiumButton"));
            });
        }

        [Fact]
        public void StoreWindow()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Tap(Buttons + "shopButton");
                Host.Do("wait 1");
                // Boot (3 s) plus a 1 s wait leaves about four seconds off the one-hour countdown,
                // so it reads 00:59:5x.
                Assert.StartsWith("00:59:5", Scripts.TextAt(Store + "flushCardShopTimerText"));
                Assert.True(Scripts.Shown(Store + "noCardShop") && Scripts.Shown(Store + "cardShop") && Scripts.Shown(Store + "gemsShopAD"));
                Assert.False(Scripts.Shown(Store + "boxesShop") || Scripts.Shown(Store + "gemsShop"));
                // The list takes the hidden premium container's room once, not again on the next opening.
                float height = Host.Find(Store + "listView").GetComponent<RectTransform>().sizeDelta.y;
                Tap(Buttons + "mainWindowCloseButton", Buttons + "shopButton");
                Assert.Equal(height, Host.Find(Store + "listView").GetComponent<RectTransform>().sizeDelta.y);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Messenger.AddListener(DLEvents.UI_FLUSH_CARD_SHOP, () => shopRefreshes++);
                // The clock jump of 20 minutes takes the countdown to 00:39:5x with no refresh
                // yet.
                Host.Do("clock +20m");
                Host.Do("wait 3");
                Tap(Buttons + "shopButton");
                Host.Do("wait 1");
                Assert.StartsWith("00:39:5", Scripts.TextAt(Store + "flushCardShopTimerText"));
                Assert.Equal(0, shopRefreshes);
                // An hour later the countdown passes zero once: one refresh, and the timer again
                // shows 00:39:5x, so the next period keeps the old hourly schedule instead of
                // starting a full hour from the refresh.
                Host.Do("clock +1h");
                Host.Do("wait 1");
                Assert.Equal(1, shopRefreshes);
                Assert.StartsWith("00:39:5", Scripts.TextAt(Store + "flushCardShopTimerText"));
            });
        }

        [Fact]
        public void Options()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Tap(Buttons + "optionsButton");
                Assert.Equal("Version " + Application.version, Scripts.TextAt(Opts + "versionLabel"));
                // Both toggles start on, so one tap each turns music and sound off.
                Tap(Opts + "musicToggle", Opts + "soundToggle");
                Assert.False(UIManager.Instance.isMusicOn || UIManager.Instance.isSoundOn);
                // Dropdown index 1 picks the language the restart reads back as Chinese
                // (Simplified); the upgrades window is opened to see its text in that language.
                Tap(Opts + "languageDropDown 1", Buttons + "upgradesButton");
                Assert.Contains("方块制造机", Scripts.Printed("print Main/Canvas/Windows/Upgrades"));
                Assert.Equal("语言", Scripts.TextAt(Opts + "LanguageLabel"));

                // Without the server's answer the six taps open nothing.
                Scripts.CheatTaps();
                Assert.False(Scripts.Shown(Opts + "passwordTip"));
                Tap(Opts + "closeButton");

                Scripts.OpenConsole();
                Assert.True(DebugConsole.IsVisible);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Do("wait 3");
                Tap(Buttons + "optionsButton");
                // The toggles and language set before quitting come back from the save.
                Assert.False(Host.Find(Opts + "musicToggle").GetComponent<Toggle>().isOn);
                Assert.False(Host.Find(Opts + "soundToggle").GetComponent<Toggle>().isOn);
                Assert.Equal("Chinese (Simplified)", I2.Loc.LocalizationManager.CurrentLanguage);
            });
        }

        [Fact]
        public void RatingPrompt()
        {
            Fresh.Run(() =>
            {
                WinFirstWave();
                Assert.True(Scripts.Shown(Rating));
                Tap(Rating + "step1/notNowButton");
                Assert.False(Scripts.Shown(Rating));
                // Declining leaves the rating history unset.
                Assert.False(SaveData.RATING_HISTORY_1.VALUE);
                // Once a run of the game: the next won wave shows nothing.
                WinNextWave();
                Assert.False(Scripts.Shown(Rating));
            });
            Fresh.Run(() =>
            {
                WinFirstWave();
                int gems = SaveData.GEM.VALUE;
                Tap(Rating + "step1/notBadButton");
                Assert.True(Scripts.Shown(Rating + "step2"));
                // Rating opens a store link and pays 10 gems.
                Assert.Contains("[url] itms-apps://", Scripts.Printed("tap " + Rating + "step2/rateButton", "wait 1"));
                Assert.True(SaveData.RATING_HISTORY_1.VALUE);
                Assert.Equal(gems + 10, SaveData.GEM.VALUE);
                Assert.False(Scripts.Shown(Rating));
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                // Rated: a new run's won wave shows nothing.
                Host.Do("wait 3");
                WinNextWave();
                Assert.False(Scripts.Shown(Rating));
            });
        }

        [Fact]
        public void CheatConsole()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Tap(Buttons + "buyCubeButton");
                Scripts.OpenConsole();
                Host.Do("console 显示方块 false");
                // The cube bought above is the one the console hides.
                Assert.False(GameManager.Instance.CubeManager.cubeList[0].gameObject.activeSelf);
                Host.Do("console 修改金币 +1000");
                // A fresh boot holds 20 gold (see WrongPasswordOpensNothing); the cube bought cost
                // 4, so 20 - 4 + 1000 = 1016.
                Assert.Equal(1016u, SaveData.GOLD.GetGold());
                Host.Do("console 修改紫宝石 +100");
                Assert.Equal(100, SaveData.GEM.VALUE);
                Host.Do("console 修改关卡号 -20-");
                Host.Do("wait 3");
                // The level command takes the number between dashes; the wait lets the new level
                // load.
                Assert.Equal(20, SaveData.MISSION_LEVEL.VALUE);
                Host.Do("console 修改世界号 -3-");
                Host.Do("wait 3");
                // World 3 is reached after two leaps, and the level is expected to become 91.
                Assert.Equal(2, SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
                Assert.Equal(91, SaveData.MISSION_LEVEL.VALUE);
                Host.Do("console 添加未翻开的卡片 5");
                Assert.Equal(5, GameManager.Instance.Card3DContainer.GetComponentsInChildren<CardIcon3D>().Length);

                VideoEffectManager effects = VideoEffectManager.Instance;
                // Each command at index i switches on the effect object at the same index in
                // shown, so both arrays have to stay in the same order.
                string[] switches = { "天气：龙卷风", "天气：落叶", "天气：下雪", "天气：下雨", "天气：雾", "特效：萤火虫", "特效：传送门", "特效：闪电", "特效：喷火器" };
                GameObject[] shown = { effects.wind, effects.leaves, effects.snow, effects.rain, effects.fog, effects.motes, effects.portal, effects.lightning, effects.flamethrower };
                for (int i = 0; i < switches.Length; i++)
                {
                    Host.Do("console " + switches[i] + " true");
                    Assert.True(shown[i].activeSelf, switches[i]);
                }
                Host.Do("console 开关阴影 false");
                Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
                Host.Do("console 显示地图 false");
                Assert.False(Host.Find("Battle/map").GetComponent<MeshRenderer>().enabled);
                Host.Do("console 低品质模式 true");
                Assert.True(GameSettings.LOW_QUALITY_MODE);
                Host.Do("console 增加累积方块 -10");
                // Adding -10 to a count that starts at zero leaves it at zero, not negative.
                Assert.Equal(0, SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE);
                Host.Do("console 速度调节器 true");
                Assert.True(Host.Find("Main/PlayerController/speedSlider").activeSelf);
                Host.Do("console 清除游戏存档 true");
                // Clearing the save removes the gold key from PlayerPrefs.
                Assert.False(PlayerPrefs.HasKey("GOLD"));
            });
        }

        [Fact]
        public void FpsCounter()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Assert.Contains("OnGUI: FPS: 30", Scripts.Printed("print Main/UICamera"));
                Scripts.OpenConsole();
                Host.Do("console FPS开关 false");
                // Cleared after switching off, so the empty check sees only labels drawn while the
                // counter is off.
                GUI.Labels.Clear();
                Host.Do("wait 1");
                Assert.Empty(GUI.Labels);
                Host.Do("console FPS开关 true");
                // The assert expects exactly one label right after switching back on, with no wait
                // in between.
                Assert.Equal(new[] { "FPS: 30" }, GUI.Labels);
            });
        }

        [Fact]
        public void PremiumBonusComesOnceADay()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                AppStore.AnswerPaidForTest(true);
                // The paid purchase gives the first bonus of 100 gems.
                Tap(Buttons + "shopButton", Store + "buyPremiumUserButton", Window + "/buyButton");
                Host.Do("wait 0.5");
                Assert.Equal(100, SaveData.GEM.VALUE);
                // A restore the same day tells the game again: no second bonus.
                Tap(Store + "restoreButton");
                Host.Do("wait 0.5");
                Assert.Equal(100, SaveData.GEM.VALUE);
                // After a day has passed, the same restore pays the bonus again: 100 + 100 = 200.
                Host.Do("clock +1d");
                Tap(Store + "restoreButton");
                Host.Do("wait 0.5");
                Assert.Equal(200, SaveData.GEM.VALUE);
            });
        }

        [Fact]
        public void WrongPasswordOpensNothing()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                // A wrong password leaves the console closed and hides the password prompt.
                Scripts.OpenConsole("guess");
                Assert.False(DebugConsole.IsVisible);
                Assert.False(Scripts.Shown(Opts + "passwordTip"));
                Host.Do("console 修改金币 +1000");
                // With the console closed, the gold command does nothing, and gold stays at the 20
                // a fresh boot holds.
                Assert.Equal(20u, SaveData.GOLD.GetGold());
            });
        }

        [Fact]
        public void AdTimeCommandsCapAtFourTimesTheBonus()
        {
            Fresh.Run(() =>
            {
                Scripts.Boot();
                Scripts.OpenConsole();
                // No frames between: the boosts tick down each second.
                foreach (string command in new[] { "自动合并时间增加", "双倍金币时间增加", "双倍攻击时间增加", "双倍游戏速度时间增加" })
                {
                    for (int i = 0; i < 10; i++)
                    {
                        // Ten adds of 600 seconds ask for 6000 seconds per boost; each is cut to
                        // four times its bonus time. RunCommand is called directly, so no frame
                        // passes and the boosts do not count down before the equality checks.
                        DebugConsole.RunCommand(command + " +600");
                    }
                }
                AdsManager ads = DLSingleton<AdsManager>.Instance;
                Assert.Equal(ads.ads_auto_merge_bonus_time * 4, SaveData.ADS_AUTO_MERGE_TIME.VALUE);
                Assert.Equal(ads.ads_double_coin_bonus_time * 4, SaveData.ADS_DOUBLE_COIN_TIME.VALUE);
                Assert.Equal(ads.ads_double_attack_bonus_time * 4, SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE);
                Assert.Equal(ads.ads_double_game_speed_bonus_time * 4, SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE);
                // A large negative add stops at zero instead of going below it.
                Host.Do("console 自动合并时间增加 -100000");
                Assert.Equal(0, SaveData.ADS_AUTO_MERGE_TIME.VALUE);
            });
        }
    }
}
