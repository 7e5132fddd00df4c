using DoozyUI;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Card = CardsData.CardType;
using Quality = CardsData.Quality;
using Upgrade = UpgradeData.UpgradeDataType;

namespace Game.Tests
{
    /// <summary>The main windows, crystal upgrades, cards and the time leap.</summary>
    public class ProgressionTests
    {
        const string Buttons = Scripts.Buttons;
        const string Rows = Scripts.UpgradeItems + "UpgradeItem_";
        const string NewCards = "Main/Canvas/Popup/GetNewCards/";

        static T At<T>(string path) where T : Component
        {
            return Host.Find(path).GetComponent<T>();
        }

        /// <summary>The console lines, two seconds apart; five seconds for the game to take them.</summary>
        static void Cheat(params string[] lines)
        {
            Scripts.OpenConsole();
            foreach (string line in lines)
            {
                Host.Do("console " + line);
                Host.Do("wait 2");
            }
            Scripts.CloseConsole();
            Host.Do("wait 5");
        }

        /// <summary>
        /// A save past the tutorial (no cheat sets it) at level 31 with two boss cards behind it
        /// (a new player's first drops: legendary CubeDamage, rare CubeUpgradeDiscount) leaps.
        /// </summary>
        static void LeapWithBackCards()
        {
            Scripts.BootPastTheTutorial();
            Host.Do("wait 3");
            Cheat("ModifyCoin 100000", "ModifyLevel 31", "AddARandomCard 1", "AddARandomCard 1");
            Scripts.SeeTheTasks();
            Scripts.TapTheLeapWithTwoCards();
            Assert.True(Scripts.Visible("Tip"));
            Host.Do("tap " + Scripts.Tip + "confirmButton");
            Host.Do("wait 8");
        }

        static void AssertCloseButtonShown(bool shown)
        {
            Assert.Equal(shown, Host.Find(Buttons + "mainWindowCloseButton").activeSelf);
            Assert.Equal(shown, At<UIButton>(Buttons + "mainWindowCloseButton").Interactable);
            Assert.Equal(!shown, Host.Find(Buttons + "buyCubeButton").activeSelf);
        }

        /// <summary>The main windows open from their buttons, one at a time, and swap the buy and close buttons.</summary>
        [Fact]
        public void MainWindows()
        {
            Fresh.Run(() =>
            {
                Host.Do("wait 3");
                Host.Do("tap " + Buttons + "upgradesButton");
                Host.Do("wait 1");
                Assert.True(Scripts.Visible("Upgrades"));
                AssertCloseButtonShown(true);

                Host.Do("tap " + Buttons + "timeMachineButton");
                Host.Do("wait 1");
                Assert.True(Scripts.Visible("TimeMachine"));
                Assert.False(Scripts.Visible("Upgrades"));
                AssertCloseButtonShown(true);

                Host.Do("tap " + Buttons + "shopButton");
                Host.Do("wait 1");
                Assert.True(Scripts.Visible("Store"));
                Assert.False(Scripts.Visible("TimeMachine"));
                AssertCloseButtonShown(true);

                Host.Do("tap " + Buttons + "mainWindowCloseButton");
                Host.Do("wait 1");
                Assert.DoesNotContain(UIManager.GetVisibleUIElements(), e => e.elementCategory == "MainWindow");
                AssertCloseButtonShown(false);
            });
        }

        /// <summary>Upgrades cost gold, show their new level, value and price, and count on the board.</summary>
        [Fact]
        public void CrystalUpgrades()
        {
            Fresh.Run(() =>
            {
                Host.Do("wait 3");
                Host.Do("tap " + Buttons + "upgradesButton");
                // The five rows of UpgradeData.
                Assert.NotNull(Host.Find(Rows + "4"));
                Assert.Null(Host.Find(Rows + "5"));
                // 20 gold does not pay the yellow crystal's 50.
                Assert.False(At<Button>(Rows + "1/Upgrade_BT").interactable);
                Host.Do("tap " + Rows + "1/Upgrade_BT");
                Assert.Equal(1, SaveData.GET_UPGRADES_LEVEL(Upgrade.YellowCrystal));
                Host.Do("tap " + Buttons + "mainWindowCloseButton");
                Host.Do("wait 1");

                Cheat("ModifyCoin 100000");
                Host.Do("tap " + Buttons + "upgradesButton");
                Host.Do("tap " + Rows + "0/Upgrade_BT");
                Assert.Equal(2, SaveData.GET_UPGRADES_LEVEL(Upgrade.CubeCrater));
                uint gold = SaveData.GOLD.GetGold();
                Host.Do("tap " + Rows + "1/Upgrade_BT");
                Host.Do("tap " + Rows + "1/Upgrade_BT");
                Assert.Equal(3, SaveData.GET_UPGRADES_LEVEL(Upgrade.YellowCrystal));
                // 50 * level squared: 50, then 200.
                Assert.Equal(gold - 250, SaveData.GOLD.GetGold());
                Assert.Equal("3", At<Text>(Rows + "1/levelText").text);
                Assert.Equal("15", At<Text>(Rows + "1/valueText").text);
                Assert.Equal("450", At<Text>(Rows + "1/priceText").text);

                // The expand button opens and closes the key points.
                Host.Do("tap " + Rows + "1/expandButton");
                Assert.Equal(800f, At<RectTransform>(Rows + "1").sizeDelta.y);
                Host.Do("tap " + Rows + "1/expandButton");
                Assert.Equal(280f, At<RectTransform>(Rows + "1").sizeDelta.y);

                // The cube maker's level 2 makes level 2 cubes; the yellow crystal raises their damage.
                Host.Do("tap " + Buttons + "mainWindowCloseButton");
                Host.Do("wait 1");
                Host.Do("tap " + Buttons + "buyCubeButton");
                Host.Do("wait 1");
                Cube cube = GameManager.Instance.CubeManager.cubeList[0];
                Assert.Equal(2, cube.CubeLevel);
                Assert.Equal(15 * 2, cube.BaseProperty.AttackPower);
                Host.Do("tap " + Buttons + "upgradesButton");
                Host.Do("tap " + Rows + "1/Upgrade_BT");
                Assert.Equal(20 * 2, cube.BaseProperty.AttackPower);
            });
        }

        /// <summary>
        /// The leap clears the world, starts the next one at the next leap level + 1 and brings the
        /// held cards back; the new-cards window credits them at once, turns them one touch at a time, and the
        /// cards count.
        /// </summary>
        [Fact]
        public void TimeLeapAndCards()
        {
            Fresh.Run(() =>
            {
                LeapWithBackCards();
                Assert.Equal(1, SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
                Assert.Equal(GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(0) + 1, SaveData.MISSION_LEVEL.VALUE);
                Assert.False(Scripts.Visible("TimeMachine"));
                Assert.False(Scripts.Visible("LeaptThroughTime"));
                Assert.Equal("2", At<SuperTextMesh>("Battle/WorldTag/worldLabel").text);
                Assert.Empty(GameManager.Instance.CubeManager.cubeList);
                Assert.True(Scripts.Visible("GetNewCards"));
                // The held cards left the back pile and came back opened.
                Assert.Equal(0, SaveData.CARD.LOAD(Card.CubeDamage, Quality.Legendary, false));
                Assert.Equal(1, SaveData.CARD.LOAD(Card.CubeUpgradeDiscount, Quality.Rare, true));
                // Saved and credited before the first card turns.
                Assert.Equal(1, SaveData.CARD.LOAD(Card.CubeDamage, Quality.Legendary, true));
                Assert.Equal(2, UICards.currentCardsList.Count);
                Assert.Equal(20, GameSettings.CARDS_ADDITION(Card.CubeDamage));

                for (int i = 0; i < 2; i++)
                {
                    // The card on show stands on the window itself; turned cards go into the list.
                    CardIcon card = Host.Find(NewCards + "CardIcon(Clone)").GetComponent<CardIcon>();
                    Assert.True(card.back.activeSelf);
                    Host.Do("touch");
                    Host.Do("wait 1");
                    Assert.True(card.front.activeSelf);
                    Host.Do("touch");
                    Host.Do("wait 2");
                    Assert.Equal("CardContainer", card.transform.parent.name);
                }
                Host.Do("tap " + NewCards + "collectButton");
                Host.Do("wait 1");
                Assert.False(Scripts.Visible("GetNewCards"));

                Host.Do("tap " + Buttons + "cardsButton");
                Host.Do("wait 1");
                Assert.True(Scripts.Visible("Cards"));
                CardIcon[] shown = Host.Find("Main/Canvas/Windows/Cards").GetComponentsInChildren<CardIcon>();
                Assert.Equal(2, shown.Length);
                Assert.All(shown, c => Assert.True(c.front.activeSelf));
                Host.Do("tap " + Buttons + "mainWindowCloseButton");
                Host.Do("wait 1");

                // The legendary CubeDamage card adds 20% to a cube's attack.
                Host.Do("tap " + Buttons + "buyCubeButton");
                Host.Do("wait 1");
                Cube cube = GameManager.Instance.CubeManager.cubeList[0];
                Assert.Equal(GameSettings.UPGRADE_ADDITION(Upgrade.YellowCrystal) * 1.2, cube.BaseProperty.AttackPower, 6);
                Host.Do("quit");
            });
            // A restart reads the opened cards from the save.
            Fresh.Restart(() =>
            {
                Host.Do("wait 3");
                Assert.Equal(20, GameSettings.CARDS_ADDITION(Card.CubeDamage));
            });
        }

        /// <summary>Rule: a discount card lowers the crystal prices and the row shows the discount.</summary>
        [Fact]
        public void UpgradePriceWithADiscountCard()
        {
            Fresh.Run(() =>
            {
                LeapWithBackCards();
                for (int i = 0; i < 4; i++)
                {
                    Host.Do("touch");
                    Host.Do("wait 2");
                }
                Host.Do("tap " + NewCards + "collectButton");
                Host.Do("tap " + Buttons + "upgradesButton");
                // 50 less 5% (2.5, cut to 2).
                Assert.Equal("48", At<Text>(Rows + "1/priceText").text);
                Assert.Equal("5%", At<Text>(Rows + "1/saleAdditionText").text);
                uint gold = SaveData.GOLD.GetGold();
                Host.Do("tap " + Rows + "1/Upgrade_BT");
                Assert.Equal(gold - 48, SaveData.GOLD.GetGold());
            });
        }

        /// <summary>Rules: a colour not yet unlocked shows locked; at exactly the needed level the leap stays greyed.</summary>
        [Fact]
        public void LockedRowAndGreyedLeap()
        {
            Fresh.Run(() =>
            {
                Host.Do("wait 3");
                Host.Do("tap " + Buttons + "upgradesButton");
                Assert.True(Host.Find(Rows + "2/lockedText").activeSelf);
                Assert.False(Host.Find(Rows + "2/Upgrade_BT").activeSelf);
                Assert.False(At<Button>(Rows + "2/expandButton").interactable);
                Assert.False(Host.Find(Rows + "1/lockedText").activeSelf);
                Host.Do("tap " + Buttons + "mainWindowCloseButton");
                Host.Do("wait 1");

                Cheat("ModifyLevel 30");
                Host.Do("tap " + Buttons + "timeMachineButton");
                Assert.False(At<Button>(Scripts.LeapButton).interactable);
                Assert.Equal(0.25f, At<CanvasGroup>(Scripts.LeapButton).alpha);
                Assert.Equal("The time machine opens after level 30.", At<Text>("Main/Canvas/Windows/TimeMachine/leaptDescriptionLabel").text);
                Host.Do("tap " + Scripts.LeapButton);
                Assert.False(Scripts.Visible("Tip"));
            });
        }

        /// <summary>Rule: a card at its maxAmount is not dropped again.</summary>
        [Fact]
        public void CardAtMaxAmountIsNotDropped()
        {
            Fresh.Run(() =>
            {
                Host.Do("wait 3");
                // A save whose bosses dropped every card up to its limit (the gems have none).
                foreach (CardsData.Data data in DataManager.Instance.CardsData.m_Data)
                {
                    if (data.maxAmount > 0)
                    {
                        SaveData.CARD.SAVE(new CardsData.Data { type = data.type, quality = data.quality, Amount = data.maxAmount });
                    }
                }
                Cheat("AddARandomCard 10");
                int gems = 0;
                foreach (CardsData.Data data in DataManager.Instance.CardsData.m_Data)
                {
                    int held = SaveData.CARD.LOAD(data.type, data.quality, false);
                    if (data.maxAmount > 0)
                    {
                        Assert.Equal(data.maxAmount, held);
                    }
                    else
                    {
                        gems += held;
                    }
                }
                Assert.Equal(10, gems);
            });
        }
    }
}
