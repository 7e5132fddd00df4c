using System.Collections.Generic;
using brivario.achievement;
using brivario.sdk;
using DoozyUI;
using EnergyBarToolkit;
using StubEngine;
using SuperScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// The editor's scenes and prefabs, rebuilt from the project's own components: scene 0 (Main:
    /// managers, cameras, the DoozyUI canvas), scene 1 (Battle: the board) and the Resources prefabs.
    /// Only what code finds by path, name or tag and values that matter are set here; the rest of the
    /// serialized references come from the wiring in Build.Finish.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Its order matches panelNames and types in Windows, which index all three together.
        /// </summary>
        static readonly string[] MainWindows = { "Upgrades", "TimeMachine", "Cards", "Store" };

        /// <summary>
        /// Ui places paths under this canvas, so it is set in BuildMain before MainUi and the rest
        /// run.
        /// </summary>
        static Transform canvas;

        /// <summary>The root objects each scene was built with (some may have moved to DontDestroyOnLoad).</summary>
        public static readonly Dictionary<string, List<GameObject>> BuiltRoots = new Dictionary<string, List<GameObject>>();

        /// <summary>UIMainButtons' scene setting: the game ships "Buy"; a test may set "Click" before the start.</summary>
        public static string CubeCreaterMode = "Buy";

        public static void Register()
        {
            // The prefabs come first, because the scene builders wire upgradeItem, taskItem,
            // achieveItem and finger into their objects.
            Prefabs();
            // Index 0 is the scene Host loads on the first game action.
            Engine.RegisterScene(0, "Main", BuildMain);
            Engine.RegisterScene(1, "Battle", BuildBattle);
        }

        static GameObject Ui(string path, params object[] parts)
        {
            return At(canvas, path, parts);
        }

        // ---- Scene 0

        static void BuildMain()
        {
            // Recorded in BuiltRoots so Host.Find still reaches these roots after they leave the
            // scene.
            var roots = new List<GameObject>();
            // The managers, in Awake order: DoozyUI's first, as GameManager's Start already asks it.
            System.Type[] managers =
            {
                typeof(UIManager), typeof(GameManager), typeof(SdkController), typeof(DataManager),
                typeof(CacheController), typeof(AdsManager), typeof(AchievementController),
                typeof(DailySignController), typeof(IAPManager), typeof(OfflineManager),
                typeof(TutorialController), typeof(PlayerController), typeof(VideoEffectManager),
                typeof(RuntimeConsole)
            };
            foreach (System.Type manager in managers)
            {
                // One root object per manager, named after its type and added in the array's
                // order.
                roots.Add(At(null, manager.Name, manager));
            }
            // FindObjectOfType(true) also finds an inactive controller.
            Set(Object.FindObjectOfType<TutorialController>(true), "fingerPrefab", finger);
            // The weather and map effects are looping particle systems, off until MissionManager or the console turns one on.
            foreach (string effect in new[] { "wind", "leaves", "snow", "portal", "rain", "fog", "motes", "lightning", "flamethrower" })
            {
                // Each effect is an inactive child of the VideoEffectManager object, with its
                // ParticleSystem set to loop.
                Set(At(Object.FindObjectOfType<VideoEffectManager>(true).transform, effect, F, typeof(ParticleSystem), Off).GetComponent<ParticleSystem>(), "m_Looping", true);
            }

            // The game camera looks down on the board from far away (its field of view is 4.5 to 6.45).
            GameObject camera = At(null, "Main Camera", typeof(Camera), Tagged("MainCamera"));
            // Pitched 60° down from height 520, the view axis meets the ground at z ≈ -298 + 520 /
            // tan 60° ≈ 2, between the merge board and the turret row.
            camera.transform.position = new Vector3(0f, 520f, -298f);
            camera.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
            roots.Add(camera);
            GameObject uiCamera = At(null, "UICamera", typeof(Camera), typeof(UICamera), typeof(ShowFPS_OnGUI), Tagged("UICamera"), To("uiCamera"));
            roots.Add(uiCamera);

            // The canvas must exist before MainUi, Windows, Popups and Tutorial, which all build
            // under it.
            canvas = At(null, "Canvas", typeof(RectTransform), typeof(Canvas), typeof(UICanvas)).transform;
            roots.Add(canvas.gameObject);
            MainUi();
            Windows();
            Popups();
            Tutorial();
            // Finish runs after every object exists, as the wiring it does needs all of them.
            Finish(roots);
            BuiltRoots["Main"] = roots;
        }

        /// <summary>The battle screen: HUD panels, the buttons along the bottom, gems, ad boosts.</summary>
        static void MainUi()
        {
            Ui("Loader/SceneLoader", Element(UISceneLoader.ELEMENT_NAME, UISceneLoader.CATEGORY), typeof(UISceneLoader));
            Ui("Loader/WaitingLayer", Element("WaitingLayer", UISceneLoader.CATEGORY), Off);

            Ui("MainUI/Battle_Panel", Element("Battle_Panel", "MainUI"), typeof(UIBattle));
            Ui("MainUI/MissionInfo_Panel", Element("MissionInfo_Panel", "MainUI"), typeof(UIMissionInfo));
            Ui("MainUI/MissionInfo_Panel/btBossFightContainer", F);
            Ui("MainUI/MissionInfo_Panel/btBossFightContainer/btBossFight", F);

            Ui("MainUI/Gem", typeof(UIGem));
            Ui("MainUI/Gem/Icon", To("ui_main_gem_icon", typeof(PlayerController)));
            // An empty first array hides nothing and only opens the task window.
            Ui("MainUI/Gem/UIB - Task", Opens(new string[0], "Popup/TaskAndAchieve"), Anchored("TaskTutorial"));
            Ui("MainUI/Gem/UIB - Task/NewIcon");

            // The mode is copied in when the scene is built; a later change to CubeCreaterMode
            // does not reach this scene.
            Set(Ui("MainUI/MainButtons", typeof(UIMainButtons)).GetComponent<UIMainButtons>(), "cubeCreaterMode", CubeCreaterMode);
            Ui("MainUI/MainButtons/buyCubeButton", F, Anchored("button_buy_cube")).transform.localPosition = new Vector3(0f, -800f, 0f);
            Ui("MainUI/MainButtons/buyCubeButton/cubeCreaterContainer_Buy", F);
            Ui("MainUI/MainButtons/buyCubeButton/cubeCreaterContainer_Click", F);
            Ui("MainUI/MainButtons/buyCubeButton/cubeCreaterContainer_Click/cubeCreaterBar", F, typeof(RepeatedRendererUGUI));
            Ui("MainUI/MainButtons/mainWindowCloseButton", F, Anchored("btn-main-close"), MainWindowButton(null));
            Ui("MainUI/MainButtons/cardsButton", F, Anchored("btn-cards"));
            Ui("MainUI/MainButtons/cardsButton/newTip_Cards", F);
            Ui("MainUI/MainButtons/shopButton", F, Anchored("Store_Button"));
            Ui("MainUI/MainButtons/shopButton/newTip_Store", F);
            Ui("MainUI/MainButtons/upgradesButton", MainWindowButton("Upgrades"), Anchored("btn-upgrade"));
            Ui("MainUI/MainButtons/upgradesButton/newTip_Upgrades", F);
            Ui("MainUI/MainButtons/timeMachineButton", MainWindowButton("TimeMachine"), Anchored("btn-timemachine"));
            Ui("MainUI/MainButtons/timeMachineButton/newTip_TimeMachine", F);
            Ui("MainUI/MainButtons/optionsButton", Opens(new string[0], "Popup/Options"));
            Ui("MainUI/MainButtons/getGoldTip", F, typeof(CanvasGroup));
            Ui("MainUI/MainButtons/getCardTip", F, typeof(CanvasGroup));
            Ui("MainUI/MainButtons/lockedTip", F, typeof(CanvasGroup));
            // The check-in anchor sits on the entry, in the button's place: the button is hidden from
            // Awake, so an anchor on it would register only after TryStartCheckInTutor has looked it up.
            Ui("MainUI/CheckinEntry", typeof(UICheckinEntry), Anchored("CheckInTutorial"));
            Ui("MainUI/CheckinEntry/checkinButton", F, Opens(new string[0], "Popup/DailyCheckin"));

            // UIAds stays on; its buttons are the "AdsButtons" element, its panels are its own elements.
            // TutorialController finds the watch buttons' images by path from the UIAds object.
            Ui("MainUI/Ads", typeof(UIAds));
            Ui("MainUI/Ads/AdsButtons", Element("AdsButtons", "MainUI"), Off);
            Ui("MainUI/Ads/AdsButtons/speedX2Toggle", F);
            Ui("MainUI/Ads/AdsButtons/autoMergeToggle", F, Anchored("automerge-toggle"), To("btnAutoMerge", typeof(TutorialController)));
            Ui("MainUI/Ads/AdsButtons/attackX2Button", F, Anchored("attackx2-btn"), To("btnAttackX2", typeof(TutorialController)));
            Ui("MainUI/Ads/AdsButtons/coinX2Button", F);
            Ui("MainUI/Ads/AdsButtons/attackX2Button/Icon", To("ui_attackx2_icon", typeof(PlayerController)));
            Ui("MainUI/Ads/AdsButtons/coinX2Button/Icon", To("ui_coinx2_icon", typeof(PlayerController)));
            // These four arrays are read by the same index; keep their length and order equal.
            string[] boosts = { "speedX2", "autoMerge", "attackX2", "coinX2" };
            string[] boostButtons = { "speedX2Toggle", "autoMergeToggle", "attackX2Button", "coinX2Button" };
            string[] panels = { "UIE - SpeedX2", "UIE - AutoMerge", "UIE - AttackX2", "UIE - CoinX2" };
            string[] anchors = { null, "automerge", "attackx2", null };
            for (int i = 0; i < boosts.Length; i++)
            {
                Ui("MainUI/Ads/AdsButtons/" + boostButtons[i] + "/TimeText", To(boosts[i] + "TimeText"));
                Ui("MainUI/Ads/AdsButtons/" + boostButtons[i] + "/Finger", To(boosts[i] + "Finger"));
                string panel = "MainUI/Ads/" + panels[i];
                // Substring(6) drops "UIE - ": "UIE - SpeedX2" becomes the element "SpeedX2Panel".
                Ui(panel, Element(panels[i].Substring(6) + "Panel", "Popup"), To(boosts[i] + "Panel"), Off);
                Ui(panel + "/Container/Background/WachAd_BT", To(boosts[i] + "WatchButton"));
                Ui(panel + "/Container/Background/WachAd_BT/Image", typeof(Image));
                Ui(panel + "/Container/Background/Close_BT", To(boosts[i] + "CloseButton"));
                if (anchors[i] != null)
                {
                    // Only auto merge and attack x2 get tutorial anchors, such as
                    // "automerge-ads-btn" and "attackx2-close-btn".
                    Ui(panel + "/Container/Background/WachAd_BT", Anchored(anchors[i] + "-ads-btn"));
                    Ui(panel + "/Container/Background/Close_BT", Anchored(anchors[i] + "-close-btn"));
                }
            }
            Ui("MainUI/Ads/UFOWindow", Element("UFOWindow", "Popup"), typeof(UIUFOWindow), To("ufoWindow"), Off);
            Ui("MainUI/Ads/UFOWindow/ufoRewardText", F);
            Ui("MainUI/Ads/UFOWindow/ufoCollectButton", F);
            Ui("MainUI/Ads/UFOWindow/ufoWatchButton", F);
            Ui("MainUI/Ads/UFOWindow/ufoCloseButton", F);
        }

        /// <summary>Hides the other main windows and their labels, then shows the window and its label; null: hides them all.</summary>
        static Click MainWindowButton(string window)
        {
            // "Upgrades" hides the other three windows and their labels (six paths) and shows
            // MainWindow/Upgrades and Others/UpgradesLabel; null hides all eight.
            var hide = new List<string>();
            foreach (string w in MainWindows)
            {
                if (w != window)
                {
                    hide.Add("MainWindow/" + w);
                    hide.Add("Others/" + w + "Label");
                }
            }
            return window == null ? Opens(hide.ToArray()) : Opens(hide.ToArray(), "MainWindow/" + window, "Others/" + window + "Label");
        }

        /// <summary>The main windows ("MainWindow") and their title labels ("Others").</summary>
        static void Windows()
        {
            // Index-aligned with MainWindows and types; the values are kept exactly as given.
            string[] panelNames = { "upgrades", "timemachine", "cards", "Store" };
            System.Type[] types = { typeof(UIUpgrades), typeof(UITimeMachine), typeof(UICards), typeof(UIStore) };
            for (int i = 0; i < MainWindows.Length; i++)
            {
                GameObject window = Ui("Windows/" + MainWindows[i], Element(MainWindows[i], "MainWindow"), types[i], typeof(PauseGameWhenOpenWindow), Off);
                Set(window.GetComponent<PauseGameWhenOpenWindow>(), "panelName", panelNames[i]);
                Ui("Windows/" + MainWindows[i] + "Label", Element(MainWindows[i] + "Label", "Others"), typeof(Text), Off);
            }
            GameObject list = Ui("Windows/Upgrades/mLoopListView", F, typeof(ScrollRect));
            // The upgrade prefab from Prefabs is the list's only item template.
            list.GetComponent<LoopListView2>().ItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = upgradeItem });
            Ui("Windows/TimeMachine/Scroll", typeof(ScrollRect));
            Ui("Windows/TimeMachine/Scroll/Viewport/Content/leaptThroughTimeButton", F, typeof(CanvasGroup), Anchored("timewarp-btn"));
        }

        /// <summary>The windows and tips UICaller opens ("Popup"), and the ones the buttons open.</summary>
        static void Popups()
        {
            Ui("Popup/Tip", Element("Tip", "Popup"), typeof(UITip), Off);
            Ui("Popup/GetNewCards", Element("GetNewCards", "Popup"), typeof(UIGetNewCards), typeof(PauseGameWhenOpenWindow), Off);
            Ui("Popup/LeaptThroughTime", Element("LeaptThroughTime", "Popup"), typeof(UILeaptThroughTime), Off);
            Ui("Popup/LeaptThroughTime/Portal", typeof(ParticleSystem));
            Ui("Popup/LeaptThroughTime/Stars", typeof(ParticleSystem));
            Ui("Popup/PremiumBonus", Element("PremiumBonus", "Popup"), Off);
            Ui("Popup/PremiumBonus/Text", typeof(Text));
            Ui("Popup/Premium", Element("Premium", "Popup"), typeof(UIPremium), Off);
            Ui("Popup/Premium/closeButton", Opens(new[] { "Popup/Premium" }));
            Ui("Popup/ManagementPremium", Element("ManagementPremium", "Popup"), typeof(UIManagementPremium), Off);
            Ui("Popup/ManagementPremium/closeButton", Opens(new[] { "Popup/ManagementPremium" }));
            Ui("Popup/RatingTip", Element("RatingTip", "Popup"), typeof(UIRatingTip), Off);
            Ui("Popup/RatingTip/step1", F);
            Ui("Popup/RatingTip/step1/notNowButton", F);
            Ui("Popup/RatingTip/step1/notBadButton", F);
            Ui("Popup/RatingTip/step2", F);
            Ui("Popup/RatingTip/step2/rateButton", F);
            string[] unlocked = { "MergeUnlocked", "TurretUnlocked", "CubeCreaterUnlocked" };
            foreach (string name in unlocked)
            {
                Ui("Popup/" + name, Element(name, "Popup"), Off);
            }
            // Of the three unlock popups, only the turret one pauses the game.
            Ui("Popup/TurretUnlocked", typeof(PauseGameWhenOpenWindow));
            // One popup per color value; a new ColorType adds "Popup/NewCubeUnlocked_" plus its
            // name.
            foreach (CubeSetting.ColorType color in System.Enum.GetValues(typeof(CubeSetting.ColorType)))
            {
                Ui("Popup/NewCubeUnlocked_" + color, Element("NewCubeUnlocked_" + color, "Popup"), Off);
            }

            GameObject options = Ui("Popup/Options", Element("Options", "Popup"), typeof(UIOptions), Off);
            Ui("Popup/Options/closeButton", Opens(new[] { "Popup/Options" }));
            // Music and sound start on, as the switches do.
            Ui("Popup/Options/musicToggle", F).GetComponent<Toggle>().isOn = true;
            Ui("Popup/Options/soundToggle", F).GetComponent<Toggle>().isOn = true;
            Dropdown languages = Ui("Popup/Options/languageDropDown", F).GetComponent<Dropdown>();
            // The options follow I2's language list, so "tap …/languageDropDown N" picks the N-th
            // language, counting from 0.
            foreach (string language in I2.Loc.LocalizationManager.GetAllLanguages(true))
            {
                languages.options.Add(new Dropdown.OptionData(language));
            }
            // The window's own labels carry I2's Localize component with their terms, as set in the editor.
            foreach (string term in new[] { "Options", "Music", "Sound", "Language" })
            {
                Set(Ui("Popup/Options/" + term + "Label", typeof(Text), typeof(I2.Loc.Localize)).GetComponent<I2.Loc.Localize>(), "Term", term);
            }

            GameObject checkin = Ui("Popup/DailyCheckin", Element("DailyCheckin", "Popup"), typeof(UIDailyCheckin), typeof(PauseGameWhenOpenWindow), Off);
            Set(checkin.GetComponent<PauseGameWhenOpenWindow>(), "panelName", "checkin");
            Ui("Popup/DailyCheckin/closeButton", Opens(new[] { "Popup/DailyCheckin" }));
            Ui("Popup/DailyCheckin/daysContainer", F);
            // Days 1 to 7, then three bonus options, each with its own button btnOpt1 to btnOpt3.
            for (int day = 1; day <= 7; day++)
            {
                CheckInItem("Popup/DailyCheckin/daysContainer/Day" + day);
            }
            Ui("Popup/DailyCheckin/Bonus/bonusOptView", F);
            Ui("Popup/DailyCheckin/Bonus/bonusOptView/bonusOptItemsContainer", F);
            for (int i = 1; i <= 3; i++)
            {
                CheckInItem("Popup/DailyCheckin/Bonus/bonusOptView/bonusOptItemsContainer/Option" + i);
                Ui("Popup/DailyCheckin/Bonus/bonusOptView/bonusOptItemsContainer/Option" + i + "/btnOpt" + i, F);
            }
            Ui("Popup/DailyCheckin/Bonus/NotificationRequest", Off);
            Ui("Popup/DailyCheckin/Bonus/NotificationRequest/btnConfirmNotify", F);
            Ui("Popup/DailyCheckin/Bonus/NotificationRequest/btnCancelNotify", F);

            GameObject tasks = Ui("Popup/TaskAndAchieve", Element("TaskAndAchieve", "Popup"), typeof(UITaskAndAchieve), typeof(PauseGameWhenOpenWindow), Off);
            // Both list templates are built in Prefabs before this scene.
            Set(tasks.GetComponent<UITaskAndAchieve>(), "prefabTaskListItem", taskItem);
            Set(tasks.GetComponent<UITaskAndAchieve>(), "prefabAchieveListItem", achieveItem);
            Ui("Popup/TaskAndAchieve/closeButton", Opens(new[] { "Popup/TaskAndAchieve" }));
            for (int i = 1; i <= 3; i++)
            {
                Ui("Popup/TaskAndAchieve/TaskList/Task" + i, typeof(TaskListItem));
                Ui("Popup/TaskAndAchieve/TaskList/Task" + i + "/rewardButton", F);
                Ui("Popup/TaskAndAchieve/TaskList/Task" + i + "/rewardButton/buttonText", F);
            }
        }

        /// <summary>A check-in cell: its title in a holder (an option hides the holder), its marks in checkMark, its reward in bonusContent.</summary>
        static void CheckInItem(string path)
        {
            Ui(path, typeof(DailyCheckInItem));
            Ui(path + "/title/titleNormal", F);
            Ui(path + "/checkMark", F);
            Ui(path + "/checkMark/checkMarkNormal", F);
            Ui(path + "/checkMark/checkMarkMissed", F);
            Ui(path + "/bonusContent", F);
            foreach (string part in new[] { "gemIcon", "cardIcon", "amountLabel" })
            {
                Ui(path + "/bonusContent/" + part, F);
            }
        }

        /// <summary>The tutorial's canvas and mask, and its tips ("Tutorial").</summary>
        static void Tutorial()
        {
            // The tutorial canvas starts inactive.
            Ui("TutorialCanvas", To("tutorCanvas", typeof(TutorialController)), Off);
            Ui("TutorialCanvas/Mask", To("tutorialMask", typeof(TutorialController)));
            string[] tips = { "MergeOrMoveTip", "MainButtonTip", "AdButtonTip", "SellCubeTip", "MergeTip", "BossTip" };
            foreach (string tip in tips)
            {
                Ui("Tutorial/" + tip, Element(tip, "Tutorial"), Off);
                Ui("Tutorial/" + tip + "/Text", typeof(Text));
            }
        }

        // ---- Scene 1

        static void BuildBattle()
        {
            var roots = new List<GameObject>();
            roots.Add(At(null, "map", typeof(MeshRenderer)));
            GameObject light = At(null, "Directional Light", typeof(Light));
            light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            roots.Add(light);
            // Enemies walk along z = 12; turrets stand in a row before the path, the merge board below.
            roots.Add(Point("EnemyStartPoint", new Vector3(-15f, 0f, 12f)));
            roots.Add(Point("EnemyEndPoint", new Vector3(15f, 0f, 12f)));
            roots.Add(Point("EnemysContainer", Vector3.zero));
            roots.Add(Point("MeggePlaneCenterPoint", new Vector3(0f, 0f, -4.75f)));
            GameObject merge = Point("ContainerOnMerge", Vector3.zero);
            // Four columns 2.5 apart at x = -3.75 to 3.75 and rows from z = -1 down by 2.5: slot 5
            // sits at (-1.25, 0, -3.5). Four rows would span z -1 to -8.5, centred on -4.75 like
            // MeggePlaneCenterPoint. The children are named by index, so
            // "Battle/ContainerOnMerge/3" finds slot 3.
            for (int i = 0; i < GameSettings.MAX_MERGE_CONTAINER_VALUE; i++)
            {
                At(merge.transform, i.ToString()).transform.position = new Vector3(-3.75f + 2.5f * (i % 4), 0f, -1f - 2.5f * (i / 4));
            }
            roots.Add(merge);
            GameObject turret = Point("ContainerOnTurret", Vector3.zero);
            for (int i = 0; i < GameSettings.MAX_TURRET_CONTAINER_VALUE; i++)
            {
                // One row at z = 8, 2 apart from x = -11: slot 11 would stand at x = 11.
                At(turret.transform, i.ToString()).transform.position = new Vector3(-11f + 2f * i, 0f, 8f);
            }
            roots.Add(turret);
            roots.Add(Point("ContainerOnAshcan", new Vector3(8f, 0f, -4.75f)));
            roots.Add(At(null, "WorldTag", typeof(WorldTagLabel)));
            Finish(roots);
            BuiltRoots["Battle"] = roots;
        }

        /// <summary>
        /// Named and tagged with the same string; Host's board listing and code looking up by tag
        /// find these objects that way.
        /// </summary>
        static GameObject Point(string tag, Vector3 position)
        {
            GameObject go = At(null, tag, Tagged(tag));
            go.transform.position = position;
            return go;
        }

        // ---- Prefabs

        static GameObject upgradeItem;
        static GameObject taskItem;
        static GameObject achieveItem;
        static GameObject finger;

        /// <summary>Everything src/ loads with Resources.Load, and the templates its lists clone.</summary>
        static void Prefabs()
        {
            Prefab(GameSettings.RES_GEM_ICON, null, typeof(RectTransform), typeof(Image));
            // The layer is set on the UFO's root object.
            Prefab(GameSettings.RES_UFO, ufo => At(ufo.transform, "CardIcon3D")).layer = LayerMask.NameToLayer(GameSettings.LAYER_UFO);
            Prefab(GameSettings.RES_GOLD_3D, null, typeof(GoldUnit));
            Prefab("enemies/enemy_1", null, typeof(Enemy));
            Prefab(GameSettings.RES_MISSION_INFO_LABEL, label =>
            {
                At(label.transform, "IconElite");
                At(label.transform, "IconBoss");
                At(label.transform, "Text", typeof(TextMeshProUGUI));
            }, typeof(RectTransform), typeof(Image));
            Prefab(GameSettings.RES_CARD_ICON, null, typeof(RectTransform), typeof(CardIcon));
            Prefab(GameSettings.RES_CARD_ICON3D, null, typeof(CardIcon3D));
            Prefab(GameSettings.RES_ENEMY_EXPLOSION, null, typeof(ParticleSystem));
            Prefab(GameSettings.RES_MERGE_LOCK, null);
            Prefab(GameSettings.RES_TURRET_LOCK, null);
            Prefab(GameSettings.RES_ENEMY_LIFE_BAR, null, typeof(RectTransform), typeof(EnemyLifeBar));
            Prefab(GameSettings.RES_TIP_START_MISSION, tip => At(tip.transform, "Text", typeof(Text)), typeof(RectTransform));
            Prefab(GameSettings.RES_TIP_START_MISSION_BOSS, tip => At(tip.transform, "Text", typeof(Text)), typeof(RectTransform));
            Prefab(Bullet.RES_BULLET, null, typeof(Bullet));

            upgradeItem = Prefab("play/UpgradeItem", item => At(item.transform, "Upgrade_BT", To("upgradeButton")),
                typeof(RectTransform), typeof(UpgradeListItem), typeof(LoopListViewItem2));
            taskItem = Prefab("play/TaskListItem", null, typeof(RectTransform), typeof(TaskListItem));
            achieveItem = Prefab("play/AchieveListItem", item =>
            {
                At(item.transform, "rewardButton", F);
                At(item.transform, "rewardButton/Text", typeof(Text));
            }, typeof(RectTransform), typeof(AchieveListItem));
            // Built here before BuildMain runs, which gives it to the TutorialController.
            finger = Prefab("play/Finger", null, typeof(RectTransform), typeof(Image));
        }
    }
}
