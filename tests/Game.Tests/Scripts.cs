using System;
using System.Globalization;
using System.IO;
using Play;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Paths and player scripts several test classes share; stateless, so each fresh engine runs its own.</summary>
    public static class Scripts
    {
        public const string Buttons = "Main/Canvas/MainUI/MainButtons/";
        public const string Options = "Main/Canvas/Popup/Options/";
        public const string Ads = "Main/Canvas/MainUI/Ads/";
        public const string TaskButton = "Main/Canvas/MainUI/Gem/UIB - Task";
        public const string Tasks = "Main/Canvas/Popup/TaskAndAchieve/";
        public const string Tip = "Main/Canvas/Popup/Tip/";
        public const string UpgradeItems = "Main/Canvas/Windows/Upgrades/mLoopListView/Viewport/Content/";
        public const string LeapButton = "Main/Canvas/Windows/TimeMachine/Scroll/Viewport/Content/leaptThroughTimeButton";
        public const string TutorialCanvas = "Main/Canvas/TutorialCanvas";
        public const string MaskHole = TutorialCanvas + "/Mask/hole";
        public const string Buy = "tap " + Buttons + "buyCubeButton";
        public const string Merge = "drag Battle/ContainerOnMerge/0 Battle/ContainerOnMerge/1";
        public const string ToTurret = "drag Battle/ContainerOnMerge/1 Battle/ContainerOnTurret/0";
        public const string MoveTurret = "drag Battle/ContainerOnTurret/0 Battle/ContainerOnTurret/1";

        /// <summary>The password the remote settings serve for the cheat console.</summary>
        public const string Password = "pw";

        public static void Do(params string[] lines)
        {
            Array.ForEach(lines, Host.Do);
        }

        /// <summary>The game starts and runs three seconds.</summary>
        public static void Boot()
        {
            Host.Boot();
            Host.Do("wait 3");
        }

        /// <summary>A save past the tutorial (its own tests play it; no cheat sets it); no frame has run yet.</summary>
        public static void BootPastTheTutorial()
        {
            Host.Boot();
            SaveData.TUTORIAL_PHASE.VALUE = 2000;
        }

        /// <summary>The tutorial's board step: two cubes bought, merged, put on the turret slot, a second after each action.</summary>
        public static void BuyMergePlace()
        {
            foreach (string action in new[] { Buy, Buy, Merge, ToTurret })
            {
                Host.Do(action);
                Host.Do("wait 1");
            }
        }

        /// <summary>A new player's tutorial up to phase 600: the board step builds the turret (400), again merges into it (600); the first wave comes.</summary>
        public static void TutorialStart()
        {
            Boot();
            BuyMergePlace();
            Assert.Equal(400, SaveData.TUTORIAL_PHASE.VALUE);
            BuyMergePlace();
            Assert.Equal(600, SaveData.TUTORIAL_PHASE.VALUE);
        }

        /// <summary>The tutorial up to phase 700: after the first wave the troops halt until the turret is moved to the new slot.</summary>
        public static void TutorialTo700()
        {
            TutorialStart();
            WaitFor(() => GameManager.Instance.HaltTroops, 60);
            Host.Do(MoveTurret);
            Host.Do("wait 1");
            Assert.Equal(700, SaveData.TUTORIAL_PHASE.VALUE);
        }

        /// <summary>From phase 700: the console's level 15 brings the tutorial's two ad steps, both closed (1000).</summary>
        public static void AdStepsTo1000()
        {
            Cheat("修改关卡号： 15");
            Do("wait 8", "tap " + Ads + "AdsButtons/attackX2Button", "wait 2");
            CloseAd("AttackX2");
            Do("wait 2", "tap " + Ads + "AdsButtons/autoMergeToggle", "wait 2");
            CloseAd("AutoMerge");
            Host.Do("wait 1");
            Assert.Equal(1000, SaveData.TUTORIAL_PHASE.VALUE);
        }

        /// <summary>Past level 18 the task tutorial holds the game until the task window has been seen.</summary>
        public static void SeeTheTasks()
        {
            Do("tap " + TaskButton, "tap " + Tasks + "closeButton", "wait 5");
        }

        /// <summary>Two cards held: the time machine counts them, its leap button is tapped.</summary>
        public static void TapTheLeapWithTwoCards()
        {
            Do("tap " + Buttons + "timeMachineButton", "wait 1");
            Assert.Equal("x2", TextAt("Main/Canvas/Windows/TimeMachine/cardAmountLabel"));
            Host.Do("tap " + LeapButton);
        }

        /// <summary>Plays on a step at a time until the condition holds (the given seconds at most).</summary>
        public static void WaitFor(Func<bool> condition, float seconds, float step = 1f)
        {
            for (float t = 0; t < seconds && !condition(); t += step)
            {
                Host.Do("wait " + step.ToString(CultureInfo.InvariantCulture));
            }
            Assert.True(condition());
        }

        /// <summary>Options and six taps on the hidden cheat button.</summary>
        public static void CheatTaps()
        {
            Host.Do("tap " + Buttons + "optionsButton");
            for (int i = 0; i < 6; i++)
            {
                Host.Do("tap " + Options + "cheatButton");
            }
        }

        /// <summary>The remote settings serve the password; the six taps; the password typed and confirmed.</summary>
        public static void OpenConsole(string typed = Password)
        {
            string remote = Path.Combine(Path.GetTempPath(), "remote-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(remote, "CheatPassWord=" + Password + "\n");
            Environment.SetEnvironmentVariable("REMOTE_SETTINGS_FILE", remote);
            CheatTaps();
            Assert.True(Shown(Options + "passwordTip"));
            Host.Do("type " + Options + "passwordTip " + typed);
            Host.Do("tap " + Options + "passwordTip/confirmButton");
        }

        /// <summary>The console closed, then Options.</summary>
        public static void CloseConsole()
        {
            Host.Do("console close");
            Host.Do("tap " + Options + "cheatBlockButton");
            Host.Do("tap " + Options + "closeButton");
        }

        /// <summary>The console opened, the lines typed into it, the console and Options closed.</summary>
        public static void Cheat(params string[] lines)
        {
            OpenConsole();
            foreach (string line in lines)
            {
                Host.Do("console " + line);
            }
            CloseConsole();
        }

        /// <summary>The boost panel's watch button; the ad plays (the waiting layer, then the ad).</summary>
        public static void WatchAd(string panel)
        {
            Host.Do("tap " + Ads + "UIE - " + panel + "/Container/Background/WachAd_BT");
            Host.Do("wait 0.6");
        }

        public static void CloseAd(string panel)
        {
            Host.Do("tap " + Ads + "UIE - " + panel + "/Container/Background/Close_BT");
        }

        /// <summary>A boost button, its panel's ad watched, the panel closed.</summary>
        public static void BoostWithAd(string button, string panel)
        {
            Host.Do("tap " + Ads + "AdsButtons/" + button);
            Host.Do("wait 1.5");
            WatchAd(panel);
            CloseAd(panel);
            Host.Do("wait 1");
        }

        /// <summary>Whether the DoozyUI element of that name is visible.</summary>
        public static bool Visible(string element)
        {
            return DoozyUI.UIManager.GetVisibleUIElements().Exists(e => e.elementName == element && e.gameObject.activeInHierarchy);
        }

        public static bool Shown(string path) => Host.Find(path).activeInHierarchy;

        public static string TextAt(string path) => Host.Find(path).GetComponent<Text>().text;

        /// <summary>Runs the call and returns what it printed.</summary>
        public static string Printed(Action call)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>Runs the actions and returns what they printed.</summary>
        public static string Printed(params string[] actions)
        {
            return Printed(() => Do(actions));
        }
    }
}
