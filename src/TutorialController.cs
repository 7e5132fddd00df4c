/*
 * Runs a staged tutorial whose progress is a saved integer phase (SaveData.TUTORIAL_PHASE, from
 * 100 up to 2000), advanced by game events that arrive through Messenger. The one instance kept
 * across scene loads subscribes in OnEnable, and each handler reads the current phase. When the
 * player does the expected action, the handler calls SetTutorialPhase, which saves the new phase
 * and clears the per-phase flags startedPhase and currPhaseReady. Guidance is a hollow mask plus a
 * bobbing finger aimed at a named TutorialAnchor, or a finger tweened between two cubes or
 * containers, while button clicks and CubeManager permissions are turned off and on around each
 * step. OnGameSceneLoaded rebuilds the state for the saved phase, and side tutorials for crystal
 * upgrade, tasks, check-in and the shop run on their own flags beside the phase.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using brivario.sdk;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour {
    [SerializeField]
    bool tutorsEnabled = true;
    /// <summary>
    /// Registry of anchors that announce themselves through OnAnchorReady. GetAnchor searches only
    /// this list, so ActiveMask fails with a logged error for an anchor that has not registered yet
    /// or has been removed.
    /// </summary>
    List<TutorialAnchor> anchors = new List<TutorialAnchor>();

    [SerializeField]
    HollowOutMask tutorialMask;

    [SerializeField]
    GameObject tutorCanvas;

    [SerializeField]
    GameObject fingerPrefab;

    [SerializeField]
    RectTransform btnAttackX2;

    [SerializeField]
    RectTransform btnAutoMerge;

    [SerializeField]
    RectTransform adsTipText;

    public bool TaskTutorStarted { get; set; } = false;

    /// <summary>
    /// Finger moved between two transforms by the Transform overload of CreateFinger. It is
    /// replaced on the next such call and cleared by RemoveFinger.
    /// </summary>
    GameObject myFinger;
    /// <summary>
    /// Bobbing finger placed by the Vector3 overload of CreateFinger. It is destroyed by
    /// RemoveUIFinger, which EnableCanvas and every new ActiveMask call also trigger.
    /// </summary>
    GameObject uiButtonFinger; // 用于UI上的
    /// <summary>
    /// Phase whose in-session guidance has actually begun (1000 for the time machine, 1100 for
    /// cards), or 0 when none has. OnGameSceneLoaded and every SetTutorialPhase reset it to 0. The
    /// panel handlers and DoTimeMachine act only when it matches, and TryStartTaskTutor waits while
    /// it is non-zero.
    /// </summary>
    int startedPhase = 0;
    public int StartedPhase { get { return startedPhase; } }
    /// <summary>
    /// Becomes true the first time phase 600 manages to show the turret-move finger, so
    /// DisableButtonClicks runs once per phase rather than on every later cube or turret event.
    /// SetTutorialPhase clears it.
    /// </summary>
    bool currPhaseReady = false;

    const string TAG = "TutorialController";

    /// <summary>
    /// Set by InitTutor_UPGRADE_CRYSTAL and cleared in OnPanelClosed when the "upgrades" panel
    /// closes. While it is set, the upgrades panel events steer the mask and scrolling.
    /// </summary>
    public bool crystalUpgradeStarted = false;
    bool newCardsDisplay = false;
    /// <summary>
    /// Set when the cards panel opens in phase 1100, and cleared when the "Store" panel is about to
    /// open.
    /// </summary>
    bool shopTutorStarted = false;
    /// <summary>
    /// Set by TryStartCheckInTutor and cleared when the "checkin" panel is about to open, which
    /// also records the check-in tutorial as shown.
    /// </summary>
    bool checkInTutorStarted = false;

    public bool IsTutorialEnabled {
        get {
            return tutorsEnabled;
        }
    }

    /// <summary>
    /// Copy of the cards from the last "g-cards-launch" event. OnCardSettle removes each card as it
    /// lands and sets the list to null once it is empty.
    /// </summary>
    List<CardsData.Data> cardsPending;

    /// <summary>
    /// Assigned in Awake, so it holds whichever instance awoke most recently.
    /// </summary>
    static TutorialController instance_;
    public static TutorialController Instance {
        get {
            return instance_;
        }
    }

    public bool IsNewCardsDisplay {
        get {
            return newCardsDisplay;
        }
        set {
            newCardsDisplay = value;
        }
    }

    /// <summary>
    /// Keeps the controller across scene loads. Per-scene setup therefore goes through the public
    /// OnGameSceneLoaded instead of Start.
    /// </summary>
    void Awake() {
        instance_ = this;
        DontDestroyOnLoad(gameObject);
        tutorsEnabled = true;
    }

    public bool TutorialEnabled {
        get {
            return tutorsEnabled;
        }
    }

    /// <summary>
    /// Duplicate registrations are ignored, so each anchor appears at most once.
    /// </summary>
    public void OnAnchorReady(TutorialAnchor tAnchor) {
        if (!anchors.Contains(tAnchor)) anchors.Add(tAnchor);
    }

    public void RemoveAnchor(TutorialAnchor tAnchor) {
        anchors.Remove(tAnchor);
    }

    public bool HasAnchor(TutorialAnchor tAnchor) {
        return anchors.Contains(tAnchor);
    }

    /// <summary>
    /// Returns the first registered anchor whose anchorName equals name. Anchors with a null name
    /// are skipped, and a null name returns null without searching.
    /// </summary>
    public TutorialAnchor GetAnchor(string name) {
        if (null == name) return null;

        foreach (var ta in anchors) {
            if (null == ta.anchorName) continue;

            if (ta.anchorName == name)
                return ta;
        }

        return null;

    }

    /// <summary>
    /// Looks up the named anchor, turns on the tutor canvas if it is off, aims the hollow mask at
    /// the anchor's RectTransform, and puts a fresh bobbing finger under the anchor's parent at its
    /// local position. A missing anchor or RectTransform only logs an error, so the previous mask
    /// and finger stay as they were.
    /// </summary>
    public void ActiveMask( string anchorName ) {
        if (!tutorsEnabled) return;

        TutorialAnchor ta = GetAnchor( anchorName );
        if (null == ta) {
            Debug.LogErrorFormat( "Anchor not found: {0}", anchorName );
            return;
        }

        var rc = ta.GetComponent<RectTransform>();

        if (null != rc) {
            if (null != tutorCanvas && !tutorCanvas.activeSelf) tutorCanvas.SetActive( true );
            tutorialMask.SetTarget( rc );
            CreateFinger( rc.localPosition, new Vector3( rc.rect.width - 10, 10, 0 ), rc.transform.parent);
        } else {
            Debug.LogErrorFormat( "RectTransform not found: {0}", anchorName );
        }
    }

    /// <summary>
    /// The UI finger is removed whether the canvas is being shown or hidden. When tutorCanvas is
    /// null or tutorials are off, nothing happens and any finger stays.
    /// </summary>
    public void EnableCanvas( bool enable ) {
        if (!tutorsEnabled) return;
        if (null != tutorCanvas) {
            RemoveUIFinger();
            tutorCanvas.SetActive( enable );
        }
    }

    void Start() {
        
    }

    /// <summary>
    /// Every subscription here has a partner in ListenersOff with the same event name and argument
    /// types. Keep the two lists in step so a disabled controller receives no events.
    /// </summary>
    public void ListenersOn() {
        Messenger<Cube, int>.AddListener( "add-cube", OnAddCube );
        Messenger<Cube, int>.AddListener( "cube-settled", OnCubeSettled );
        Messenger<Cube>.AddListener( "cube-sold", OnCubeSold ); // 回收
        Messenger<Cube, int>.AddListener( "cube-picked", OnCubePicked ); // 选中
        Messenger<Cube, Cube, Cube>.AddListener( "cubes-merged", OnCubesMerged ); // 合并
        Messenger<Cube, Cube>.AddListener( "manual-merge-begin", OnManualMergeStarted );
        Messenger<Cube, bool>.AddListener("turret-settled", OnTurretSettled);

        Messenger<string, GameObject>.AddListener("panel-will-open", OnPanelWillOpen);
        Messenger<string, GameObject>.AddListener("panel-opened", OnPanelOpened);
        Messenger<string, GameObject>.AddListener("panel-will-close", OnPanelWillClose);
        Messenger<string, GameObject>.AddListener("panel-closed", OnPanelClosed);

        Messenger<string>.AddListener("button-clcked", OnButtonClicked);
        Messenger<UpgradeData.UpgradeDataType>.AddListener("upgrade-btn-clicked", OnUpgradeBtnClicked);

        Messenger<string, object, object>.AddListener( "simple-trigger", OnSimpleTrigger );
        Messenger<uint, bool, uint>.AddListener(DLEvents.UI_ADD_GOLD, OnGoldNumUpdated);
        Messenger<int, int>.AddListener("mission-level-update", OnMissionLevelUpdated);
        Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);

        Messenger<List<CardsData.Data>>.AddListener("g-cards-launch", OnCardsLaunch);
        Messenger<CardsData.Data>.AddListener( DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP, OnCardSettle );
        Messenger<int>.AddListener("ui_battle_tip_done", OnBattleTipDone);
    }

    public void ListenersOff() {
        Messenger<Cube, int>.RemoveListener( "add-cube", OnAddCube );
        Messenger<Cube, int>.RemoveListener( "cube-settled", OnCubeSettled );
        Messenger<Cube>.RemoveListener( "cube-sold", OnCubeSold );
        Messenger<Cube, int>.RemoveListener( "cube-picked", OnCubePicked );
        Messenger<Cube, Cube, Cube>.RemoveListener( "cubes-merged", OnCubesMerged );
        Messenger<Cube, Cube>.RemoveListener("manual-merge-begin", OnManualMergeStarted);
        Messenger<Cube, bool>.RemoveListener( "turret-settled", OnTurretSettled);

        Messenger<string, GameObject>.RemoveListener("panel-will-open", OnPanelWillOpen);
        Messenger<string, GameObject>.RemoveListener("panel-opened", OnPanelOpened);
        Messenger<string, GameObject>.RemoveListener("panel-will-close", OnPanelWillClose);
        Messenger<string, GameObject>.RemoveListener("panel-closed", OnPanelClosed);

        Messenger<string>.RemoveListener("button-clcked", OnButtonClicked);
        Messenger<UpgradeData.UpgradeDataType>.RemoveListener("upgrade-btn-clicked", OnUpgradeBtnClicked);

        Messenger<string, object, object>.RemoveListener("simple-trigger", OnSimpleTrigger);
        Messenger<uint, bool, uint>.RemoveListener(DLEvents.UI_ADD_GOLD, OnGoldNumUpdated);
        Messenger<int, int>.RemoveListener("mission-level-update", OnMissionLevelUpdated);
        Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, OnPremiumStateChanged);

        Messenger<List<CardsData.Data>>.RemoveListener( "g-cards-launch", OnCardsLaunch );
        Messenger<CardsData.Data>.RemoveListener( DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP, OnCardSettle );
        Messenger<int>.RemoveListener( "ui_battle_tip_done", OnBattleTipDone );
    }

    /// <summary>
    /// Handlers are live only between OnEnable and OnDisable.
    /// </summary>
    void OnEnable() {
        ListenersOn();
    }

    void OnDisable() {
        ListenersOff();
    }

    /// <summary>
    /// Drags a hint from the first normal cube to the first empty turret container and shows the
    /// move tip. If there are no normal cubes or no empty containers, it returns with no finger and
    /// no tip.
    /// </summary>
    void ShowFingerFromCubeToTurret() {

        List<Cube> CubeList4Turret = new List<Cube>();
        GameManager.Instance.CubeManager.GetNormalCubes(CubeList4Turret);
        if ( CubeList4Turret.Count == 0 ) return;

        List<CubeContainer> turretContainer = new List<CubeContainer>();
        GameManager.Instance.CubeManager.GetUnoccupiedTurretContainer(turretContainer);
        if ( turretContainer.Count == 0 ) return;

        CreateFinger( CubeList4Turret[0].transform, turretContainer[0].transform, new Vector3( 0, 1, 0 ) );
        UICaller.ShowMergeOrMoveTip( Vector3.zero, I2.Loc.ScriptLocalization.GuideTipMoveToTurret );
    }

    /// <summary>
    /// Same as ShowFingerFromCubeToTurret, except the finger ends on the first existing turret cube
    /// and the tip text is the cube-and-turret one.
    /// </summary>
    void ShowFingerFromCubeToTurretCube() {

        List<Cube> CubeList4Turret = new List<Cube>();
        GameManager.Instance.CubeManager.GetNormalCubes( CubeList4Turret );
        if ( CubeList4Turret.Count == 0 ) return;

        List<Cube> turrets = new List<Cube>();
        GameManager.Instance.CubeManager.GetTurrets(turrets);
        if (turrets.Count == 0) return;

        CreateFinger(CubeList4Turret[0].transform, turrets[0].transform, new Vector3(0, 1, 0));
        UICaller.ShowMergeOrMoveTip(Vector3.zero, I2.Loc.ScriptLocalization.GuideTipCubeAndTurret);
    }

    /// <summary>
    /// Returns false when there is no turret or no empty turret container, and shows nothing then.
    /// Callers disable clicks and make turrets pickable only when it returns true.
    /// </summary>
    bool ShowFingerFromTurretToContainer() {

        List<Cube> turrets = new List<Cube>();
        GameManager.Instance.CubeManager.GetTurrets( turrets );
        if (turrets.Count == 0) return false;

        List<CubeContainer> Containers = new List<CubeContainer>();
        GameManager.Instance.CubeManager.GetUnoccupiedTurretContainer(Containers);
        if (Containers.Count == 0) return false;

        CreateFinger(turrets[0].transform, Containers[0].transform, new Vector3(0, 1, 0));
        UICaller.ShowMergeOrMoveTip(Vector3.zero, I2.Loc.ScriptLocalization.GuideTipMoveTurret);

        return true;
    }

    /// <summary>
    /// Needs at least two normal cubes. With Yoyo looping, the finger travels back and forth
    /// between the first two, showing the merge gesture; with fewer cubes nothing is shown.
    /// </summary>
    void StartFingerAnim() {
        List<Cube> CubeList = new List<Cube>();
        GameManager.Instance.CubeManager.GetNormalCubes(CubeList);
        if (CubeList.Count >= 2) {
            CreateFinger(CubeList[0].transform, CubeList[1].transform, new Vector3(0, 1, 0), LoopType.Yoyo);
            UICaller.ShowMergeOrMoveTip(Vector3.zero, I2.Loc.ScriptLocalization.GuideTipMerge);
        }
    }

    /// <summary>
    /// Kills the finger's looping tweens before Destroy so no tween keeps driving a destroyed
    /// transform.
    /// </summary>
    void RemoveUIFinger() {
        if (null != uiButtonFinger) {
            uiButtonFinger.transform.DOKill();
            Destroy( uiButtonFinger );
            uiButtonFinger = null;
        }
    }

    /// <summary>
    /// Replaces any UI finger with a new one under parent, at pos shifted 10 units right on x, and
    /// starts three endless Yoyo tweens of 0.5 s each. SetUpdate(true) runs them on unscaled time,
    /// so they keep animating while the game is paused through timeScale.
    /// </summary>
    void CreateFinger( Vector3 pos, Vector3 offset, Transform parent = null ) {
        RemoveUIFinger();

        uiButtonFinger = Instantiate( fingerPrefab, parent );
        uiButtonFinger.transform.localPosition = pos + new Vector3( 10, 0, 0 );

        float interval = 0.5f;
        // The start is pos.y and the target is pos.y + 0.1, so each full cycle takes 1 s: up 0.1
        // local units while tilting to -15 degrees on x and shrinking to 0.96 scale, then back.
        uiButtonFinger.transform.DOLocalMoveY( pos.y + 0.1f, interval ).SetUpdate( true ).SetEase( Ease.InOutExpo ).SetLoops( -1, LoopType.Yoyo );
        uiButtonFinger.transform.DORotate( new Vector3( -15, 0, 0 ), interval, RotateMode.Fast ).SetUpdate( true ).SetEase( Ease.InOutExpo ).SetLoops( -1, LoopType.Yoyo );
        uiButtonFinger.transform.DOScale( Vector3.one * 0.96f, interval ).SetUpdate( true ).SetEase( Ease.InOutExpo ).SetLoops( -1, LoopType.Yoyo );
    }

    /// <summary>
    /// World-space finger that travels from start to target in 1.2s forever. A new call replaces
    /// the old finger and kills its tween before Destroy, as RemoveFinger does.
    /// </summary>
    void CreateFinger(Transform startTF, Transform targetTF, Vector3 offset, LoopType loopType = LoopType.Restart) {
        if (null != myFinger) {
            myFinger.transform.DOKill();
            Destroy( myFinger );
            myFinger = null;
        }

        // The finger is parented to the master canvas. Both endpoints are converted with
        // DLUtils.WorldToUIPoint and shifted by offset (callers pass 0,1,0), and the results are
        // used as transform positions. A UI finger from the other overload is left alone, so both
        // kinds can be on screen together.
        var canvas = UIManager.GetMasterCanvas(true).Canvas;

        myFinger = Instantiate( fingerPrefab, canvas.transform );
        Vector3 localStart = DLUtils.WorldToUIPoint( canvas, startTF ) + offset;
        Vector3 localTarget = DLUtils.WorldToUIPoint( canvas, targetTF ) + offset;

        myFinger.transform.position = localStart;

        // Each leg takes 1.2 s on unscaled time. Restart jumps back to the start every cycle, Yoyo
        // (used by StartFingerAnim) reverses, and -1 repeats until DOKill.
        myFinger.transform.DOMove( localTarget, 1.2f ).SetUpdate(true).SetLoops( -1, loopType).SetEase( Ease.InOutExpo );
    }

    void RemoveFinger() {
        if (null != myFinger) {
            myFinger.transform.DOKill();
            Destroy( myFinger );
            myFinger = null;
        }
    }

    /// <summary>
    /// Any pick clears the moving finger whatever the phase or enabled state. The settle handlers
    /// draw it again afterwards.
    /// </summary>
    void OnCubePicked( Cube cube, int cubeNum ) {
        RemoveFinger();
    }

    /// <summary>
    /// In phase 600, every sale re-runs the turret-to-container hint and makes turrets pickable if
    /// that hint could be shown.
    /// </summary>
    void OnCubeSold( Cube cube ) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if (600 == phase) {
            if (ShowFingerFromTurretToContainer()) {
                if (!currPhaseReady) {
                    UIManager.DisableButtonClicks();
                    currPhaseReady = true;
                }
                PlayerController.Instance.TurretsPickable = true;
            }
        }
    }

    /// <summary>
    /// Phases 100 and 400 wait for the second settled cube. Phases 200 and 450 redraw the merge
    /// finger after each settle, 300 and 500 redraw the turret hints, and 600 redraws the
    /// turret-move hint.
    /// </summary>
    void OnCubeSettled(Cube cube, int cubeNum) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if ( 100 == phase || 400 == phase ) {
            // Example: in phase 100, the second cube settles with cubeNum 2. The tip and finger
            // are hidden, the phase becomes 200, selling and turret building are turned off, the
            // cube cap is lifted, the canvas is hidden and the merge finger appears 0.2 s later.
            if (cubeNum >= 2) {
                UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(false, "");

                RemoveUIFinger();

                if ( 100 == phase ) {
                    AnalyticsHelper.TrackGuide("购买方块");
                    SetTutorialPhase( 200 ); // currPhaseReady must be false now
                }else if (400 == phase) {
                    AnalyticsHelper.TrackGuide("购买方块2");
                    // Phase 400 leads to 450, the second merge step. Turrets are made unpickable
                    // so only cubes can be merged, and automatic cube buying, paused in
                    // OnGameSceneLoaded, resumes.
                    SetTutorialPhase(450);

                    PlayerController.Instance.TurretsPickable = false;
                    UIMainButtons.ResumeAutoClickBuyCube();
                }
                
                var cmgr = GameManager.Instance.CubeManager;
                cmgr.EnableSelling = false;
                cmgr.EnableTurretBuild = false;
                cmgr.LimitCubeNum = false;

                EnableCanvas( false );
                // The delay ignores timeScale, so the finger appears even when the game is paused.
                DOVirtual.DelayedCall( 0.2f, () => StartFingerAnim(), true );
            }
        } else if (200 == phase || 450 == phase) {
            // Picking a cube removes the finger through OnCubePicked, so in the merge phases each
            // settle shows it again.
            DOVirtual.DelayedCall(0.2f, () => StartFingerAnim(), true);
        } else if (300 == phase) {
            ShowFingerFromCubeToTurret();
        } else if ( 500 == phase ) {
            ShowFingerFromCubeToTurretCube();
        } else if (600 == phase) {
            if ( ShowFingerFromTurretToContainer() ) {
                if (!currPhaseReady) {
                    UIManager.DisableButtonClicks();
                    currPhaseReady = true;
                }
                PlayerController.Instance.TurretsPickable = true;
            }
        }
    }

    /// <summary>
    /// In the buy phases, once the second cube is added, the cube count is capped and clicks are
    /// blocked so no more can be bought. The cubeNum &gt;= 2 branch of OnCubeSettled is what then
    /// advances the phase.
    /// </summary>
    void OnAddCube( Cube newCube, int cubeNum ) {
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if (100 == phase || 400 == phase) {
            if (cubeNum >= 2) {
                GameManager.Instance.CubeManager.LimitCubeNum = true;
                UIManager.DisableButtonClicks();
            }
        }
    }

    void OnManualMergeStarted( Cube a, Cube b ) {
        if (!tutorsEnabled) return;
    }

    /// <summary>
    /// Phase 200 leads to 300 (place a turret), 450 leads to 500 (merge a cube into the turret),
    /// and 500 leads to 600. Merges in any other phase are ignored here.
    /// </summary>
    void OnCubesMerged(Cube a, Cube b, Cube c) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if ( 200 == phase ) {
            GameManager.Instance.CubeManager.EnableSelling = false;
            GameManager.Instance.CubeManager.EnableTurretBuild = true;
            AnalyticsHelper.TrackGuide("合并方块");
            SetTutorialPhase( 300 );

            ShowFingerFromCubeToTurret();
        } else if ( 450 == phase ) {
            GameManager.Instance.CubeManager.EnableSelling = false;
            GameManager.Instance.CubeManager.EnableTurretBuild = true;
            AnalyticsHelper.TrackGuide("合并方块2");
            SetTutorialPhase( 500 );

            ShowFingerFromCubeToTurretCube();
        } else if ( 500 == phase ) {
            // The first mission starts here, and selling is narrowed to cubes only, so the
            // player's next allowed move is relocating a turret.
            GameManager.Instance.MissionManager.StartFirstMission();
            UIManager.EnableButtonClicks();
            
            UICaller.SHOW_TUTORIAL_MERGE_TIP();
            UICaller.HideMergeOrMoveTip();

            AnalyticsHelper.TrackGuide("升级炮塔");
            SetTutorialPhase( 600 );
            CubeManager cm = GameManager.Instance.CubeManager;
            cm.EnableSelling = true;
            cm.EnableCubeSelling = true;
            cm.EnableTurretSelling = false;
            cm.EnableTurretToCube = false;
            cm.EnableCubeTurretSwap = false;
            cm.EnableTurretBuild = false;
            cm.EnableTurretToCube = false;
        }
    }

    /// <summary>
    /// With diffContainer true in phase 300, the first turret has been placed: cubes are capped
    /// again, the phase becomes 400, and the mask moves to the buy-cube button for the second
    /// purchase.
    /// </summary>
    void OnTurretSettled(Cube tur, bool diffContainer) {
        if (!tutorsEnabled) return;
        if (diffContainer) {
            int phase = SaveData.TUTORIAL_PHASE.VALUE;
            if (300 == phase) {
                GameManager.Instance.CubeManager.LimitCubeNum = true;
                AnalyticsHelper.TrackGuide( "放置炮塔" );
                SetTutorialPhase( 400 );
                UIManager.EnableButtonClicks();
                ActiveMask( "button_buy_cube" );
                UICaller.HideMergeOrMoveTip();
            }
        } else {
            // With diffContainer false, the turret was not placed in a different container, so in
            // phase 600 the move hint is shown again.
            int phase = SaveData.TUTORIAL_PHASE.VALUE;
            if ( 600 == phase ) {
                if (ShowFingerFromTurretToContainer()) {
                    if (!currPhaseReady) {
                        UIManager.DisableButtonClicks();
                        currPhaseReady = true;
                    }
                    PlayerController.Instance.TurretsPickable = true;
                }
            }
        }
    }

    /// <summary>
    /// The phase-specific branch runs first. The blocks after it test only their own flags and
    /// panel names, so they run in any phase.
    /// </summary>
    void OnPanelWillOpen( string name, GameObject win ) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if ( 700 == phase ) {
            if ( "attackx2-panel" == name ) {
                // Hides the ad icon on the panel's watch-ad button for the tutorial. The lookup is
                // by a fixed child path, and if the path no longer matches nothing is hidden.
                // OnPanelClosed re-enables the icon if it is inactive.
                var adIcon = win.transform.Find( "UIE - AttackX2/Container/Background/WachAd_BT/Image" );
                if ( adIcon ) {
                    adIcon.gameObject.SetActive( false );
                }
                RemoveUIFinger();
                UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_AD_BUTTON(false, Vector3.zero, "");
                EnableCanvas( false );
                UIManager.DisableButtonClicks();
            }
        } else if ( 800 == phase ) {
            if ( "automerge" == name ) {
                var adIcon = win.transform.Find( "UIE - AutoMerge/Container/Background/WachAd_BT/Image" );
                if ( adIcon ) {
                    adIcon.gameObject.SetActive( false );
                }
                RemoveUIFinger();
                UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_AD_BUTTON(false, Vector3.zero, "");
                EnableCanvas( false );
                UIManager.DisableButtonClicks();
            }
        } else if (1000 == phase) {
            // Requiring startedPhase 1000 means the panel only disables clicks after the
            // time-machine guidance has actually begun. OnPanelOpened re-enables them together
            // with the mask.
            if ("timemachine" == name && 1000 == this.startedPhase ) {
                RemoveUIFinger();
                UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(false, "");
                UIManager.DisableButtonClicks();
                EnableCanvas( false );
            }
        } else if ( 1100 == phase ) {
            // Opening the cards list completes phase 1100 at once (it moves to 2000). If shop
            // guidance has not started, the shop button is masked after 1.8 s.
            if ("cards" == name && 1100 == this.startedPhase ) {
                RemoveUIFinger();
                UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(false, "");

                EnableCanvas( false );

                AnalyticsHelper.TrackGuide( "卡片列表" );
                SetTutorialPhase( 2000 );
                if ( !shopTutorStarted ) {
                    shopTutorStarted = true;
                    UIManager.DisableButtonClicks();

                    DOVirtual.DelayedCall(1.8f, () => { 
                        this.ActiveMask( "Store_Button" );
                        UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(true, I2.Loc.ScriptLocalization.GuideTipCardShop);
                        UIManager.EnableButtonClicks();
                    }, true );
                }
            }
        }

        // Opening the shop ends the shop guidance that the cards step started.
        if ( shopTutorStarted && "Store" == name) {
            this.EnableCanvas(false);
            UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(false, "");
            shopTutorStarted = false;
        }

        // During the crystal upgrade tutorial, scrolling is locked so the masked upgrade button
        // stays in place, and clicks stay off until OnPanelOpened places the mask.
        if ( crystalUpgradeStarted && "upgrades" == name ) {
            RemoveUIFinger();
            UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON( false, "" );
            EnableCanvas( false );
            UIUpgrades upgrade = win.GetComponent<UIUpgrades>();
            if ( null != upgrade ) {
                upgrade.EnableScroll( false );
            }
            UIManager.DisableButtonClicks();
        }

        if ( TaskTutorStarted && "TaskAndAchieve" == name ) {
            UIManager.DisableButtonClicks();
        }

        // Opening check-in completes its tutorial: the pause set by TryStartCheckInTutor is
        // released and the completion is saved.
        if (checkInTutorStarted && "checkin" == name) {
            GameSettings.GAME_PAUSED_UI = false;
            EnableCanvas( false );
            RemoveUIFinger();
            checkInTutorStarted = false;

            // IKEY_CHECKIN_TUTOR is set once check-in has been shown.
            SaveData.SetInt( SaveData.IKEY_CHECKIN_TUTOR, 1 );
            AnalyticsHelper.TrackGuide( "七日签到" );
        }

    }

    /// <summary>
    /// Clicks, disabled when the panel was about to open, are turned back on in the same delayed
    /// callback that places the mask. Each delay ignores timeScale, so it fires even though
    /// GAME_PAUSED_UI is set.
    /// </summary>
    void OnPanelOpened( string name, GameObject win ) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;

        if ( 700 == phase ) {
            if ( "attackx2-panel" == name ) {
                DOVirtual.DelayedCall( 1.1f, () => {
                    GameSettings.GAME_PAUSED_UI = false;
                    ActiveMask( "attackx2-ads-btn" );
                    UIManager.EnableButtonClicks();
                }, true );                
            }
        } else if ( 800 == phase ) {
            if ( "automerge" == name ) {
                DOVirtual.DelayedCall( 1.1f, () => {
                    GameSettings.GAME_PAUSED_UI = false;
                    ActiveMask( "automerge-ads-btn" );
                    UIManager.EnableButtonClicks();
                }, true );
            }
        } else if ( 1000 == phase ) {
            if ( "timemachine" == name && 1000 == this.startedPhase ) {
                DOVirtual.DelayedCall( 0.6f, () => {
                    UIManager.EnableButtonClicks();
                    this.ActiveMask( "timewarp-btn" );
                }, true );
            }
        } 

        // After 0.6 s the upgrades panel sets up its tutorial anchor (if it has a UIUpgrades
        // component), and SetupUpgradeBtnLater then masks the upgrade button.
        if ( crystalUpgradeStarted && "upgrades" == name) {
            DOVirtual.DelayedCall(0.6f, () => {
                UIUpgrades upgrade = win.GetComponent<UIUpgrades>();
                if (null != upgrade) {
                    upgrade.SetupTutorialAnchor();
                }
                SetupUpgradeBtnLater( upgrade );
            }, true);
        }
    }

    /// <summary>
    /// Hides the tutor canvas as the ad panels close in phases 700 and 800, and gives scrolling
    /// back to the upgrades panel.
    /// </summary>
    void OnPanelWillClose(string name, GameObject win) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;

        if ( 700 == phase ) {
            if ("attackx2-panel" == name) {
                this.EnableCanvas( false );
            }
        } else if ( 800 == phase ) {
            if ( "automerge" == name ) {
                this.EnableCanvas( false );
            }
        } 

        if ( crystalUpgradeStarted && "upgrades" == name ) {
            EnableCanvas( false );

            UIUpgrades upgrade = win.GetComponent<UIUpgrades>();
            if ( null != upgrade ) {
                upgrade.EnableScroll( true );
            }
        }
    }

    void OnPanelClosed(string name, GameObject win) {
        if (!tutorsEnabled) return;

        // Brings back the ad icons hidden in OnPanelWillOpen. This runs in every phase and only
        // touches icons that are currently inactive.
        if ("attackx2-panel" == name) {
            var adIcon = win.transform.Find( "UIE - AttackX2/Container/Background/WachAd_BT/Image" );
            if ( adIcon && !adIcon.gameObject.activeSelf ) {
                adIcon.gameObject.SetActive( true );
            }
        }else if ("automerge" == name) {
            var adIcon = win.transform.Find( "UIE - AutoMerge/Container/Background/WachAd_BT/Image" );
            if ( adIcon && !adIcon.gameObject.activeSelf ) {
                adIcon.gameObject.SetActive( true );
            }
        }
        
        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if ( 600 == phase ) {
            // When the turret-unlocked popup closes in phase 600, the tutorial freezes everything
            // except moving a turret: cubes cannot be picked and troops are halted until
            // "turret-moved" arrives.
            if (name == "TurretUnlocked") {
                if (ShowFingerFromTurretToContainer()) {
                    if (!currPhaseReady) {
                        UIManager.DisableButtonClicks();
                        currPhaseReady = true;
                    }
                    PlayerController.Instance.TurretsPickable = true;
                    PlayerController.Instance.CubesPickable = false;
                    GameManager.Instance.HaltTroops = true;
                    GameManager.Instance.MissionManager.HaltTroops();
                }
            }
        } else if ( 700 == phase ) {
            // Closing the double-attack panel moves the phase from 700 to 800. After 0.5 s
            // unscaled, the UI is paused, and the auto-merge toggle is masked and labelled.
            if ( "attackx2-panel" == name ) {
                AnalyticsHelper.TrackGuide( "攻击x2广告" );
                SetTutorialPhase( 800 );

                UIManager.DisableButtonClicks();
                UICaller.SHOW_ADS_BUTTONS(true);
                UIAds.Instance.EnableGodFingers( true );
                DOVirtual.DelayedCall(0.5f, () => {
                    UIManager.EnableButtonClicks();
                    GameSettings.GAME_PAUSED_UI = true;
                    this.ActiveMask( "automerge-toggle" );
                    ShowAdButtonTextTip( "merge" );
                }, true);
            }
        }
        else if (800 == phase) {
            if ("automerge" == name) {
                AnalyticsHelper.TrackGuide("自动合并广告");
                // Closing the auto-merge panel moves the phase from 800 to 1000. The time-machine
                // guidance then starts from OnCardSettle or on the next scene load.
                SetTutorialPhase(1000);
            }
        }
        else if ( 1100 == phase ) {
            // Cards guidance begins only after the new-cards popup has closed and IsReady4Cards
            // passes, and startedPhase is set to 1100 so the cards panel handler will react.
            if ("GetNewCards" == name && IsReady4Cards()) {
                this.startedPhase = 1100;
                UIManager.DisableButtonClicks();
                DOVirtual.DelayedCall(0.1f, () => {
                    UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(true, I2.Loc.ScriptLocalization.GuideTipCardsView);
                    UIManager.EnableButtonClicks();
                    this.ActiveMask( "btn-cards" );
                }, true );
            }
        }

        // Saves the crystal upgrade tutorial as done and clears its flag, so the upgrades panel
        // handlers stop reacting.
        if ( crystalUpgradeStarted && "upgrades" == name ) {
            AnalyticsHelper.TrackGuide( "升级水晶" );
            SaveData.TUTORIAL_UPGRADE_CRYSTAL.VALUE = 1;
            GameSettings.GAME_PAUSED_UI = false;
            crystalUpgradeStarted = false;
        }
    }

    /// <summary>
    /// The upgradeComp parameter is not read. The short unscaled delay lets SetupTutorialAnchor
    /// from the previous callback take effect before ActiveMask looks the anchor up.
    /// </summary>
    void SetupUpgradeBtnLater(UIUpgrades upgradeComp) {
        DOVirtual.DelayedCall( 0.01f, () => {
            UIManager.EnableButtonClicks();
            ActiveMask( "Upgrade_BT_Yellow" );
        }, true );
    }

    /// <summary>
    /// After the player watches the ad, the mask moves to the panel's close button. Closing the
    /// panel is what advances the phase in OnPanelClosed.
    /// </summary>
    void OnButtonClicked(string name) {
        if (!tutorsEnabled) return;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if (700 == phase) {
            if ( "watchads-attack" == name) {
                ActiveMask( "attackx2-close-btn" );
            }
        } else if (800 == phase) {
            if ("watchads-automerge" == name) {
                ActiveMask("automerge-close-btn");
            }
        }
    }

    /// <summary>
    /// Any upgrade click during the crystal tutorial moves the mask to the main close button.
    /// Closing the upgrades panel then finishes that tutorial.
    /// </summary>
    void OnUpgradeBtnClicked(UpgradeData.UpgradeDataType udt) {
        if (crystalUpgradeStarted) {
            ActiveMask("btn-main-close");
        }
    }

    /// <summary>
    /// The boss, mission-start and mission-failed triggers all cast param1 to int where they use
    /// it, so those triggers need a boxed int there. The "turret-moved" block at the end runs
    /// separately, on the phase read afterwards.
    /// </summary>
    void OnSimpleTrigger( string trigger, object param1, object param2 ) {
        if (!tutorsEnabled) return;

        if ( trigger == "boss-ready-cha" ) {
            int counter = SaveData.BOSS_CHALLENGE_TIP.VALUE;
            // The counter test allows at most four tips. Example: at counter 3 the tip shows and
            // the counter becomes 4, after which the test fails.
            if (counter <= 3 && !SaveData.BOSS_CHALLENGE_CLICKED.VALUE ) {
                int missionLevel = (int)param1;
                // The boss tip shows only when the mission is the stage right after the one lost,
                // or is a boss mission, and the first-loss flag is 1.
                if ((SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE == missionLevel+1 ||
                   GameSettings.IS_BOSS_MISSION( missionLevel) ) &&
                   1 == SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE ) {
                    SaveData.BOSS_CHALLENGE_TIP.VALUE = counter + 1;
                    UICaller.SHOW_TUTORIAL_BOSS_TIP();
                }
            }

        } else if ( trigger == "mission-start" ) {
            // The crystal upgrade tutorial starts only at exactly UPGRADE_TIP_STAGE, and only if
            // it has never been completed and nothing has been upgraded before.
            if (0 == SaveData.TUTORIAL_UPGRADE_CRYSTAL.VALUE &&
                false == SaveData.UPGRADE_BEFORE.VALUE &&
                 (int)param1 == GameSettings.UPGRADE_TIP_STAGE) {
                InitTutor_UPGRADE_CRYSTAL( true );
            }
            // Starting a mission at or beyond ADS_TUTOR_MAX_STAGE in phase 700 shows the ad
            // buttons, then after 0.5 s pauses the UI and masks the double-attack button.
            if (700 == SaveData.TUTORIAL_PHASE.VALUE && (int)param1 >= GameSettings.ADS_TUTOR_MAX_STAGE) {
                UICaller.SHOW_ADS_BUTTONS(true);
                UIAds.Instance.EnableGodFingers( true );
                UIManager.DisableButtonClicks();
                DOVirtual.DelayedCall(0.5f, () => {
                    UIManager.EnableButtonClicks();
                    ShowAdButtonTextTip("attack");
                    GameSettings.GAME_PAUSED_UI = true;
                    this.ActiveMask( "attackx2-btn" );
                }, true);
            }
        } else if ( trigger == "mission-failed" ) {
            int failedPhase = SaveData.TUTORIAL_PHASE.VALUE;
            // A failed mission in phase 700 starts the same double-attack guidance, whatever the
            // stage.
            if ( 700 == failedPhase ) {
                UICaller.SHOW_ADS_BUTTONS(true);
                UIAds.Instance.EnableGodFingers( true );
                UIManager.DisableButtonClicks();
                DOVirtual.DelayedCall(0.5f, () => {
                    UIManager.EnableButtonClicks();
                    ShowAdButtonTextTip("attack");
                    GameSettings.GAME_PAUSED_UI = true;
                    this.ActiveMask( "attackx2-btn" );
                }, true);
            }
        }

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        // Moving a turret ends the board tutorial: every CubeManager permission is switched on,
        // troops resume, clicks and cube picking come back, and the phase skips the ad steps (to
        // 1000) if premium was ever active, or goes to 700 otherwise.
        if ( 600 == phase ) {
            if ( trigger == "turret-moved" ) {
                var cmgr = GameManager.Instance.CubeManager;
                cmgr.EnableSelling = true;
                cmgr.EnableTurretSelling = true;
                cmgr.EnableCubeSelling = true;
                cmgr.EnableTurretBuild = true;
                cmgr.EnableTurretToCube = true;
                cmgr.EnableCubeTurretSwap = true;
                cmgr.EnableTurretCubeSwap = true;

                GameManager.Instance.HaltTroops = false;
                GameManager.Instance.MissionManager.ResumeTroops();
                
                UIManager.EnableButtonClicks();

                UICaller.HideMergeOrMoveTip();

                PlayerController.Instance.CubesPickable = true;

                if ( SaveData.PREMIUM_ACTIVED_BEFORE.VALUE ) {
                    SetTutorialPhase( 1000 );
                } else {
                    AnalyticsHelper.TrackGuide( "移动炮塔" );
                    SetTutorialPhase( 700 );
                }
            }
        }
    }

    void OnGoldNumUpdated(uint goldNum, bool showTip, uint total) {
        if (!tutorsEnabled) return;
    }

    /// <summary>
    /// Reacts only to the tip for the current mission level. The task and check-in tutorials each
    /// check their own conditions.
    /// </summary>
    void OnBattleTipDone(int missionLevel) {
        if ( missionLevel == SaveData.MISSION_LEVEL.VALUE ) {
            TryStartTaskTutor();
            TryStartCheckInTutor();
        }
    }

    void OnMissionLevelUpdated(int prevLevel, int newLevel) {
        if (!TutorialEnabled) return;
    }

    /// <summary>
    /// Becoming premium during the ad steps (700 or 800) jumps straight to the time-machine phase.
    /// </summary>
    void OnPremiumStateChanged(bool isPremiumUser) {
        if (!tutorsEnabled) return;
        if (isPremiumUser) {
            int phase = SaveData.TUTORIAL_PHASE.VALUE;
            if ( 700 == phase || 800 == phase) {
                SetTutorialPhase(1000);
            }
        }
    }

    void OnCardsLaunch(List<CardsData.Data> cards) {
        // A copy is stored, so removals in OnCardSettle do not change the broadcaster's list.
        cardsPending = new List<CardsData.Data>(cards);
    }

    /// <summary>
    /// Example: three cards launch. After the third settles the pending list becomes empty and is
    /// set to null. If the phase is 1000, its guidance has not started and IsReady4Timemachine
    /// passes, troops halt and the time-machine button is masked. Cards not in the pending list are
    /// ignored.
    /// </summary>
    void OnCardSettle(CardsData.Data data) {
        if (null == data) return;

        if (null != cardsPending && cardsPending.Contains(data)) {
            cardsPending.Remove(data);
            if (cardsPending.Count == 0) {
                cardsPending = null;
                if (1000 != startedPhase && 1000 == SaveData.TUTORIAL_PHASE.VALUE && IsReady4Timemachine()) {
                    this.startedPhase = 1000;
                    GameManager.Instance.HaltTroops = true;
                    this.ActiveMask( "btn-timemachine" );
                }
            }
        }
    }

    public void TryStartCheckInTutor() {
        // Check-in guidance starts only when check-in is not yet enabled, the player has travelled
        // through time at least once, and the tutorial phase is past 1100.
        if ( !checkInTutorStarted &&
            !DailySignController.Instance.IsCheckInEnabled() &&
            SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE >= 1 &&
            SaveData.TUTORIAL_PHASE.VALUE > 1100
            ) {
            this.checkInTutorStarted = true;
            // Forces check-in on from today, pauses the UI, broadcasts the check-in switch and
            // masks its button. The "checkin" panel opening then ends this tutorial.
            DailySignController.Instance.ForceStartFromToday();
            GameSettings.GAME_PAUSED_UI = true;
            Messenger<string>.Broadcast( "ui-checkin-switch", "on" );
            this.ActiveMask( "CheckInTutorial" );
        }
    }

    /// <summary>
    /// Ready when gold covers the yellow crystal upgrade price, nothing has been upgraded before,
    /// and no visible pause-window element has category "MainWindow".
    /// </summary>
    bool IsReady4UpgradeCrystal() {
        uint price = GameSettings.UPGRADE_PRICE(UpgradeData.UpgradeDataType.YellowCrystal);
        if (SaveData.GOLD.GetGold() < price) return false;

        if (SaveData.UPGRADE_BEFORE.VALUE) return false;


        // 主界面不可以有UI panel
        var uis = GetVisibleUIs();
        if (null != uis && uis.Count > 0) {

            foreach (var ele in uis) {
                if (ele.category == "MainWindow") {
                    return false;
                }
            }

        }

        return true;
    }

    /// <summary>
    /// True only after the level requirement is exceeded (greater than, not equal) and before the
    /// first time travel.
    /// </summary>
    bool IsReady4Timemachine() {
        return SaveData.MISSION_LEVEL.VALUE > GameSettings.LEAPT_THROUGH_TIME_NEED_LEVEL && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE < 1;
    }

    /// <summary>
    /// Requires at least one completed time travel, no time travel in progress, and no new-card
    /// popup on screen.
    /// </summary>
    bool IsReady4Cards() {
        // 时空旅行后才可以
        return SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE >= 1 &&
            false == SaveData.IS_LEAPTING_THROUGH_TIME.VALUE &&
            false == UICaller.IS_NEW_CARD_UI_VISIBLE();
    }

    /// <summary>
    /// Restores the guidance for the saved phase after a scene loads. startedPhase is reset first,
    /// so the in-session steps for 1000 and 1100 must start again.
    /// </summary>
    public void OnGameSceneLoaded() {
        this.startedPhase = 0;

        int phase = SaveData.TUTORIAL_PHASE.VALUE;
        if ( 100 == phase || 400 == phase ) { // 100 buy 2 cubes; 400 buy another 2 cube
            GameManager.Instance.CubeManager.LimitCubeNum = true;
            ActiveMask("button_buy_cube");

            UIMainButtons.PauseAutoClickBuyCube();
        }else if ( 200 == phase || 450 == phase ) { // 200 merge; 450 merge
            // The merge phases block buttons and turret building, and 450 also blocks swaps and
            // turret picking, so merging two cubes is the only action left.
            UIManager.DisableButtonClicks();

            var cmgr = GameManager.Instance.CubeManager;
            cmgr.EnableSelling = false;
            cmgr.EnableTurretBuild = false;

            if (450 == phase) {
                cmgr.EnableCubeTurretSwap = false;
                cmgr.EnableTurretCubeSwap = false;

                PlayerController.Instance.TurretsPickable = false;
            }
            DOVirtual.DelayedCall(0.2f, () => StartFingerAnim(), true);
        }else if (300 == phase) { // put first turret
            // Phase 300 blocks selling and allows building, so the hinted cube-to-turret-container
            // drag can succeed.
            GameManager.Instance.CubeManager.EnableSelling = false;
            GameManager.Instance.CubeManager.EnableTurretBuild = true;

            ShowFingerFromCubeToTurret();
        } else if ( 500 == phase ) {
            // Phase 500 does the same as 300 but also blocks buttons while the finger points at
            // the existing turret.
            GameManager.Instance.CubeManager.EnableSelling = false;
            GameManager.Instance.CubeManager.EnableTurretBuild = true;

            UIManager.DisableButtonClicks();

            ShowFingerFromCubeToTurretCube();
        } else if (600 == phase) { // move turret tip
            var cmgr = GameManager.Instance.CubeManager;
            cmgr.EnableSelling = true;
            cmgr.EnableCubeSelling = true;
            cmgr.EnableTurretSelling = false;
            cmgr.EnableTurretToCube = false;

            cmgr.EnableCubeTurretSwap = false;
            cmgr.EnableTurretBuild = false;
            cmgr.EnableTurretToCube = false;

            // If no turret or empty container exists yet, currPhaseReady stays false. The first
            // later event that can show the hint will then disable clicks and make turrets
            // pickable.
            if ( ShowFingerFromTurretToContainer() ) {
                currPhaseReady = true;
                UIManager.DisableButtonClicks();
                PlayerController.Instance.TurretsPickable = true;
                PlayerController.Instance.CubesPickable = false;
                GameManager.Instance.HaltTroops = true;
            } else {
                currPhaseReady = false;
                PlayerController.Instance.TurretsPickable = false;
            }

            GameManager.Instance.MissionManager.StartFirstMission();
        }else if (1000 == phase) { // active the Time Machine Button

            // Readiness is checked again inside the 0.1 s callback. If it no longer holds, the tip
            // is skipped, but troops still halt and the mask is still placed.
            if ( IsReady4Timemachine() ) {
                UIManager.DisableButtonClicks();
                this.startedPhase = 1000;
                DOVirtual.DelayedCall( 0.1f, () => {
                    UIManager.EnableButtonClicks();
                    if (IsReady4Timemachine()) {
                        UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(true, I2.Loc.ScriptLocalization.GuideTipTimeMachine);
                    }
                    GameManager.Instance.HaltTroops = true;
                    this.ActiveMask( "btn-timemachine" );
                }, true );
            } else {
                UIManager.EnableButtonClicks();
            }

            GameManager.Instance.MissionManager.StartFirstMission();
        } else if ( 1100 == phase ) { // active the Cards Button

            if ( IsReady4Cards() ) {
                UIManager.DisableButtonClicks();
                this.startedPhase = 1100;
                DOVirtual.DelayedCall( 0.1f, () => {
                    UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(true, I2.Loc.ScriptLocalization.GuideTipCardsView);
                    UIManager.EnableButtonClicks();
                    this.ActiveMask( "btn-cards" );
                }, true );
            } else {
                UIManager.EnableButtonClicks();
            }

            GameManager.Instance.MissionManager.StartFirstMission();
        }
        else if (700 == phase || 800 == phase) {
            GameManager.Instance.MissionManager.StartFirstMission();

            if (800 == phase) {
                UIManager.DisableButtonClicks();
                UICaller.SHOW_ADS_BUTTONS( true );
                UIAds.Instance.EnableGodFingers( true );
                DOVirtual.DelayedCall(0.5f, () => {
                    UIManager.EnableButtonClicks();
                    GameSettings.GAME_PAUSED_UI = true;
                    this.ActiveMask( "automerge-toggle" );
                    ShowAdButtonTextTip( "merge" );
                }, true);
            }
        }

        // Ad buttons stay visible once the tutorial is past phase 700, or if premium was ever
        // active.
        if (ShouldShowAdsButtons()) {
            UICaller.SHOW_ADS_BUTTONS(true);
            UIAds.Instance.EnableGodFingers( true );
        }

        // On load, the task tutorial is attempted only if it has not run and the mission level is
        // above TASK_TUTORIAL_START_LEVEL. TryStartTaskTutor repeats its own checks.
        int taskTutorHasStarted = SaveData.GetInt( SaveData.IKEY_TASK_TUTORIAL, 0 );
        int missionLevel = SaveData.MISSION_LEVEL.VALUE;
        if (0 >= taskTutorHasStarted && missionLevel > GameSettings.TASK_TUTORIAL_START_LEVEL) {
            TryStartTaskTutor();
        }

        TryStartCheckInTutor();
    }

    /// <summary>
    /// Example: phase 800 gives true; phase 600 gives true only if premium was active before.
    /// </summary>
    bool ShouldShowAdsButtons() {
        bool result = false;

        if (SaveData.TUTORIAL_PHASE.VALUE > 700) {
            result = true;
        } else if (SaveData.PREMIUM_ACTIVED_BEFORE.VALUE) {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// If premium was ever active, jumps to phase 1000 and returns true; otherwise leaves the phase
    /// alone and returns false.
    /// </summary>
    bool CheckAdsTutorSkip() {
        if ( SaveData.PREMIUM_ACTIVED_BEFORE.VALUE ) {
            SetTutorialPhase( 1000 );
            return true;
        }

        return false;
    }

    /// <summary>
    /// Places the sell-cube tip over the point 3 world units above the ashcan container, converted
    /// to master-canvas coordinates.
    /// </summary>
    public void ShowCubeSellingTip() {
        var canvas = UIManager.GetMasterCanvas(true).Canvas;
        Vector3 pos = GameManager.Instance.CubeManager.AshcanContainer.transform.position;
        pos.y += 3;
        Vector2 uipos = WorldPosToUIPos( pos );
        UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_SELL_CUBE(true, uipos);
    }

    /// <summary>
    /// World point goes to screen through the main camera, then to the master canvas's local space
    /// through the UI camera. That local point is written as uiTarget's anchoredPosition.
    /// </summary>
    public void WorldPosToUI( Vector3 wpos, RectTransform uiTarget ) {
        RectTransform canvasRect = UIManager.GetMasterCanvas(true).Canvas.transform as RectTransform;
        Vector3 screenPosition = GameManager.MainCamera.WorldToScreenPoint( wpos );
        Camera uiCamera = UICamera.Instance.uiCamera;
        Vector2 uiPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle( canvasRect, screenPosition, uiCamera, out uiPos );

        uiTarget.anchoredPosition = uiPos;
    }

    public Vector2 WorldPosToUIPos( Vector3 wpos ) {
        RectTransform canvasRect = UIManager.GetMasterCanvas(true).Canvas.transform as RectTransform;
        Vector3 screenPosition = GameManager.MainCamera.WorldToScreenPoint( wpos );
        Camera uiCamera = UICamera.Instance.uiCamera;
        Vector2 uiPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle( canvasRect, screenPosition, uiCamera, out uiPos );
        return uiPos;
    }

    /// <summary>
    /// True if any visible UI element belongs to an object with PauseGameWhenOpenWindow.
    /// </summary>
    bool HasBlockPanels() {
        var allWins = FindObjectsOfType<PauseGameWhenOpenWindow>();
        if (null == allWins) return false;

        var visibleUis = DoozyUI.UIManager.GetVisibleUIElements();
        if (null == visibleUis || visibleUis.Count == 0) return false;

        foreach (var win in allWins) {
            DoozyUI.UIElement ele = win.GetComponent<DoozyUI.UIElement>();
            if (visibleUis.Contains( ele )) return true;
        }

        return false;
    }

    
    struct WindowItem { public string name, category; };

    /// <summary>
    /// Returns null when nothing is visible, but an empty list when elements are visible and none
    /// is a pause window, so callers must handle both.
    /// </summary>
    List<WindowItem> GetVisibleUIs() {
        var allWins = FindObjectsOfType<PauseGameWhenOpenWindow>();
        if (null == allWins) return null;

        var visibleUis = DoozyUI.UIManager.GetVisibleUIElements();
        if (null == visibleUis || visibleUis.Count == 0) return null;

        List<WindowItem> uiElements = new List<WindowItem>();

        foreach (var win in allWins) {
            DoozyUI.UIElement ele = win.GetComponent<DoozyUI.UIElement>();
            if (visibleUis.Contains( ele )) {
                WindowItem item;
                item.name = ele.elementName;
                item.category = ele.elementCategory;
                uiElements.Add( item );
            }
        }

        return uiElements;
    }

    /// <summary>
    /// Any name other than "attack" selects the auto-merge button. The tip is offset right of the
    /// button: width - 120 for attack, width + 150 otherwise (for a 200-wide button, +80 or +350).
    /// adsTipText is reparented beside the chosen button.
    /// </summary>
    void ShowAdButtonTextTip( string name ) {
        RectTransform rctf = null;
        string tip;
        if ("attack" == name) {
            rctf = btnAttackX2;
            tip = I2.Loc.ScriptLocalization.GuideTipAttackX2;
        } else {
            rctf = btnAutoMerge;
            tip = I2.Loc.ScriptLocalization.GuideTipAutoMerge;
        }

        adsTipText.SetParent( rctf.parent );
        Vector3 pos = rctf.anchoredPosition3D;

        if ("attack" == name) {
            pos.x += rctf.rect.width - 120;
        } else {
            pos.x += rctf.rect.width + 150;
        }

        UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_AD_BUTTON(true, pos, tip);
    }

    void InitTutor_BUY_CUBES() {
        
    }

    void InitTutor_MERGE_CUBES() {
        
    }

    void InitTutor_SETTLE_TURRET() {
        
    }

    void InitTutor_BUY_CUBES_2() {
        
    }

    void InitTutor_MERGE_CUBES_2() {
        
    }

    void InitTutor_UPGRADE_TURRET() {
        
    }

    void InitTutor_MOVE_TURRET() {
    }

    void InitTutor_ATTACK_X2_ADS() {
    }

    void InitTutor_AUTO_MERGE() {
        
    }

    /// <summary>
    /// Runs at most once while its flag is set: pauses the UI and blocks clicks, then after 0.1 s
    /// unscaled re-enables clicks, shows the upgrade tip and masks the upgrade button.
    /// </summary>
    void InitTutor_UPGRADE_CRYSTAL(bool disableButtons) {
        if (crystalUpgradeStarted) return;
        crystalUpgradeStarted = true;

        GameSettings.GAME_PAUSED_UI = true;
        UIManager.DisableButtonClicks();

        DOVirtual.DelayedCall(0.1f, () => {
            UIManager.EnableButtonClicks();
            UICaller.SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(true, I2.Loc.ScriptLocalization.GuideTipUpgrade);
            ActiveMask( "btn-upgrade" );
        }, true );

    }

    void InitTutor_TIMEMACHINE() {
        
    }

    void InitTutor_CARDS() {

    }


    /// <summary>
    /// The one place that saves progress. Clearing startedPhase and currPhaseReady means per-phase
    /// guidance must restart for the new phase.
    /// </summary>
    void SetTutorialPhase(int newPhase) {
        SaveData.TUTORIAL_PHASE.VALUE = newPhase;
        this.startedPhase = 0;
        currPhaseReady = false;
    }

    /// <summary>
    /// Refuses while the task or crystal tutorial is running, while phase guidance has started, or
    /// once the saved task key is positive. It does not write that key.
    /// </summary>
    public bool TryStartTaskTutor() {
        if (this.TaskTutorStarted) return false;

        if (crystalUpgradeStarted) return false;

        if (this.startedPhase != 0) return false;

        // A positive IKEY_TASK_TUTORIAL means the task tutorial already ran.
        if (SaveData.GetInt(SaveData.IKEY_TASK_TUTORIAL, 0) > 0) return false;

            int taskTutorHasStarted = SaveData.GetInt(SaveData.IKEY_TASK_TUTORIAL, 0);
            int missionLevel = SaveData.MISSION_LEVEL.VALUE;
            if (0 >= taskTutorHasStarted && missionLevel >= GameSettings.TASK_TUTORIAL_START_LEVEL) {
                this.TaskTutorStarted = true;
                UIManager.DisableButtonClicks();
                GameSettings.GAME_PAUSED_UI = true;

                // The achievement button is shown first, and the mask is placed 0.1 s later, which
                // gives the button time to appear and register as an anchor.
                DOVirtual.DelayedCall( 0.01f, () => {
                    Messenger<string>.Broadcast( "g-ach-signal", "showbtn" );
                    DOVirtual.DelayedCall( 0.1f, () => {
                        UIManager.EnableButtonClicks();
                        this.ActiveMask( "TaskTutorial" );
                    }, true );
                }, true );
                
                return true;
            }

        return false;
    }

    public void DoTimeMachine() {
        // Acts only when time-machine guidance has begun. It moves the phase to 1100, clears the
        // mask and finger, resumes troops and opens time travel.
        if (1000 == this.startedPhase) {
            AnalyticsHelper.TrackGuide("时光机");
            SetTutorialPhase( 1100 );
            EnableCanvas( false );
            RemoveUIFinger();

            GameManager.Instance.HaltTroops = false;

            UICaller.SHOW_LEAPT_THROUGH_TIME();

        }

    }
}
