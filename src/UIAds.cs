using System;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rewarded-ad boosts and the UFO reward. The speed x2 and auto merge toggles switch their
/// boost while it has time left and open its panel when it has none; the attack x2 and coin x2
/// buttons open their panel. A panel's watch button shows a rewarded ad, and only a completed ad
/// adds the boost's bonus time. This object stays active while the buttons are hidden, because the
/// UFO is handled here too.
/// </summary>
public class UIAds : DLSingleton<UIAds>
{
    /// <summary>
    /// Panel names sent with the panel events and watch button names sent with "button-clcked",
    /// indexed by AdsManager.AdsType SpeedX2, AutoMerge, AttackX2, CoinX2.
    /// </summary>
    static readonly string[] PANEL_NAMES = { "speedx2-panel", "automerge", "attackx2-panel", "coinx2-panel" };
    static readonly string[] WATCH_BUTTON_NAMES = { "watchads-speed", "watchads-automerge", "watchads-attack", "watchads-coin" };

    [SerializeField]
    Toggle speedX2Toggle;
    [SerializeField]
    Toggle autoMergeToggle;
    [SerializeField]
    Button attackX2Button;
    [SerializeField]
    Button coinX2Button;

    [SerializeField]
    Text speedX2TimeText;
    [SerializeField]
    Text autoMergeTimeText;
    [SerializeField]
    Text attackX2TimeText;
    [SerializeField]
    Text coinX2TimeText;

    [SerializeField]
    GameObject speedX2Finger;
    [SerializeField]
    GameObject autoMergeFinger;
    [SerializeField]
    GameObject attackX2Finger;
    [SerializeField]
    GameObject coinX2Finger;

    [SerializeField]
    UIElement speedX2Panel;
    [SerializeField]
    UIElement autoMergePanel;
    [SerializeField]
    UIElement attackX2Panel;
    [SerializeField]
    UIElement coinX2Panel;

    [SerializeField]
    Button speedX2WatchButton;
    [SerializeField]
    Button autoMergeWatchButton;
    [SerializeField]
    Button attackX2WatchButton;
    [SerializeField]
    Button coinX2WatchButton;

    [SerializeField]
    Button speedX2CloseButton;
    [SerializeField]
    Button autoMergeCloseButton;
    [SerializeField]
    Button attackX2CloseButton;
    [SerializeField]
    Button coinX2CloseButton;

    [SerializeField]
    UIElement ufoWindow;
    [SerializeField]
    Text ufoRewardText;
    [SerializeField]
    Button ufoCollectButton;
    [SerializeField]
    Button ufoWatchButton;
    [SerializeField]
    Button ufoCloseButton;

    Text[] timeTexts;
    GameObject[] fingers;
    UIElement[] panels;

    bool godFingersEnabled;
    AdsManager.AdsType ufoAdType;

    protected override void Awake()
    {
        base.Awake();

        timeTexts = new Text[] { speedX2TimeText, autoMergeTimeText, attackX2TimeText, coinX2TimeText };
        fingers = new GameObject[] { speedX2Finger, autoMergeFinger, attackX2Finger, coinX2Finger };
        panels = new UIElement[] { speedX2Panel, autoMergePanel, attackX2Panel, coinX2Panel };
        Button[] watchButtons = { speedX2WatchButton, autoMergeWatchButton, attackX2WatchButton, coinX2WatchButton };
        Button[] closeButtons = { speedX2CloseButton, autoMergeCloseButton, attackX2CloseButton, coinX2CloseButton };
        for (int i = 0; i < panels.Length; i++)
        {
            var type = (AdsManager.AdsType)i;
            watchButtons[i].onClick.AddListener(() => OnClickedWatchButton(type));
            closeButtons[i].onClick.AddListener(() => ClosePanel(type));
            fingers[i].SetActive(false);
            RefreshTime(type);
        }

        // The toggles show the saved switches before they are listened to, so this changes nothing.
        speedX2Toggle.isOn = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE;
        autoMergeToggle.isOn = SaveData.AUTO_MERGE_SWITCH.VALUE;
        speedX2Toggle.onValueChanged.AddListener(OnSpeedX2ToggleChanged);
        autoMergeToggle.onValueChanged.AddListener(OnAutoMergeToggleChanged);
        attackX2Button.onClick.AddListener(() => OpenPanel(AdsManager.AdsType.AttackX2));
        coinX2Button.onClick.AddListener(() => OpenPanel(AdsManager.AdsType.CoinX2));

        ufoCollectButton.onClick.AddListener(OnClickedUFOCollectButton);
        ufoWatchButton.onClick.AddListener(OnClickedUFOWatchButton);
        ufoCloseButton.onClick.AddListener(CloseUFOWindow);
    }

    void OnEnable()
    {
        Messenger<AdsManager.AdsType, bool>.AddListener(DLEvents.UI_ADS_TIME_OVER, AdsTimeOver_Listener);
    }

    void OnDisable()
    {
        Messenger<AdsManager.AdsType, bool>.RemoveListener(DLEvents.UI_ADS_TIME_OVER, AdsTimeOver_Listener);
    }

    /// <summary>
    /// The pointing hints show on the boosts that have no time left.
    /// </summary>
    public void EnableGodFingers(bool enable)
    {
        godFingersEnabled = enable;
        for (int i = 0; i < fingers.Length; i++)
        {
            fingers[i].SetActive(enable && GetBoostTime((AdsManager.AdsType)i) <= 0);
        }
    }

    /// <summary>
    /// AdsManager ticks this every second while a boost runs, and now and then once it is over.
    /// </summary>
    void AdsTimeOver_Listener(AdsManager.AdsType type, bool over)
    {
        RefreshTime(type);
        fingers[(int)type].SetActive(godFingersEnabled && over);
        if (over)
        {
            // A switch left on without time is turned off, which also restores the game speed.
            if (AdsManager.AdsType.SpeedX2 == type)
            {
                speedX2Toggle.isOn = false;
            }
            else if (AdsManager.AdsType.AutoMerge == type)
            {
                autoMergeToggle.isOn = false;
            }
        }
    }

    void OnSpeedX2ToggleChanged(bool isOn)
    {
        if (isOn == SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE)
        {
            return;
        }
        if (isOn && SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE <= 0)
        {
            speedX2Toggle.isOn = false;
            OpenPanel(AdsManager.AdsType.SpeedX2);
            return;
        }
        SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE = isOn;
        if (isOn)
        {
            CountGameEvent(SaveData.KEY_ACTIVE_SPEEDX2, "active-speedx2");
        }
    }

    void OnAutoMergeToggleChanged(bool isOn)
    {
        if (isOn == SaveData.AUTO_MERGE_SWITCH.VALUE)
        {
            return;
        }
        // Premium players merge automatically without ad time.
        if (isOn && SaveData.ADS_AUTO_MERGE_TIME.VALUE <= 0 && !SaveData.IS_PREMIUM_USER.VALUE)
        {
            autoMergeToggle.isOn = false;
            OpenPanel(AdsManager.AdsType.AutoMerge);
            return;
        }
        SaveData.AUTO_MERGE_SWITCH.VALUE = isOn;
        if (isOn)
        {
            CountGameEvent(SaveData.KEY_ACTIVE_AUTOMERGE, "active-automerge");
        }
    }

    static void CountGameEvent(string key, string eventName)
    {
        int count = SaveData.GetInt(key, 0) + 1;
        SaveData.SetInt(key, count);
        Messenger<string, int>.Broadcast("game-event-0", eventName, count);
    }

    /// <summary>
    /// The window sent with the panel events is this object, which holds the panels.
    /// </summary>
    void OpenPanel(AdsManager.AdsType type)
    {
        UIElement panel = panels[(int)type];
        if (panel.isVisible)
        {
            return;
        }
        Messenger<string, GameObject>.Broadcast("panel-will-open", PANEL_NAMES[(int)type], gameObject);
        panel.Show();
        Messenger<string, GameObject>.Broadcast("panel-opened", PANEL_NAMES[(int)type], gameObject);
    }

    void ClosePanel(AdsManager.AdsType type)
    {
        UIElement panel = panels[(int)type];
        if (!panel.isVisible)
        {
            return;
        }
        Messenger<string, GameObject>.Broadcast("panel-will-close", PANEL_NAMES[(int)type], gameObject);
        panel.Hide();
        Messenger<string, GameObject>.Broadcast("panel-closed", PANEL_NAMES[(int)type], gameObject);
    }

    void OnClickedWatchButton(AdsManager.AdsType type)
    {
        Messenger<string>.Broadcast("button-clcked", WATCH_BUTTON_NAMES[(int)type]);
        // The boost type travels as the ad's pid and comes back to the callback.
        AdsManager.SHOW_REWARD_VIDEO(type.ToString(), OnBoostVideoFinished);
    }

    void OnBoostVideoFinished(string pid)
    {
        AddBoostTime((AdsManager.AdsType)Enum.Parse(typeof(AdsManager.AdsType), pid));
    }

    static int GetBoostTime(AdsManager.AdsType type)
    {
        switch (type)
        {
            case AdsManager.AdsType.SpeedX2:
                return SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE;
            case AdsManager.AdsType.AutoMerge:
                return SaveData.ADS_AUTO_MERGE_TIME.VALUE;
            case AdsManager.AdsType.AttackX2:
                return SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE;
            default:
                return SaveData.ADS_DOUBLE_COIN_TIME.VALUE;
        }
    }

    /// <summary>
    /// AdsManager turns the boost on at its next tick once there is time.
    /// </summary>
    void AddBoostTime(AdsManager.AdsType type)
    {
        var ads = DLSingleton<AdsManager>.Instance;
        switch (type)
        {
            case AdsManager.AdsType.SpeedX2:
                SaveData.ADS_DOUBLE_GAME_SPEED_TIME.VALUE += ads.ads_double_game_speed_bonus_time;
                break;
            case AdsManager.AdsType.AutoMerge:
                SaveData.ADS_AUTO_MERGE_TIME.VALUE += ads.ads_auto_merge_bonus_time;
                break;
            case AdsManager.AdsType.AttackX2:
                SaveData.ADS_DOUBLE_ATTACK_TIME.VALUE += ads.ads_double_attack_bonus_time;
                break;
            case AdsManager.AdsType.CoinX2:
                SaveData.ADS_DOUBLE_COIN_TIME.VALUE += ads.ads_double_coin_bonus_time;
                break;
        }
        RefreshTime(type);
    }

    void RefreshTime(AdsManager.AdsType type)
    {
        int seconds = GetBoostTime(type);
        Text timeText = timeTexts[(int)type];
        timeText.text = DLUtils.FormatTime_HH_MM_SS(seconds);
        timeText.gameObject.SetActive(seconds > 0);
    }

    //---- UFO

    /// <summary>
    /// The finger tapped the flying UFO: it is counted and removed, and the UFO window offers its
    /// reward, to collect at once from a free UFO, otherwise after a rewarded ad.
    /// </summary>
    public void OnUFOClicked()
    {
        var ads = DLSingleton<AdsManager>.Instance;
        ufoAdType = ads.CurrentUFOAdType;
        bool free = ads.FreeUFO;
        ads.DestroyUFO();

        CountGameEvent(SaveData.KEY_CLICK_UFO, "clickufo");

        ufoRewardText.text = GetUFORewardText();
        ufoCollectButton.gameObject.SetActive(free);
        ufoWatchButton.gameObject.SetActive(!free);
        ufoWindow.Show();
    }

    string GetUFORewardText()
    {
        var ads = DLSingleton<AdsManager>.Instance;
        switch (ufoAdType)
        {
            case AdsManager.AdsType.Coin:
                return "+" + DLUtils.ConvertIntToString(ads.shop_coin_bonus_pre_ads);
            case AdsManager.AdsType.Gem:
                return "+" + DLUtils.ConvertIntToString(ads.shop_gem_bonus_pre_ads);
            case AdsManager.AdsType.AttackX2:
                return "+" + DLUtils.FormatTime_HH_MM_SS(ads.ads_double_attack_bonus_time);
            case AdsManager.AdsType.CoinX2:
                return "+" + DLUtils.FormatTime_HH_MM_SS(ads.ads_double_coin_bonus_time);
            default:
                return "";
        }
    }

    void OnClickedUFOCollectButton()
    {
        CloseUFOWindow();
        PayUFOReward();
    }

    void OnClickedUFOWatchButton()
    {
        AdsManager.SHOW_REWARD_VIDEO("ufo", delegate
        {
            CloseUFOWindow();
            PayUFOReward();
        });
    }

    void CloseUFOWindow()
    {
        ufoWindow.Hide();
    }

    void PayUFOReward()
    {
        var ads = DLSingleton<AdsManager>.Instance;
        switch (ufoAdType)
        {
            case AdsManager.AdsType.Coin:
                SaveData.GOLD.AddGold((uint)ads.shop_coin_bonus_pre_ads, true);
                break;
            case AdsManager.AdsType.Gem:
                int gem = SaveData.GEM.VALUE + ads.shop_gem_bonus_pre_ads;
                SaveData.GEM.VALUE = gem;
                Messenger<int>.Broadcast("g-add-gem", ads.shop_gem_bonus_pre_ads);
                Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, ads.shop_gem_bonus_pre_ads, gem);
                break;
            case AdsManager.AdsType.Card:
                // The new-cards window saves and credits the cards.
                var cards = GameSettings.DROP_CARD(adsProduct: true);
                if (cards.Count > 0)
                {
                    UICaller.SHOW_GET_NEW_CARD_UI(cards);
                }
                break;
            default:
                AddBoostTime(ufoAdType);
                break;
        }
    }
}
