using System;
using System.IO;
using System.Linq;
using brivario.achievement;
using Play;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 6: achievements, daily tasks, the gem counter and the task button's dot, daily check-in.</summary>
    public class DailyTests
    {
        const string Buttons = "Main/Canvas/MainUI/MainButtons/";
        const string Ads = "Main/Canvas/MainUI/Ads/";
        const string Options = "Main/Canvas/Popup/Options/";
        const string TaskButton = "Main/Canvas/MainUI/Gem/UIB - Task";
        const string Tasks = "Main/Canvas/Popup/TaskAndAchieve/";
        const string Checkin = "Main/Canvas/Popup/DailyCheckin/";
        const string Entry = "Main/Canvas/MainUI/CheckinEntry/checkinButton";
        const string Option = Checkin + "Bonus/bonusOptView/bonusOptItemsContainer/Option";

        /// <summary>Two cubes bought, merged, put on the turret (the tutorial does it twice).</summary>
        const string BuyMergePlace = $@"tap {Buttons}buyCubeButton
wait 1
tap {Buttons}buyCubeButton
wait 2
drag Battle/ContainerOnMerge/0 Battle/ContainerOnMerge/1
wait 1
drag Battle/ContainerOnMerge/1 Battle/ContainerOnTurret/0
wait 1";

        /// <summary>The tutorial up to the moved turret (phase 700), then Options.</summary>
        const string Tutorial = $"wait 5\n{BuyMergePlace}\n{BuyMergePlace}\nwait 60\ndrag Battle/ContainerOnTurret/0 Battle/ContainerOnTurret/1\nwait 5\ntap {Buttons}optionsButton";

        /// <summary>Console closed; the task tutorial's window opened and closed; the tutorial's two ads watched.</summary>
        const string CloseConsoleAndTutorials = $@"console close
tap {Options}cheatBlockButton
tap {Options}closeButton
wait 5
tap Main/Canvas/Popup/RatingTip/closeButton
tap {TaskButton}
wait 1
tap {Tasks}closeButton
tap {Ads}AdsButtons/attackX2Button
wait 1
tap {Ads}UIE - AttackX2/Container/Background/WachAd_BT
wait 5
tap {Ads}UIE - AttackX2/Container/Background/Close_BT
wait 2
tap {Ads}AdsButtons/autoMergeToggle
wait 1
tap {Ads}UIE - AutoMerge/Container/Background/WachAd_BT
wait 5
tap {Ads}UIE - AutoMerge/Container/Background/Close_BT
wait 2";

        static void Play(string lines)
        {
            foreach (string line in lines.Split('\n'))
            {
                Host.Do(line.Trim());
            }
        }

        /// <summary>A new player's tutorial, the console's level 18 (the task tutorial shows the task button), more cheats.</summary>
        static void ToTheTaskButton(string moreCheats)
        {
            string remote = Path.Combine(Path.GetTempPath(), "daily-tests-remote-settings.txt");
            File.WriteAllText(remote, "CheatPassWord=abc\n");
            Environment.SetEnvironmentVariable("REMOTE_SETTINGS_FILE", remote);
            Host.Boot();
            Play(Tutorial);
            for (int i = 0; i < 6; i++)
            {
                Host.Do("tap " + Options + "cheatButton");
            }
            Play($"wait 1\ntype {Options}passwordTip abc\ntap {Options}passwordTip/confirmButton\nconsole 修改关卡号： 18\nwait 10\n" + moreCheats);
            Play(CloseConsoleAndTutorials);
        }

        /// <summary>The check-in tutorial's save: level 31 by the console; after a restart the time machine's leap
        /// and the cards window (the next start's check-in tutorial enables check-in).</summary>
        static void ToTheCheckIn()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("console 修改关卡号： 31");
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Play($@"wait 5
tap {Buttons}timeMachineButton
wait 1
tap Main/Canvas/Windows/TimeMachine/Scroll/Viewport/Content/leaptThroughTimeButton
wait 10
tap {Buttons}cardsButton
wait 2
tap {Buttons}mainWindowCloseButton
quit");
            });
        }

        /// <summary>Day 1 claimed, the option for day 2 chosen, the window closed, the clock moved on.</summary>
        static void CheckInDay1(int option, string clock)
        {
            Host.Boot();
            Play($"wait 5\ntap {Entry}\ntap {Checkin}btnCheckin\ntap {Option}{option}/btnOpt{option}\ntap {Checkin}closeButton\nclock {clock}\nwait 1\ntap {Entry}");
        }

        static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        static bool Shown(string path) => Host.Find(path).activeInHierarchy;

        static AchievementController Controller => AchievementController.Instance;

        [Fact]
        public void Achievements()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("console 修改金币： 10000000");

                // The tutorial's own play advanced the definitions: 4 cubes bought, 3 merges, a level 3 cube, kills.
                Assert.Equal(4, Controller.FindAchievement(5).progressNum);
                Assert.Equal(3, Controller.FindAchievement(6).progressNum);
                Assert.Equal(3, Controller.FindAchievement(7).progressNum);
                Assert.Equal(SaveData.GetInt("exmonster_kills"), Controller.FindAchievement(1).progressNum);

                // The cheat's 10,000,000 gold accomplish "collect gold" (13th in the list) in all five phases.
                const string item = Tasks + "listView/Viewport/Content/AchieveListItem(Clone)[13]/";
                Play("tap " + TaskButton + "\nwait 1");
                Assert.Equal("Collect", Text(item + "rewardButton/Text"));
                Host.Do("tap " + item + "rewardButton");
                Assert.Equal(10, SaveData.GEM.VALUE);
                Assert.Equal(2, SaveData.GetAchievementPhase(13));
                Assert.EndsWith("Step-2", Text(item + "descLabel"));
                for (int i = 0; i < 5; i++)
                {
                    Host.Do("tap " + item + "rewardButton");
                }
                Assert.Equal(50, SaveData.GEM.VALUE);
                Assert.Equal("Finished", Text(item + "rewardButton/Text"));
                Assert.False(Host.Find(item + "rewardButton").GetComponent<Button>().interactable);
                Assert.Equal(3, SaveData.GetAchievementState(13));
            });
        }

        [Fact]
        public void DailyTasks()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("console 修改关卡号： 2");

                // First round: the permanent kill task at slot 1, the first-round buy task at slot 2, one drawn;
                // the kill counter counted each kill of the day, the task stopped at its goal.
                var tasks = Controller.GetDailyTaskes();
                Assert.Equal(new[] { 1, 2 }, tasks.Take(2).Select(t => t.taskDef.id));
                Assert.Equal(3, tasks.Count);
                Assert.Equal(SaveData.GetInt("exmonster_kills"), SaveData.GetLong(8903));
                Assert.Equal(20, tasks[0].progressNum);
                Assert.True(tasks[0].accomplished);
                Assert.Equal(4, tasks[1].progressNum);

                Host.Do("tap " + TaskButton);
                Assert.Equal("Collect", Text(Tasks + "TaskList/Task1/buttonText"));
                Host.Do("tap " + Tasks + "TaskList/Task1/rewardButton");
                Assert.Equal(5, SaveData.GEM.VALUE);
                Assert.Equal("Finished", Text(Tasks + "TaskList/Task1/buttonText"));
                Assert.Equal(1, SaveData.GetIntArray(8914)[0]);

                // The next day: three new tasks, counters from zero.
                Play("tap " + Tasks + "closeButton\nclock +1d\npause\nresume");
                Assert.Equal(1, tasks[0].taskDef.id);
                Assert.All(tasks, t => Assert.False(t.rewarded || t.accomplished || t.progressNum != 0));
                Assert.Equal(0, SaveData.GetLong(8903));
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(8913));

                // A premium player gets the tasks hidden from premium players replaced.
                for (int day = 0; day < 30 && !tasks.Any(t => t.PremiumInvisible()); day++)
                {
                    Play("clock +1d\npause\nresume");
                }
                Assert.Contains(tasks, t => t.PremiumInvisible());
                Services.AppStore.AnswerPaidForTest(true);
                Play($"tap {Buttons}shopButton\nwait 1\ntap Main/Canvas/Windows/Store/buyPremiumUserButton\nwait 1\n"
                    + "tap Main/Canvas/Popup/Premium/buyButton\nwait 2\npause\nresume\npause\nresume");
                Assert.True(SaveData.IS_PREMIUM_USER.VALUE);
                Assert.DoesNotContain(tasks, t => t.PremiumInvisible());
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(8913));
            });
        }

        [Fact]
        public void GemCounterAndRedDot()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                Host.Do("wait 5");
                Assert.False(Host.Find(TaskButton).activeSelf);
                ToTheTaskButton("console 修改关卡号： 2");
                Assert.True(Shown(TaskButton));

                // The kills of the tutorial finished the kill task: the dot shows.
                Assert.True(Shown(TaskButton + "/NewIcon"));

                // Collecting: the counter runs up to the new total, the dot goes.
                Play("tap " + TaskButton + "\ntap " + Tasks + "TaskList/Task1/rewardButton\nwait 0.5");
                Assert.Equal(5, SaveData.GEM.VALUE);
                Assert.InRange(int.Parse(Text("Main/Canvas/MainUI/Gem/gemLabel")), 1, 4);
                Host.Do("wait 2");
                Assert.Equal("5", Text("Main/Canvas/MainUI/Gem/gemLabel"));
                Assert.False(Shown(TaskButton + "/NewIcon"));

                // The 100th kill accomplishes the first achievement: the dot shows again.
                Host.Do("tap " + Tasks + "closeButton");
                for (int i = 0; i < 30 && !Controller.FindAchievement(1).accomplished; i++)
                {
                    Host.Do("wait 10");
                }
                Assert.True(Controller.FindAchievement(1).accomplished);
                Assert.True(Shown(TaskButton + "/NewIcon"));
            });
        }

        [Fact]
        public void DailyCheckIn()
        {
            ToTheCheckIn();
            Fresh.Restart(() =>
            {
                Host.Boot();
                Play("wait 5\ntap " + Entry);
                Assert.Equal(1, SaveData.GetIntArray(SaveData.IKEY_SIGNUP_STATE)[0]);
                Assert.Equal("Day 7", Text(Checkin + "daysContainer/Day7/title/titleNormal"));
                int gems = SaveData.GEM.VALUE;

                // Day 1: bonus 1 (10 gems); then the three bonuses of day 2 are offered, 2 is chosen.
                Host.Do("tap " + Checkin + "btnCheckin");
                Assert.Equal(gems + 10, SaveData.GEM.VALUE);
                Assert.True(Shown(Checkin + "daysContainer/Day1/checkMark/checkMarkNormal"));
                Assert.Equal("x30", Text(Option + "2/bonusContent/amountLabel"));
                Host.Do("tap " + Option + "2/btnOpt2");
                Assert.False(Shown(Checkin + "Bonus/bonusOptView"));
                Assert.Equal(2, SaveData.GetIntArray(SaveData.IKEY_SIGNUP_STATE)[9 + 1]);

                // Again the same day: nothing.
                Play($"tap {Checkin}closeButton\ntap {Entry}\ntap {Checkin}btnCheckin");
                Assert.Equal(gems + 10, SaveData.GEM.VALUE);

                // The next calendar day: day 2 is ready and gives bonus 2 (30 gems).
                Play($"tap {Checkin}closeButton\nclock +1d\nwait 1\ntap {Entry}");
                Assert.Equal(DailySignController.SignState.Ready, DailySignController.Instance.GetSignState(2));
                Host.Do("tap " + Checkin + "btnCheckin");
                Assert.Equal(gems + 40, SaveData.GEM.VALUE);
            });
        }

        [Fact]
        public void WildcardArgumentsInDefinitions()
        {
            ToTheCheckIn();
            Fresh.Restart(() =>
            {
                // Day 2's bonus 3 is a normal Cube Damage card: "collect card" (no type, no quality) counts it,
                // "collect a legendary Cube Damage card" does not.
                CheckInDay1(3, "+1d");
                Play($"tap {Checkin}btnCheckin\nwait 1");
                Assert.True(Shown("Main/Canvas/Popup/GetNewCards"));
                Assert.Equal(1, SaveData.CARD.LOAD(CardsData.CardType.CubeDamage, CardsData.Quality.Normal, true));
                Assert.True(Controller.FindAchievement(15).accomplished);
                Assert.False(Controller.FindAchievement(16).accomplished);
            });
        }

        [Fact]
        public void SavedTaskListOfWrongLengthIsRedrawn()
        {
            Fresh.Run(() =>
            {
                Host.Boot();
                Host.Do("wait 5");
                Assert.Equal(3, SaveData.GetIntArray(8913).Length);
                SaveData.SetIntArray(8913, new[] { 1, 3 });
                SaveData.SetLong(8903, 7);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Host.Do("wait 5");
                var tasks = Controller.GetDailyTaskes();
                Assert.Equal(3, tasks.Count);
                Assert.Equal(1, tasks[0].taskDef.id);
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(8913));
                Assert.Equal(0, tasks[0].progressNum);
            });
        }

        [Fact]
        public void MissedDaysAndBonusOptionWrapFromDay7ToDay1()
        {
            ToTheCheckIn();
            Fresh.Restart(() =>
            {
                // Days 2 to 6 missed; day 7 gives its card; the bonus chosen then (2: 20 gems) is the next day 1's.
                CheckInDay1(1, "+6d");
                Assert.Equal(DailySignController.SignState.Missed, DailySignController.Instance.GetSignState(2));
                Assert.True(Shown(Checkin + "daysContainer/Day6/checkMark/checkMarkMissed"));
                Assert.False(Shown(Checkin + "daysContainer/Day1/checkMark/checkMarkMissed"));
                Assert.False(Shown(Checkin + "daysContainer/Day7/checkMark"));
                Play($"tap {Checkin}btnCheckin\nwait 1");
                Assert.Equal(1, SaveData.CARD.LOAD(CardsData.CardType.CubeDamage, CardsData.Quality.Legendary, true));
                Assert.Equal("x20", Text(Option + "2/bonusContent/amountLabel"));
                Play($"tap {Option}2/btnOpt2\ntap {Checkin}closeButton\nclock +1d\nwait 1\ntap {Entry}");
                Assert.Equal(DailySignController.SignState.Ready, DailySignController.Instance.GetSignState(1));
                int gems = SaveData.GEM.VALUE;
                Host.Do("tap " + Checkin + "btnCheckin");
                Assert.Equal(gems + 20, SaveData.GEM.VALUE);
            });
        }
    }
}
