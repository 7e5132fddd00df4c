/*
 * Runs the main-screen HUD: the gold readout, the cube creator in one of two modes (pay gold per
 * cube, or fill a click bar), the locked-cards warning, the gold and card pop-ups, and the swaying
 * "new" badges on the menu buttons. Start resets what is visible, refreshes the labels and starts
 * a looping DOTween delayed call that runs CubeCreaterTimer every 0.1 s. That tick counts down
 * automatic clicks in Click mode and, in either mode, spends stored overage cubes whenever a merge
 * cell is free. Button clicks and Messenger events hooked up in OnEnable and removed in OnDisable
 * drive the listeners. The saved overage count is shared: AddCubeCreaterProgress can raise it, and
 * CreateNewCube takes one away after every cube it spawns.
 */
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;

/// <summary>
/// Reached through the DLSingleton base; the static pause and resume methods work through the
/// static tween field rather than an instance.
/// </summary>
public class UIMainButtons : DLSingleton<UIMainButtons>
{
    [SerializeField]
    private UIButton mainWindowCloseButton;
    [SerializeField]
    private UIButton buyCubeButton;
    [SerializeField]
    private GameObject cubeCreaterContainer_Buy;
    [SerializeField]
    private GameObject cubeCreaterContainer_Click;
    [SerializeField]
    private EnergyBar cubeCreaterBar;
    [SerializeField]
    private TextMeshProUGUI cubeCreaterTimerLabel;
    [SerializeField]
    private TextMeshProUGUI cubeCreaterCubeCountLabel_Buy;
    [SerializeField]
    private TextMeshProUGUI cubeCreaterCubeCountLabel_Click;
    [SerializeField]
    private ParticleSystem cubeCreaterEffect;
    [SerializeField]
    public Transform cubeCreaterIcon_Buy;
    [SerializeField]
    public Transform cubeCreaterIcon_Click;
    [SerializeField]
    private Transform currentGoldContainer;
    [SerializeField]
    private TextMeshProUGUI currentGoldValueLabel;
    [SerializeField]
    private RectTransform getGoldTip;
    [SerializeField]
    private RectTransform getCardTip;
    [SerializeField]
    private TextMeshProUGUI getGoldLabel;
    [SerializeField]
    private TextMeshProUGUI buyCubeLevelLabel_Buy;
    [SerializeField]
    private TextMeshProUGUI buyCubeLevelLabel_Click;
    [SerializeField]
    private TextMeshProUGUI buyCubePriceLabel;
    [SerializeField]
    private RectTransform lockedTip;
    [SerializeField]
    private RectTransform lockedTip2;
    [SerializeField]
    private UIButton cardsButton;
    [SerializeField]
    private UIButton shopButton;
    [SerializeField]
    private RectTransform newTip_Upgrades;
    [SerializeField]
    private RectTransform newTip_Cards;
    [SerializeField]
    private RectTransform newTip_TimeMachine;
    [SerializeField]
    private RectTransform newTip_Store;

    public enum NewTipType
    {
        NewUpgrades,
        NewCards,
        NewTimeMachine,
        NewStore
    }

    private enum CubeCreaterMode
    {
        Buy,
        Click
    }

    [SerializeField]
    private CubeCreaterMode cubeCreaterMode;
    /// <summary>
    /// Seconds left until the next automatic click in Click mode. Each tick lowers it by
    /// cubeCreaterTimerFlushRate, so it counts down in scaled game time.
    /// </summary>
    private float cubeCreaterTimer;
    /// <summary>
    /// Used both as the period of the looping tween and as the amount taken off the timer on each
    /// tick. Keeping the two equal makes the countdown match elapsed time.
    /// </summary>
    private float cubeCreaterTimerFlushRate = 0.1f;
    /// <summary>
    /// Static so PauseAutoClickBuyCube and ResumeAutoClickBuyCube can reach the loop without an
    /// instance. It holds the tween created by the most recent Start.
    /// </summary>
    private static Tween cubeCreaterTween;

    /// <summary>
    /// Returns the icon that belongs to the active mode, or null for any other mode value;
    /// CheckOverageCube checks for that null.
    /// </summary>
    public Transform CubeCreaterIcon
    {
        get
        {
            if (cubeCreaterMode == CubeCreaterMode.Buy)
                return cubeCreaterIcon_Buy;
            if (cubeCreaterMode == CubeCreaterMode.Click)
                return cubeCreaterIcon_Click;
            return null;
        }
    }

    /// <summary>
    /// The gold and card tips stay active with alpha 0, so later pop-ups only have to animate
    /// CanvasGroup alpha. The locked tips start inactive because ClickedCardsButton turns them on
    /// itself.
    /// </summary>
    private void Start()
    {
        lockedTip.gameObject.SetActive(false);
        lockedTip2.gameObject.SetActive(false);
        getGoldTip.gameObject.SetActive(true);
        getGoldTip.GetComponent<CanvasGroup>().alpha = 0;
        getCardTip.gameObject.SetActive(true);
        getCardTip.GetComponent<CanvasGroup>().alpha = 0;
        FlushGoldLabel();
        FlushBuyCubePriceLabel();
        // Starts in the state that SwitchBuyCubeButton(true) leaves behind: buy button shown,
        // close button hidden.
        buyCubeButton.gameObject.SetActive(true);
        mainWindowCloseButton.gameObject.SetActive(false);
        // All badges are hidden first so the checks below can show them again. DoNewTipAnimation
        // does nothing for an object that is already active.
        newTip_Upgrades.gameObject.SetActive(false);
        newTip_Cards.gameObject.SetActive(false);
        newTip_TimeMachine.gameObject.SetActive(false);
        newTip_Store.gameObject.SetActive(false);
        CheckUpgradeNewTip();
        CheckTimeMachineNewTip();
        CheckOverageCube();
        
        cubeCreaterContainer_Buy.SetActive(cubeCreaterMode == CubeCreaterMode.Buy);
        cubeCreaterContainer_Click.SetActive(cubeCreaterMode == CubeCreaterMode.Click);
        // In Click mode the bar gets one step per required click and the timer starts at the full
        // interval. One tick runs at once so the timer label has text before the first 0.1 s loop
        // fires.
        if (cubeCreaterMode == CubeCreaterMode.Click)
        {
            SetCubeCreaterBarMaxValue(GameSettings.CUBE_CREATER_NEED_CLICK_AMOUNT);
            cubeCreaterTimer = GameSettings.CUBE_CREATER_AUTO_CLICK_INTERVAL;
            CubeCreaterTimer();
        }
        // SetLoops(-1) repeats the delayed call forever. The false argument keeps it on scaled
        // time, so the countdown slows or stops with Time.timeScale.
        cubeCreaterTween = DOVirtual.DelayedCall(cubeCreaterTimerFlushRate,
            CubeCreaterTimer, false).SetLoops(-1);
    }

    /// <summary>
    /// Adds a signed amount to the saved count of stored cubes and redraws the label. For example,
    /// CreateNewCube passes -1 after each cube it spawns.
    /// </summary>
    public void ModifyOverageCube(int value)
    {
        SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE += value;
        CheckOverageCube();
    }

    /// <summary>
    /// Shows the count as "x" plus the number on the label of the current mode. The label is hidden
    /// when the count is zero or below.
    /// </summary>
    private void CheckOverageCube()
    {
        TextMeshProUGUI cubeCountLabel = null;
        if (cubeCreaterMode == CubeCreaterMode.Buy)
            cubeCountLabel = cubeCreaterCubeCountLabel_Buy;
        else if (cubeCreaterMode == CubeCreaterMode.Click)
            cubeCountLabel = cubeCreaterCubeCountLabel_Click;

        if (null != cubeCountLabel)
        {
            cubeCountLabel.text =
                "x" + DLUtils.ConvertIntToString(SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE);
        }

        bool active = SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE > 0;
        if (null != cubeCountLabel)
            cubeCountLabel.gameObject.SetActive(active);

        // The bounce plays only when the count is positive and both the label and the icon exist.
        if (active && null != cubeCountLabel && null != CubeCreaterIcon)
        {
            // DOKill stops a bounce that is still playing, so a quick run of count changes starts
            // a fresh pop from the current scale instead of leaving two tweens fighting over the
            // scale.
            cubeCountLabel.DOKill();
            cubeCountLabel.transform
                .DOScale(1.3f, 0.2f)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
            {
                cubeCountLabel.transform.DOScale(1.0f, 0.6f).SetEase(Ease.OutBounce);
            });

            CubeCreaterIcon.DOKill();
            CubeCreaterIcon
                .DOScale(1.3f, 0.2f)
                .SetEase(Ease.OutExpo)
                .OnComplete(() =>
                {
                    CubeCreaterIcon.DOScale(1.0f, 0.6f).SetEase(Ease.OutBounce);
                });
        }
    }

    /// <summary>
    /// Sets valueMax and the repeat count of the repeated renderer to the same number, so the bar
    /// draws one segment per required click; a maxValue of 10 gives 10 segments.
    /// </summary>
    public void SetCubeCreaterBarMaxValue(int maxValue)
    {
        cubeCreaterBar.valueMax = maxValue;
        cubeCreaterBar.GetComponent<EnergyBarToolkit.RepeatedRendererUGUI>().repeatCount = maxValue;
        // After a short delay the bar is forced back to a fixed width of 290, which makes its
        // segments redraw.
        DOVirtual.DelayedCall(0.1f, () =>
        {
            //重新刷新进度条内容
            cubeCreaterBar.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal, 290);
        });
    }

    /// <summary>
    /// Only pauses the shared loop. It does nothing if no Start has created the tween yet.
    /// </summary>
    public static void PauseAutoClickBuyCube()
    {
        if (null != cubeCreaterTween)
            cubeCreaterTween.Pause();
    }

    public static void ResumeAutoClickBuyCube()
    {
        if (null != cubeCreaterTween)
            cubeCreaterTween.Play();
    }

    /// <summary>
    /// Does nothing until the game has finished loading. The label is written before the countdown
    /// is lowered, so it shows the value at the start of the tick, formatted to one decimal place.
    /// </summary>
    private void CubeCreaterTimer()
    {
        if (!GameManager.Instance.GameIsLoadCompleted)
            return;
        if (cubeCreaterMode == CubeCreaterMode.Click)
        {
            // The countdown freezes, and the label keeps its value, while all three hold: stored
            // cubes are not allowed, the bar is full, and no unlocked merge cell is free. Any
            // other case counts down.
            if (!GameSettings.CAN_OVERAGE_CUBE_BY_CLICK && cubeCreaterBar.valueCurrent >= cubeCreaterBar.valueMax
                && GameManager.Instance.CubeManager.CountNormalCubes()
                >= GameManager.Instance.CubeManager.CountUnlockedMergeCell())
                cubeCreaterTimerLabel.text = cubeCreaterTimer.ToString("#0.0");
            else
            {
                cubeCreaterTimerLabel.text = cubeCreaterTimer.ToString("#0.0");
                cubeCreaterTimer -= cubeCreaterTimerFlushRate;
                if (cubeCreaterTimer <= 0)
                {
                    // When the countdown runs out it restarts from the interval minus the card
                    // bonus, given as a percentage. With an interval of 5 and a bonus of 20,
                    // addition is 0.2 and the next wait is 5 - 1 = 4 s. Whatever the countdown had
                    // gone below zero is dropped.
                    var addition = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeCreaterClickSpeed) / 100.0f;
                    cubeCreaterTimer =
                        GameSettings.CUBE_CREATER_AUTO_CLICK_INTERVAL
                        - GameSettings.CUBE_CREATER_AUTO_CLICK_INTERVAL * addition;
                    AddCubeCreaterProgress();
                }
            }
        }

        // In either mode, while stored cubes remain and a merge cell is free, at most one cube is
        // spawned per tick.
        if (SaveData.NUMBER_OF_OVERAGE_CUBE.VALUE > 0
            && GameManager.Instance.CubeManager.CountNormalCubes()
            < GameManager.Instance.CubeManager.CountUnlockedMergeCell())
            CreateNewCube();
    }

    /// <summary>
    /// Each AddListener here has a matching RemoveListener in OnDisable, using the same method
    /// group, so a disabled HUD receives no button or Messenger callbacks.
    /// </summary>
    private void OnEnable()
    {
        shopButton.OnClick.AddListener(ClickedShopButton);
        cardsButton.OnClick.AddListener(ClickedCardsButton);
        buyCubeButton.OnClick.AddListener(BuyCube_Listener);
        Messenger<uint, bool, uint>.AddListener(DLEvents.UI_ADD_GOLD, AddGold_Listener);
        Messenger<uint, bool, uint>.AddListener(DLEvents.UI_CUT_GOLD, CutGold_Listener);
        Messenger<CardsData.Data>.AddListener(DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP,
            GetNewCard_Listener);
        Messenger<bool>.AddListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON,
            SwitchBuyCubeButton);
        Messenger<UpgradeData.UpgradeDataType>.AddListener(DLEvents.UI_UPGRADES, OnUpgrades_Listener);
        Messenger<NewTipType>.AddListener(DLEvents.UI_NEW_TIP_SHOW, NewTipShow_Listener);
        Messenger<NewTipType>.AddListener(DLEvents.UI_NEW_TIP_HIDE, NewTipHide_Listener);
    }

    private void OnDisable()
    {
        shopButton.OnClick.RemoveListener(ClickedShopButton);
        cardsButton.OnClick.RemoveListener(ClickedCardsButton);
        buyCubeButton.OnClick.RemoveListener(BuyCube_Listener);
        Messenger<uint, bool, uint>.RemoveListener(DLEvents.UI_ADD_GOLD, AddGold_Listener);
        Messenger<uint, bool, uint>.RemoveListener(DLEvents.UI_CUT_GOLD, CutGold_Listener);
        Messenger<CardsData.Data>.RemoveListener(DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP,
            GetNewCard_Listener);
        Messenger<bool>.RemoveListener(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON,
            SwitchBuyCubeButton);
        Messenger<UpgradeData.UpgradeDataType>.RemoveListener(DLEvents.UI_UPGRADES, OnUpgrades_Listener);
        Messenger<NewTipType>.RemoveListener(DLEvents.UI_NEW_TIP_SHOW, NewTipShow_Listener);
        Messenger<NewTipType>.RemoveListener(DLEvents.UI_NEW_TIP_HIDE, NewTipHide_Listener);
    }

    /// <summary>
    /// Cards stay locked until at least one time leap has been made. Until then a click plays a
    /// shake and fade on the locked tip instead of opening the panel.
    /// </summary>
    private void ClickedCardsButton()
    {
        if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE < 1)
        {
            var canvasGroup = lockedTip.GetComponent<CanvasGroup>();

            // Killing both tweens first makes repeated clicks restart the warning instead of
            // stacking animations.
            lockedTip.DOKill();
            canvasGroup.DOKill();

            lockedTip.gameObject.SetActive(true);
            lockedTip.transform.localScale = Vector3.one;
            // SetUpdate(true) runs these tweens on unscaled time, so the warning still plays when
            // Time.timeScale is zero.
            lockedTip
                .DOShakeScale(0.6f, 0.4f, 12)
                .SetEase(Ease.OutExpo)
                .OnComplete(() => { lockedTip.DOScale(1, 0.1f); })
                .SetUpdate(true);

            // The tip fades in over 0.5 s, fades out over 2 s, and is deactivated only when the
            // fade-out completes.
            canvasGroup
                .DOFade(1.0f, 0.5f)
                .OnComplete(() =>
                {
                    canvasGroup
                        .DOFade(0.0f, 2.0f)
                        .SetEase(Ease.InExpo)
                        .SetUpdate(true)
                        .OnComplete(() =>
                        {
                            lockedTip.gameObject.SetActive(false);
                        });
                })
                .SetUpdate(true);

            return;
        }

        // Opening a panel means showing it and its label and hiding the other three panels and
        // their labels. ClickedShopButton follows the same pattern.
        UIManager.ShowUiElement("Cards", "MainWindow");
        UIManager.ShowUiElement("CardsLabel", "Others");
        UIManager.HideUiElement("Store", "MainWindow");
        UIManager.HideUiElement("TimeMachine", "MainWindow");
        UIManager.HideUiElement("Upgrades", "MainWindow");
        UIManager.HideUiElement("StoreLabel", "Others");
        UIManager.HideUiElement("TimeMachineLabel", "Others");
        UIManager.HideUiElement("UpgradesLabel", "Others");
    }

    private void ClickedShopButton()
    {
        UIManager.ShowUiElement("Store", "MainWindow");
        UIManager.ShowUiElement("StoreLabel", "Others");
        UIManager.HideUiElement("Cards", "MainWindow");
        UIManager.HideUiElement("TimeMachine", "MainWindow");
        UIManager.HideUiElement("Upgrades", "MainWindow");
        UIManager.HideUiElement("CardsLabel", "Others");
        UIManager.HideUiElement("TimeMachineLabel", "Others");
        UIManager.HideUiElement("UpgradesLabel", "Others");
    }

    /// <summary>
    /// The call that brings the bar up to valueMax only fills it; the next call spawns the cube. If
    /// stored cubes are not allowed and no merge cell is free, the bar stays full and only the
    /// spawn attempt runs.
    /// </summary>
    private void AddCubeCreaterProgress()
    {
        if (cubeCreaterBar.valueCurrent >= cubeCreaterBar.valueMax)
        {
            if (GameSettings.CAN_OVERAGE_CUBE_BY_CLICK
                || GameManager.Instance.CubeManager.CountNormalCubes()
                < GameManager.Instance.CubeManager.CountUnlockedMergeCell())
            {
                cubeCreaterBar.valueCurrent = cubeCreaterBar.valueMin;
                cubeCreaterEffect.Play();
                // When stored cubes are allowed, one is banked before the spawn attempt. If
                // CreateNewCube then succeeds it takes the cube back out (net 0); if the spawn is
                // refused, the cube stays stored and CubeCreaterTimer spends it later.
                if (GameSettings.CAN_OVERAGE_CUBE_BY_CLICK)
                    ModifyOverageCube(1);
            }

            CreateNewCube();
        }
        else
            cubeCreaterBar.valueCurrent += 1;
    }

    /// <summary>
    /// In Buy mode the price follows the CubeCrater upgrade level, and gold is checked here before
    /// any spawn. In Click mode a button press counts as one automatic click.
    /// </summary>
    private void BuyCube_Listener()
    {
        if (cubeCreaterMode == CubeCreaterMode.Buy)
        {
            uint price = GameSettings.BUY_CUBE_PRICE(SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater));
            if (SaveData.GOLD.GetGold() >= price)
                CreateNewCube();
            else
            {
                //震动提示金币数量文字
                currentGoldContainer.DOKill();
                // When gold is short, the gold label flashes red for 0.5 s and then turns back to
                // white over 0.3 s, while its container jumps to 1.4 scale in 0.05 s and bounces
                // back over 0.7 s.
                currentGoldValueLabel.DOKill();

                currentGoldValueLabel.DOColor(Color.red, 0.5f).OnComplete(
                    () =>
                    {
                        currentGoldValueLabel.DOColor(Color.white, 0.3f);
                    });

                currentGoldContainer
                    .DOScale(Vector3.one * 1.4f, 0.05f)
                    .SetEase(Ease.OutExpo)
                    .OnComplete(() =>
                    {
                        currentGoldContainer.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBounce);
                    });
            }
        }
        else if (cubeCreaterMode == CubeCreaterMode.Click)
        {
            AddCubeCreaterProgress();
        }
    }

    /// <summary>
    /// A spawn is refused when buying is turned off, when the cube limit is on and two or more
    /// normal cubes already exist, or while the ashcan container holds any child.
    /// </summary>
    private void CreateNewCube()
    {
        var cubeMgr = GameManager.Instance.CubeManager;
        if (!cubeMgr.EnableBuyCubes)
            return;
        if (cubeMgr.LimitCubeNum && cubeMgr.CountNormalCubes() >= 2)
            return;
        if (cubeMgr.AshcanContainer.transform.childCount > 0)
            return;

        // The new cube's level comes from the CubeCrater upgrade level. A null or destroyed result
        // counts as a failed spawn, and nothing after this line runs for it.
        Cube newCube = cubeMgr.AddCube(
            SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater),
            false, CubeSetting.ColorType.yellow);
        if (newCube)
        {
            // Every successful spawn lowers the stored count, whichever caller asked for the cube.
            ModifyOverageCube(-1);
            Messenger<Cube, int>.Broadcast("add-cube", newCube, cubeMgr.CountNormalCubes());
            // In Buy mode every successful spawn is charged here, including spawns from stored
            // cubes during CubeCreaterTimer. The price is worked out again from the current
            // upgrade level, and the analytics call records the amount spent and the remaining
            // gold.
            if (cubeCreaterMode == CubeCreaterMode.Buy)
            {
                uint price =
                    GameSettings.BUY_CUBE_PRICE(SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater));
                SaveData.GOLD.CutGold(price, false);
                brivario.sdk.AnalyticsHelper.TrackConsumeCoin("金币", "购买方块", (int) price, SaveData.GOLD.GetGold());
            }
            // Keeps a running total of spawned cubes in saved data and broadcasts the new total.
            int totalBuy = SaveData.GetInt(SaveData.KEY_COUNT_BUY_CUBE, 0) + 1;
            SaveData.SetInt(SaveData.KEY_COUNT_BUY_CUBE, totalBuy);
            Messenger<string, int>.Broadcast("game-event-0", "buycube", totalBuy);
        }
    }

    /// <summary>
    /// The fade-in time depends on how faded the tip already is: from alpha 0 it takes 0.4 s, from
    /// 0.75 only 0.1 s. A tip that is already showing therefore snaps back quickly, then fades out
    /// over 3 s.
    /// </summary>
    private void AddGold_Listener(uint goldValue, bool showTip, uint total)
    {
        if (showTip)
        {
            getGoldLabel.text = "+" + DLUtils.ConvertIntToString(goldValue);
            var canvasGroup = getGoldTip.GetComponent<CanvasGroup>();

            getGoldTip.DOKill();
            getGoldTip.transform.localScale = Vector3.one;
            getGoldTip
                .DOShakeScale(0.6f, 0.4f, 12)
                .SetEase(Ease.OutExpo)
                .OnComplete(() => { getGoldTip.DOScale(1, 0.1f); })
                .SetUpdate(true);

            canvasGroup.DOKill();
            canvasGroup
                .DOFade(1.0f, (1 - canvasGroup.alpha) * 0.4f)
                .OnComplete(() =>
                {
                    canvasGroup
                        .DOFade(0.0f, 3.0f)
                        .SetEase(Ease.InExpo)
                        .SetUpdate(true);
                })
                .SetUpdate(true);

            UIManager.PlaySound("GetCoin");
        }

        // The gold label and the upgrade badge are refreshed even when no tip is shown, because
        // the change in gold can alter which upgrades can be afforded.
        FlushGoldLabel();
        CheckUpgradeNewTip();
    }

    /// <summary>
    /// Works like AddGold_Listener, but shows the amount tinted, with a minus sign, and plays no
    /// sound.
    /// </summary>
    private void CutGold_Listener(uint goldValue, bool showTip, uint total)
    {
        if (showTip)
        {
            getGoldLabel.text = "<color=#FF6060>-" + DLUtils.ConvertIntToString(goldValue) + "</color>";
            var canvasGroup = getGoldTip.GetComponent<CanvasGroup>();

            getGoldTip.DOKill();
            getGoldTip.transform.localScale = Vector3.one;
            getGoldTip
                .DOShakeScale(0.6f, 0.4f, 12)
                .SetEase(Ease.OutExpo)
                .OnComplete(() => { getGoldTip.DOScale(1, 0.1f); })
                .SetUpdate(true);

            canvasGroup.DOKill();
            canvasGroup
                .DOFade(1.0f, (1 - canvasGroup.alpha) * 0.4f)
                .OnComplete(() =>
                {
                    canvasGroup
                        .DOFade(0.0f, 3.0f)
                        .SetEase(Ease.InExpo)
                        .SetUpdate(true);
                })
                .SetUpdate(true);
        }

        FlushGoldLabel();
        CheckUpgradeNewTip();
    }

    private void FlushGoldLabel()
    {
        currentGoldValueLabel.text = DLUtils.ConvertIntToString(SaveData.GOLD.GetGold());
    }

    /// <summary>
    /// Shows the price for the current upgrade level, and shows the level itself on the label of
    /// the active mode.
    /// </summary>
    private void FlushBuyCubePriceLabel()
    {
        uint price = GameSettings.BUY_CUBE_PRICE(SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater));
        buyCubePriceLabel.text = DLUtils.ConvertIntToString(price);

        TextMeshProUGUI label = null;
        if (cubeCreaterMode == CubeCreaterMode.Buy)
            label = buyCubeLevelLabel_Buy;
        else if (cubeCreaterMode == CubeCreaterMode.Click)
            label = buyCubeLevelLabel_Click;
        if (null != label)
            label.text = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater).ToString();
    }

    /// <summary>
    /// Only CubeCrater upgrades matter here. The bar maximum is set again with the same constant,
    /// which also triggers the delayed bar redraw.
    /// </summary>
    private void OnUpgrades_Listener(UpgradeData.UpgradeDataType type)
    {
        if (type == UpgradeData.UpgradeDataType.CubeCrater)
        {
            FlushBuyCubePriceLabel();
            SetCubeCreaterBarMaxValue(GameSettings.CUBE_CREATER_NEED_CLICK_AMOUNT);
        }
    }

    /// <summary>
    /// Passing true brings the buy button back and hides the close button; passing false does the
    /// reverse. Whether each button can be clicked changes at once, but the visible swap waits
    /// until the outgoing button has shrunk to 0.6 scale in 0.2 s.
    /// </summary>
    private void SwitchBuyCubeButton(bool value)
    {
        buyCubeButton.Interactable = value;
        mainWindowCloseButton.Interactable = !value;

        // Killing both buttons' tweens stops a quick back-and-forth from leaving an old shrink or
        // grow running on the wrong button.
        mainWindowCloseButton.RectTransform.DOKill();
        buyCubeButton.RectTransform.DOKill();

        if (value)
        {
            mainWindowCloseButton.RectTransform
                .DOScale(Vector3.one * 0.6f, 0.2f)
                .SetEase(Ease.InExpo)
                .OnComplete(() =>
                {
                    mainWindowCloseButton.gameObject.SetActive(false);
                    buyCubeButton.gameObject.SetActive(true);
                    buyCubeButton.RectTransform.localScale = Vector3.one * 0.6f;
                    // The incoming button grows from 0.6 to full size over 0.8 s with an elastic
                    // ease, on unscaled time.
                    buyCubeButton.RectTransform
                        .DOScale(Vector3.one, 0.8f)
                        .SetEase(Ease.OutElastic, 0.2f)
                        .SetUpdate(true);

                    //重新刷新进度条内容
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        cubeCreaterBar.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                            RectTransform.Axis.Horizontal, 290);
                    });
                }).SetUpdate(true);
        }
        else
        {
            buyCubeButton.RectTransform
                .DOScale(Vector3.one * 0.6f, 0.2f)
                .SetEase(Ease.InExpo)
                .OnComplete(() =>
                {
                    buyCubeButton.gameObject.SetActive(false);
                    mainWindowCloseButton.gameObject.SetActive(true);
                    mainWindowCloseButton.RectTransform.localScale = Vector3.one * 0.6f;
                    mainWindowCloseButton.RectTransform
                        .DOScale(Vector3.one, 0.8f)
                        .SetEase(Ease.OutElastic, 0.2f)
                        .SetUpdate(true);
                }).SetUpdate(true);
        }
    }

    /// <summary>
    /// Plays the same shake-and-fade pop-up as the gold tip, then checks the time machine badge
    /// again and plays the card sound.
    /// </summary>
    private void GetNewCard_Listener(CardsData.Data cardData)
    {
        var canvasGroup = getCardTip.GetComponent<CanvasGroup>();

        getCardTip.DOKill();
        getCardTip.transform.localScale = Vector3.one;
        getCardTip
            .DOShakeScale(0.6f, 0.4f, 12)
            .SetEase(Ease.OutExpo)
            .OnComplete(() => { getCardTip.DOScale(1, 0.1f); })
            .SetUpdate(true);

        canvasGroup.DOKill();
        canvasGroup
            .DOFade(1.0f, (1 - canvasGroup.alpha) * 0.4f)
            .OnComplete(() =>
            {
                canvasGroup
                    .DOFade(0.0f, 3.0f)
                    .SetEase(Ease.InExpo)
                    .SetUpdate(true);
            })
            .SetUpdate(true);

        CheckTimeMachineNewTip();
        UIManager.PlaySound("GetCard");
    }

    /// <summary>
    /// NewTimeMachine does not force its badge on; it checks the mission condition again instead,
    /// so the badge only appears when a leap is actually due.
    /// </summary>
    private void NewTipShow_Listener(NewTipType type)
    {
        switch (type)
        {
            case NewTipType.NewUpgrades:
                DoNewTipAnimation(newTip_Upgrades);
                break;
            case NewTipType.NewCards:
                DoNewTipAnimation(newTip_Cards);
                break;
            case NewTipType.NewTimeMachine:
                CheckTimeMachineNewTip();
                break;
            case NewTipType.NewStore:
                DoNewTipAnimation(newTip_Store);
                break;
        }
    }

    private void NewTipHide_Listener(NewTipType type)
    {
        switch (type)
        {
            case NewTipType.NewUpgrades:
                KillNewTipAnimation(newTip_Upgrades);
                break;
            case NewTipType.NewCards:
                KillNewTipAnimation(newTip_Cards);
                break;
            case NewTipType.NewTimeMachine:
                KillNewTipAnimation(newTip_TimeMachine);
                break;
            case NewTipType.NewStore:
                KillNewTipAnimation(newTip_Store);
                break;
        }
    }

    /// <summary>
    /// Does nothing when the badge is not active in the hierarchy. Otherwise it stops the sway and
    /// puts the rotation back to zero, so the next show starts upright.
    /// </summary>
    public static void KillNewTipAnimation(RectTransform t)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        
        t.DOKill();
        t.localRotation = Quaternion.Euler(Vector3.zero);
        t.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing if the badge is already active, so repeated show calls don't restart the sway.
    /// </summary>
    public static void DoNewTipAnimation(RectTransform t)
    {
        if (t.gameObject.activeInHierarchy)
            return;
        
        t.gameObject.SetActive(true);

        //旋转动画
        t.DOKill();
        // A 20° punch around Z over 2.2 s with 5 vibrations, repeated forever as a yoyo on
        // unscaled time, makes the badge sway until KillNewTipAnimation stops it.
        t.DOPunchRotation(new Vector3(0, 0, 20), 2.2f, 5)
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo)
            .SetUpdate(true);
    }

    /// <summary>
    /// The badge shows when current gold covers the price of at least one available upgrade. A type
    /// is available when its enum value is at most the unlocked cube count plus one, so with 2
    /// unlocked cubes, types with values up to 3 are checked.
    /// </summary>
    private void CheckUpgradeNewTip()
    {
        bool allCanNotBuildUpgrade = true;
        UpgradeData.UpgradeDataType[] types = System.Enum.GetValues(typeof(UpgradeData.UpgradeDataType))
            as UpgradeData.UpgradeDataType[];
        // The loop stops at the first upgrade that can be afforded; one is enough to show the
        // badge.
        foreach (var t in types)
        {
            if (SaveData.UNLOCKED_CUBE.VALUE + 1 < (int)t)
                continue;

            uint price = GameSettings.UPGRADE_PRICE(t);
            if (SaveData.GOLD.GetGold() >= price)
            {
                allCanNotBuildUpgrade = false;
                break;
            }
        }

        if (allCanNotBuildUpgrade)
            KillNewTipAnimation(newTip_Upgrades);
        else
            DoNewTipAnimation(newTip_Upgrades);
    }

    /// <summary>
    /// The badge shows only when the mission level is strictly above the level needed for the next
    /// leap. If 10 is needed, it appears at 11 but not at 10.
    /// </summary>
    private void CheckTimeMachineNewTip()
    {
        int needMissionLevel = GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
        if (SaveData.MISSION_LEVEL.VALUE > needMissionLevel)
            DoNewTipAnimation(newTip_TimeMachine);
        else
            KillNewTipAnimation(newTip_TimeMachine);
    }
}
