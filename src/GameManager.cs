/*
 * Runs the game session's startup and scene bring-up as a singleton. The first Awake in the
 * process does one-time startup. Start initializes SDKs, migrates save data, sets sound defaults
 * and daily check-in, and hides the camera and player. OnSceneLoadCompleted rebuilds the object
 * containers and wires the tagged scene slots. On timed delays it then creates the mission and
 * cube managers and tweens the camera in, after which either the tutorial or the first mission
 * starts. isStarted_ and gameIsLoadCompleted gate the premium, unbiased-time and focus handlers so
 * they act only after those stages have run.
 */
using System;
using System.Collections.Generic;
using brivario;
using brivario.achievement;
using brivario.sdk;
using DG.Tweening;
using DoozyUI;
using QuickEngine.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : DLSingleton<GameManager>
{
    /// <summary>
    /// Static so code can read the camera through the class; assigned from Camera.main in Start.
    /// </summary>
    private static Camera mainCamera;
    public static Camera MainCamera
    {
        get
        {
            return mainCamera;
        }
    }

    /// <summary>
    /// Recreated on each OnSceneLoadCompleted, and the previous container is destroyed together
    /// with its children.
    /// </summary>
    private Transform bulletContainer;
    private Transform coin3DContainer;
    private Transform card3DContainer;

    public Transform BulletContainer
    {
        get
        {
            return bulletContainer;
        }
    }

    public Transform Coin3DContainer
    {
        get
        {
            return coin3DContainer;
        }
    }

    public Transform Card3DContainer
    {
        get
        {
            return card3DContainer;
        }
    }

    /// <summary>
    /// Null until the delayed call in OnSceneLoadCompleted runs 0.8 s later; it is also reset to
    /// null at the start of each scene load.
    /// </summary>
    private CubeManager cubeManager;

    public CubeManager CubeManager
    {
        get
        {
            return cubeManager;
        }
    }

    private MissionManager missionManager;

    public MissionManager MissionManager
    {
        get
        {
            return missionManager;
        }
    }

    /// <summary>
    /// Set true 0.99 s into the camera tween, about 1.79 s after OnSceneLoadCompleted;
    /// CheckPremiumBonus and OnPremiumStateChanged do nothing before then.
    /// </summary>
    private bool gameIsLoadCompleted;

    /// <summary>
    /// Together with notificationScheduleDate, limits check-in scheduling to one successful call
    /// per daily-sign day.
    /// </summary>
    private bool notificationScheduled;
    private DateTime notificationScheduleDate = DateTime.Now;

    /// <summary>
    /// Set at the end of Start; the unbiased-time, premium and resume handlers wait for it.
    /// </summary>
    private bool isStarted_;

    public bool GameIsLoadCompleted
    {
        get 
        {
            return gameIsLoadCompleted;
        }
    }

    public bool HaltTroops
    {
        get;
        set;
    }

    private void OnEnable()
    {
        Debug.Log("GameManager.OnEnable");
        Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);
        UnbiasedTime.Instance.Subscribe(OnUnbiasedTimeInited);
    }

    private void OnDisable()
    {
        Debug.Log("GameManager.OnDisable");
        Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);
        // Unsubscribes only while an UnbiasedTime instance exists.
        if (UnbiasedTime.HasInstance())
        {
            UnbiasedTime.Instance.Unsubscribe(OnUnbiasedTimeInited);
        }
    }

    //----------------------------------

    protected override void Awake()
    {
        Debug.Log("GameManager.Awake");
        base.Awake();
        // firstBoot_ is static, so OnGameAppStartup runs once per process even if another
        // GameManager instance wakes later.
        if (firstBoot_)
        {
            firstBoot_ = !firstBoot_;
            OnGameAppStartup();
        }
    }
    //----------------------------

    private void Start()
    {
        Debug.Log("GameManager.Start");
        Debug.Log("DLAC +++++ DeviceModel: " + SystemInfo.deviceModel.ToLower().Trim());

        SaveData.InitVersion();

        BUAD_Manager.Instance.TrackSDKInit();
        BUAD_Manager.Instance.ADSDKInit();

        BUAD_Manager.Instance.PreloadInsertVideo();

        BUAD_Manager.Instance.PreloadRewardVideo();

        mainCamera = Camera.main;
        // The camera stays off until OnSceneLoadCompleted enables it, and the player stays hidden
        // until the managers exist.
        MainCamera.enabled = false;
        PlayerController.Instance.gameObject.SetActive(false);

        // With no save data, both flags are set false before each toggle is called, so the toggles
        // start from a known off state.
        if (!SaveData.HAS_SAVE_DATA.VALUE)
        {
            UIManager.Instance.isMusicOn = false;
            UIManager.Instance.isSoundOn = false;
            UIManager.ToggleMusic();
            UIManager.ToggleSound();
        }

        int tutorialPhase = SaveData.TUTORIAL_PHASE.VALUE;
        // Migrates the tutorial phase. Above 900, the phase is kept and TUTORIAL_UPGRADE_CRYSTAL
        // is set, so 950 stays 950. Exactly 900 becomes 1000. Below 900, nothing changes.
        if (tutorialPhase >= 900)
        {
            if (tutorialPhase > 900)
            {
                SaveData.TUTORIAL_UPGRADE_CRYSTAL.VALUE = 1;
            }
            else
            {
                SaveData.TUTORIAL_PHASE.VALUE = 1000;
            }
        }

        // InitData must come first: ScheduleCheckInNotification returns early until
        // DailySignController reports it is inited.
        DailySignController.Instance.InitData();
        DailySignController.Instance.FlushState();

        NotificationHelper.TryToInit();
        ScheduleCheckInNotification();
        if (DailySignController.Instance.IsCheckInEnabled())
        {
            Messenger<string>.Broadcast("ui-checkin-switch", "on");
        }
        else
        {
            Messenger<string>.Broadcast("ui-checkin-switch", "off");
        }

        //adjust 打点
        string adjust_token = "YOUR_ADJUST_EVENT_TOKEN";
        // Reports the current mission level under the key lev.
        Dictionary<string,string> parameters = new Dictionary<string,string>();
        parameters.Add("lev",Convert.ToString(SaveData.MISSION_LEVEL.VALUE));
        AnalyticsHelper.ReportAdjustEvent(adjust_token, parameters);

        isStarted_ = true;
    }
    //--------------------------------------------------

    public void OnSceneLoadCompleted()
    {
        Debug.Log("GameManager.OnSceneLoadCompleted");
        // The game scene is expected at index 1 of the loaded scenes; it becomes the active scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
        MainCamera.enabled = true;

        if (1 == SaveData.HISTORY_MAX_MISSION_LEVEL.VALUE)
        {
            UmengSDKController.Instance.SetUserMaxLevel(1);
        }

        // IKEY_GOLD_SUM and IKEY_GEM_SUM record the gold and gem totals the first time the scene loads, and
        // are never overwritten afterwards.
        if (!SaveData.ContainsData (SaveData.IKEY_GOLD_SUM)) {
			long currGold = SaveData.GOLD.GetGold ();
			SaveData.SetLong (SaveData.IKEY_GOLD_SUM, currGold);
		}
		if (!SaveData.ContainsData (SaveData.IKEY_GEM_SUM)) {
			long currGem = SaveData.GEM.VALUE;
			SaveData.SetLong (SaveData.IKEY_GEM_SUM, currGem);
		}

        // Unity's bool conversion is false both for null and for an already destroyed object.
        if (bulletContainer)
        {
            Destroy(bulletContainer.gameObject);
        }
        bulletContainer = new GameObject("BulletContainer").transform;

        if (coin3DContainer)
        {
            Destroy(coin3DContainer.gameObject);
        }
        coin3DContainer = new GameObject("Coin3DContainer").transform;

        if(card3DContainer)
        {
            Destroy(card3DContainer.gameObject);
        }
        card3DContainer = new GameObject("Card3DContainer").transform;

        // Each of these tags must exist in the loaded scenes, or GetComponent is called on a null
        // result.
        Transform enemyStartPoint = GameObject.FindGameObjectWithTag(GameSettings.TAG_ENEMY_START_POINT).GetComponent<Transform>();
        Transform enemyEndPoint = GameObject.FindGameObjectWithTag(GameSettings.TAG_ENEMY_END_POINT).GetComponent<Transform>();
        Transform enemysContainer = GameObject.FindGameObjectWithTag(GameSettings.TAG_ENEMY_CONTAINER).GetComponent<Transform>();
        Transform mergePlaneCenterPoint = GameObject.FindGameObjectWithTag(GameSettings.TAG_MERGE_PLANE_CENTER_POINT).GetComponent<Transform>();

        List<Transform> slots = new List<Transform>();

        // GetComponentsInChildren also returns the tagged root and skips inactive children, so the
        // root is removed to leave only the slot transforms. The list overload refills slots, so
        // turret slots below don't mix with merge slots.
        GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_MERGE).GetComponentsInChildren<Transform>(slots);
        slots.Remove(GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_MERGE).transform);
        List<CubeContainer> containerOnMerge = new List<CubeContainer>();
        foreach (Transform t in slots)
        {
            containerOnMerge.Add(t.gameObject.AddComponent<ContainerOnMerge>());
        }

        GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_TURRET).GetComponentsInChildren<Transform>(slots);
        slots.Remove(GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_TURRET).transform);
        List<CubeContainer> containerOnTurret = new List<CubeContainer>();
        foreach (Transform t in slots)
        {
            containerOnTurret.Add(t.gameObject.AddComponent<ContainerOnTurret>());
        }
        slots.Clear();
        slots = null;

        Transform ashcanT = GameObject.FindGameObjectWithTag(GameSettings.TAG_CONTAINER_ON_ASHCAN).GetComponent<Transform>();
        ContainerOnAshcan ashcan = ashcanT.gameObject.AddComponent<ContainerOnAshcan>();

        // The old managers are dropped here, so both properties return null until the delayed call
        // rebuilds them.
        if (missionManager != null)
        {
            missionManager = null;
        }
        if (cubeManager != null)
        {
            cubeManager = null;
        }

        // Uses the transforms and container lists captured from this load.
        DOVirtual.DelayedCall(0.8f, () => 
        {
            missionManager = new MissionManager(
                              enemyStartPoint,
                              enemyEndPoint,
                              enemysContainer
                              );
            cubeManager = new CubeManager(
                            mergePlaneCenterPoint,
                            containerOnMerge,
                            containerOnTurret,
                            ashcan
                            );
            
            PlayerController.Instance.gameObject.SetActive(true);
            // Collects every card type and quality with a stored count above 0 as copies, cleans
            // each back, and clears the flag so the batch is shown only once.
            if (SaveData.IS_LEAPTING_THROUGH_TIME.VALUE)
            {
                List<CardsData.Data> gotCards = new List<CardsData.Data>();
                foreach (CardsData.Data data in DataManager.Instance.CardsData.m_Data)
                {
                    int dataTotal = SaveData.CARD.LOAD(data.type, data.quality, false);
                    if (dataTotal > 0)
                    {
                        CardsData.Data card = CardsData.GetCopy(data, dataTotal);
                        SaveData.CARD.CLEAN_BACK_CARD(card);
                        gotCards.Add(card);
                    }
                }
                SaveData.IS_LEAPTING_THROUGH_TIME.VALUE = false;
                if (gotCards.Count > 0)
                {
                    UICaller.SHOW_GET_NEW_CARD_UI(gotCards);
                }
            }
        });

        UIManager.DisableButtonClicks();
        // The field of view starts at 4.5 and tweens to fieldView: 5.55 by default, 6.45 when
        // DLUtils.IsDonkeyFace is set, otherwise 5.4 when DLUtils.IsIpad is set.
        Camera.main.fieldOfView = 4.5f;
        float fieldView = 5.55f;
        if (DLUtils.IsDonkeyFace )
        {
            fieldView = 6.45f;
        }
        else if(DLUtils.IsIpad)
        {
            fieldView = 5.4f;
        }
        // Timeline: the tween starts at 0.8 s, gameIsLoadCompleted turns true at 0.8 + 0.99 = 1.79
        // s, and the tween completes at 1.9 s. By then the manager call scheduled for the same 0.8
        // s has run. SetUpdate(true) makes the tween use unscaled time.
        DOVirtual.DelayedCall(0.8f, () => 
        {
            float duration = 1.1f;
            DOVirtual.DelayedCall(duration * 0.9f, () => 
            {
                gameIsLoadCompleted = true;
            });
            MainCamera.DOFieldOfView(fieldView, duration).SetEase(Ease.OutQuad).SetUpdate(true).onComplete = () => 
            {
                UIManager.PlayMusic(GameSettings.MUSIC_STRING, true);
                int missionLevel;
                if (null != TutorialController.Instance && TutorialController.Instance.TutorialEnabled)
                {
                    // A tutorial phase below 2000 takes the tutorial path: phase 0 becomes 100,
                    // and the method returns before any mission starts. At 2000 or above, or with
                    // the tutorial off, the normal path runs.
                    int tutorialStage = SaveData.TUTORIAL_PHASE.VALUE;
                    if (tutorialStage < 2000)
                    {
                        UIManager.EnableButtonClicks();
                        if (tutorialStage == 0)
                        {
                            tutorialStage = 100;
                            SaveData.TUTORIAL_PHASE.VALUE = tutorialStage;
                        }
                        TutorialController.Instance.OnGameSceneLoaded();
                        AchievementController.Instance.InitAchievements();
                        return;
                    }
                }
                UICaller.SHOW_ADS_BUTTONS(true);
                UIAds.Instance.EnableGodFingers(true);
                missionManager.StartFirstMission();
                UIManager.EnableButtonClicks();
                // This runs after gameIsLoadCompleted became true at 1.79 s, so the check isn't
                // aborted.
                CheckPremiumBonus();
                AchievementController.Instance.InitAchievements();

                int taskTutorPhase = SaveData.GetInt(SaveData.IKEY_TASK_TUTORIAL, 0);
                missionLevel = SaveData.MISSION_LEVEL.VALUE;
                // The task tutorial starts only if IKEY_TASK_TUTORIAL has not recorded progress and
                // the mission level is above TASK_TUTORIAL_START_LEVEL.
                if (taskTutorPhase <= 0 && missionLevel > GameSettings.TASK_TUTORIAL_START_LEVEL)
                {
                    TutorialController.Instance.TryStartTaskTutor();
                }
                TutorialController.Instance.TryStartCheckInTutor();
                OfflineManager.Instance.UpdateOffline(false);
            };
        });
    }//--------------------------------------------------------------

    private void OnGameAppStartup()
    {
        Debug.Log(">> OnGameAppStartup ...");

        DateTime now = UnbiasedTime.Instance.Now();
        Debug.LogFormat("Startup time: {0}", now);

        GameSettings.CHECK_LOWER_MISSION_LEVEL();

        // Turns off Unity's logger for the rest of the process, so later Debug.Log calls print
        // nothing.
        Debug.unityLogger.logEnabled = false;
    }
    //-----------------------------------

    private void OnUnbiasedTimeInited()
    {
        // Acts only after Start has run. It reloads the daily sign data and, once loading has
        // completed, reapplies the stored premium state.
        if (isStarted_)
        {
            Debug.Log("GameManager.OnUnbiasedTimeInited start init daily sign data ...");
            DailySignController.Instance.InitData();

            if (gameIsLoadCompleted)
            {
                Debug.Log("GameManager.OnUnbiasedTimeInited check premium");
                bool premium = SaveData.IS_PREMIUM_USER.VALUE;
                OnPremiumStateChanged(premium);
                
            }
        }
    }

    private void CheckPremiumBonus()
    {
        if (!gameIsLoadCompleted)
        {
            Debug.Log("GameManager.CheckPremiumBonus abort, load not completed.");
            return;
        }
        if (SaveData.IS_PREMIUM_USER.VALUE)
        {
            // Grants at most once per local calendar day. A last grant at 23:50 on day 1 and a
            // check at 00:05 on day 2 give different dates, so 100 gems are added and the time is
            // stored.
            DateTime now = UnbiasedTime.Instance.Now().ToLocalTime();
            DateTime lastGainTime = DateTime.FromBinary(SaveData.PREMIUM_BONUS_GAIN_TIME.VALUE);
            if (now.Date != lastGainTime.Date)
            {
                SaveData.PREMIUM_BONUS_GAIN_TIME.VALUE = now.ToBinary();
                int currGem = SaveData.GEM.VALUE + 100;
                SaveData.GEM.VALUE = currGem;
                Messenger<int>.Broadcast("g-add-gem", 100);
                // Broadcasts the gem update only when a listener for it is registered.
                if (MessengerInternal.eventTable.ContainsKey(DLEvents.UI_UPDATE_GEM_AMOUNT))
                {
                    Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, 100, currGem);
                }
                UICaller.SHOW_PREMIUM_BONUS(true);
            }
        }
    }

    private void OnPremiumStateChanged(bool isPremiumUser)
    {
        // Ignored until loading has completed, the unbiased time session has started and Start has
        // run.
        if (!gameIsLoadCompleted || !UnbiasedTime.Instance.IsSessionStarted || !isStarted_)
        {
            return;
        }
        if (!isPremiumUser)
        {
            UICaller.SHOW_PREMIUM_BONUS(false);
        }
        else
        {
            CheckPremiumBonus();
            UICaller.SHOW_ADS_BUTTONS(true);
            UIAds.Instance.EnableGodFingers(true);
        }
        // The achievement state is refreshed whether the user became premium or not.
        AchievementController.Instance.InitTaskState();
        AchievementController.Instance.ReplaceInvisibleTask();
        AchievementController.Instance.InitAchieveStates();
    }

    public void AddGoldUnit(uint goldValue, float goldSize, Vector3 position, float animDelay, float forcePower = 10f)
    {
        // Pooled under the gold animation tag, which allows 32 idle copies. The copy is created at
        // the origin with no parent, then moved under Coin3DContainer, and InitialGold receives
        // the real position.
        GameObject gp = CacheController.Instance.InstantiatePrefab(Resources.Load<GameObject>(GameSettings.RES_GOLD_3D), Vector3.zero, Quaternion.identity, null, CacheController.CACHE_TAG_GOLD_ANIM);
        GoldUnit gu = gp.GetComponent<GoldUnit>();
        gp.transform.SetParent(Coin3DContainer);
        gu.InitialGold(goldValue, goldSize, position, animDelay, forcePower);
    }
    //----------------------------------

    private void OnAppStateChange(bool isPaused)
    {
        bool isIdle = isPaused;
        // Focus changes and pause both land here, so one app switch can call this twice; the day
        // check in ScheduleCheckInNotification skips the repeat.
        ScheduleCheckInNotification();
        if (!isIdle)
        {
            // On resume, the daily sign data is reloaded only once Start has run and the unbiased
            // time session has started.
            if (isStarted_ && UnbiasedTime.Instance.IsSessionStarted)
            {
                Debug.Log("GameManager.OnApplicationPause init daily sign data");
                DailySignController.Instance.InitData();
            }
            else
            {
                Debug.LogFormat("GameManager.OnApplicationPause not ready to init daily sign");
            }
        }
        else
        {
            Debug.LogFormat("GameManager.OnApplicationPause deactive time");
            Debug.Log("------------------------------------------------------------");
            Debug.Log("------------------------------------------------------------");
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        bool isIdle = !hasFocus;
        OnAppStateChange(isIdle);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.LogFormat("GameManager.OnApplicationPause {0}", pauseStatus);
        bool isIdle = pauseStatus;
        OnAppStateChange(isIdle);
    }

    public void ScheduleCheckInNotification()
    {
        if (!DailySignController.Instance.IsInited())
        {
            return;
        }
        else if (!DailySignController.Instance.IsCheckInEnabled())
        {
            return;
        }
        DateTime now = DailySignController.Instance.GetDate();
        // Schedules when nothing is scheduled yet or the daily-sign day has moved on. A failed
        // call leaves notificationScheduled false, so the next call retries.
        if (!notificationScheduled || !now.IsSameDay(notificationScheduleDate))
        {
            notificationScheduled = NotificationHelper.ScheduleCheckInNotification();
            if (notificationScheduled)
            {
                notificationScheduleDate = now;
            }
        }
        else
        {
            Debug.LogFormat("GameManager.ScheduleCheckInNotification skipped, scheduled before");
        }
    }

    /// <summary>
    /// Static, so it outlives any single GameManager instance.
    /// </summary>
    static bool firstBoot_ = true;
}
