using System.Linq;
using brivario.achievement;
using Play;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Achievements, daily tasks, the gem counter and the task button's dot, daily check-in.</summary>
    public class DailyTests
    {
        const string Buttons = Scripts.Buttons;
        const string TaskButton = Scripts.TaskButton;
        const string Tasks = Scripts.Tasks;
        const string Checkin = "Main/Canvas/Popup/DailyCheckin/";
        const string Entry = "Main/Canvas/MainUI/CheckinEntry/checkinButton";
        const string Option = Checkin + "Bonus/bonusOptView/bonusOptItemsContainer/Option";

        static void Play(string lines) => Scripts.Do(lines.Split('\n'));

        /// <summary>A new player's tutorial (the first wave, its kills, the turret moved), the console's level 18 (the task tutorial shows the task button)
        /// and one more cheat; the task tutorial's window opened and closed; the tutorial's two ads watched.</summary>
        static void ToTheTaskButton(string moreCheat)
        {
            Scripts.TutorialStart();
            Scripts.Do("wait 60", Scripts.MoveTurret, "wait 5");
            Scripts.OpenConsole();
            Scripts.Do("console 修改关卡号： 18", "wait 10", "console " + moreCheat);
            Scripts.CloseConsole();
            Play($"wait 5\ntap Main/Canvas/Popup/RatingTip/closeButton\ntap {TaskButton}\nwait 1\ntap {Tasks}closeButton");
            Scripts.BoostWithAd("attackX2Button", "AttackX2");
            Scripts.BoostWithAd("autoMergeToggle", "AutoMerge");
            // More of the level-2 waves: their kills finish the day's kill task.
            Host.Do("wait 10");
        }

        /// <summary>The check-in tutorial's save: level 31 by the console; after a restart the time machine's leap
        /// and the cards window (the next start's check-in tutorial enables check-in).</summary>
        static void ToTheCheckIn()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("修改关卡号： 31");
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Play($@"wait 5
tap {Buttons}timeMachineButton
wait 1
tap {Scripts.LeapButton}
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

        static AchievementController Controller => AchievementController.Instance;

        [Fact]
        public void Achievements()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("修改金币： 10000000");

                // The tutorial's own play advanced the definitions: 4 cubes bought, 3 merges, a level 3 cube, kills.
                Assert.Equal(4, Controller.FindAchievement(5).progressNum);
                Assert.Equal(3, Controller.FindAchievement(6).progressNum);
                Assert.Equal(3, Controller.FindAchievement(7).progressNum);
                Assert.Equal(SaveData.GetInt("exmonster_kills"), Controller.FindAchievement(1).progressNum);

                // The cheat's 10,000,000 gold accomplish "collect gold" (13th in the list) in all five phases.
                // A definition with a gold award pays it too.
                const string item = Tasks + "listView/Viewport/Content/AchieveListItem(Clone)[13]/";
                Controller.FindAchievement(13).acDef.goldAward = 100;
                Play("tap " + TaskButton + "\nwait 1");
                Assert.Equal("Collect", Scripts.TextAt(item + "rewardButton/Text"));
                uint gold = SaveData.GOLD.GetGold();
                Host.Do("tap " + item + "rewardButton");
                Assert.Equal(10, SaveData.GEM.VALUE);
                Assert.Equal(gold + 100, SaveData.GOLD.GetGold());
                Assert.Equal(2, SaveData.GetAchievementPhase(13));
                Assert.EndsWith("Step-2", Scripts.TextAt(item + "descLabel"));
                // Each tap collects one phase, though the next ones are already reached.
                Host.Do("tap " + item + "rewardButton");
                Assert.Equal(20, SaveData.GEM.VALUE);
                for (int i = 0; i < 4; i++)
                {
                    Host.Do("tap " + item + "rewardButton");
                }
                Assert.Equal(50, SaveData.GEM.VALUE);
                Assert.Equal("Finished", Scripts.TextAt(item + "rewardButton/Text"));
                Assert.False(Host.Find(item + "rewardButton").GetComponent<Button>().interactable);
                Assert.Equal(3, SaveData.GetAchievementState(13));
            });
        }

        [Fact]
        public void DailyTasks()
        {
            Fresh.Run(() =>
            {
                ToTheTaskButton("修改关卡号： 2");

                // First round: the permanent kill task at slot 1, the first-round buy task at slot 2, one drawn;
                // the kill counter counted each kill of the day, the task stopped at its goal.
                var tasks = Controller.GetDailyTaskes();
                Assert.Equal(new[] { 1, 2 }, tasks.Take(2).Select(t => t.taskDef.id));
                Assert.Equal(3, tasks.Count);
                Assert.Equal(SaveData.GetInt("exmonster_kills"), SaveData.GetLong(SaveData.IKEY_MONSTER_KILL_DAILY));
                Assert.Equal(20, tasks[0].progressNum);
                Assert.True(tasks[0].accomplished);
                Assert.Equal(4, tasks[1].progressNum);

                Host.Do("tap " + TaskButton);
                Assert.Equal("Collect", Scripts.TextAt(Tasks + "TaskList/Task1/rewardButton/buttonText"));
                Host.Do("tap " + Tasks + "TaskList/Task1/rewardButton");
                Assert.Equal(5, SaveData.GEM.VALUE);
                Assert.Equal("Finished", Scripts.TextAt(Tasks + "TaskList/Task1/rewardButton/buttonText"));
                Assert.Equal(1, SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_STATE)[0]);

                // The next day: three new tasks, counters from zero.
                Play("tap " + Tasks + "closeButton\nclock +1d\npause\nresume");
                Assert.Equal(1, tasks[0].taskDef.id);
                Assert.All(tasks, t => Assert.False(t.rewarded || t.accomplished || t.progressNum != 0));
                Assert.Equal(0, SaveData.GetLong(SaveData.IKEY_MONSTER_KILL_DAILY));
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST));
                // Their rows show no label of yesterday's collected task.
                Host.Do("tap " + TaskButton);
                Assert.DoesNotContain("Finished", Scripts.Printed("print " + Tasks + "TaskList"));
                Host.Do("tap " + Tasks + "closeButton");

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
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST));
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
                ToTheTaskButton("修改关卡号： 2");
                Assert.True(Scripts.Shown(TaskButton));

                // The kills of the tutorial finished the kill task: the dot shows.
                Assert.True(Scripts.Shown(TaskButton + "/NewIcon"));

                // Collecting: the counter runs up to the new total, the dot goes.
                Play("tap " + TaskButton + "\ntap " + Tasks + "TaskList/Task1/rewardButton\nwait 0.5");
                Assert.Equal(5, SaveData.GEM.VALUE);
                Assert.InRange(int.Parse(Scripts.TextAt("Main/Canvas/MainUI/Gem/gemLabel")), 1, 4);
                Host.Do("wait 2");
                Assert.Equal("5", Scripts.TextAt("Main/Canvas/MainUI/Gem/gemLabel"));
                Assert.False(Scripts.Shown(TaskButton + "/NewIcon"));

                // The 100th kill accomplishes the first achievement: the dot shows again.
                Host.Do("tap " + Tasks + "closeButton");
                Scripts.WaitFor(() => Controller.FindAchievement(1).accomplished, 300, 10);
                Assert.True(Scripts.Shown(TaskButton + "/NewIcon"));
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
                Assert.Equal("Day 7", Scripts.TextAt(Checkin + "daysContainer/Day7/title/titleNormal"));
                int gems = SaveData.GEM.VALUE;

                // Day 1: bonus 1 (10 gems); then the three bonuses of day 2 are offered, 2 is chosen.
                Host.Do("tap " + Checkin + "btnCheckin");
                Assert.Equal(gems + 10, SaveData.GEM.VALUE);
                Assert.True(Scripts.Shown(Checkin + "daysContainer/Day1/checkMark/checkMarkNormal"));
                Assert.Equal("x30", Scripts.TextAt(Option + "2/bonusContent/amountLabel"));
                Host.Do("tap " + Option + "2/btnOpt2");
                Assert.False(Scripts.Shown(Checkin + "Bonus/bonusOptView"));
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
                Assert.True(Scripts.Shown("Main/Canvas/Popup/GetNewCards"));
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
                Assert.Equal(3, SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST).Length);
                SaveData.SetIntArray(SaveData.IKEY_CURR_TASK_LIST, new[] { 1, 3 });
                SaveData.SetLong(SaveData.IKEY_MONSTER_KILL_DAILY, 7);
                Host.Do("quit");
            });
            Fresh.Restart(() =>
            {
                Host.Boot();
                Host.Do("wait 5");
                var tasks = Controller.GetDailyTaskes();
                Assert.Equal(3, tasks.Count);
                Assert.Equal(1, tasks[0].taskDef.id);
                Assert.Equal(tasks.Select(t => t.taskDef.id), SaveData.GetIntArray(SaveData.IKEY_CURR_TASK_LIST));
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
                Assert.True(Scripts.Shown(Checkin + "daysContainer/Day6/checkMark/checkMarkMissed"));
                Assert.False(Scripts.Shown(Checkin + "daysContainer/Day1/checkMark/checkMarkMissed"));
                Assert.False(Scripts.Shown(Checkin + "daysContainer/Day7/checkMark"));
                Play($"tap {Checkin}btnCheckin\nwait 1");
                Assert.Equal(1, SaveData.CARD.LOAD(CardsData.CardType.CubeDamage, CardsData.Quality.Legendary, true));
                Assert.Equal("x20", Scripts.TextAt(Option + "2/bonusContent/amountLabel"));
                Play($"tap {Option}2/btnOpt2\ntap {Checkin}closeButton\nclock +1d\nwait 1\ntap {Entry}");
                Assert.Equal(DailySignController.SignState.Ready, DailySignController.Instance.GetSignState(1));
                int gems = SaveData.GEM.VALUE;
                Host.Do("tap " + Checkin + "btnCheckin");
                Assert.Equal(gems + 20, SaveData.GEM.VALUE);
            });
        }
    }
}
