/*
 * Drives the seven-day check-in panel from the DailySignController singleton and the
 * DailySignupData rules. OnEnable wires the buttons and the controller event, and RefreshView
 * redraws every day card from the controller's current day and sign states. A check-in click signs
 * up and pays that day's bonus, chosen by the returned delta. It also opens a three-way choice for
 * the next day's bonus, and picking one stores it through SetBonusOption and closes the choice.
 * The checkedIn and currCheckinDate fields keep that choice open only while the controller's date
 * stays on the check-in day.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.Utilities;
using DG.Tweening;
using brivario.sdk;

public class UIDailyCheckin : MonoBehaviour
{
    public Transform daysContainer;
    public Button btnCheckin;
    public Transform bonusOptView;
    public Transform bonusOptItemsContainer;
    public Button btnOpt1;
    public Button btnOpt2;
    public Button btnOpt3;
    public Button btnConfirmNotify;
    public Button btnCancelNotify;

    /// <summary>
    /// Set to -1 on enable and holds the 1-based option picked in ChooseBonus afterwards.
    /// </summary>
    private int nextDayBonusOpt = -1;
    /// <summary>
    /// Date of the last successful check-in, compared by calendar day in OnDailyCheckEvent.
    /// </summary>
    private DateTime currCheckinDate = DateTime.Now;
    /// <summary>
    /// True from a successful check-in until an option is picked, the panel is re-enabled, or the
    /// date changes.
    /// </summary>
    private bool checkedIn;

    void Awake()
    {
    }

    /// <summary>
    /// Resets the pending choice each time the panel is shown, so a choice left open when it was
    /// last hidden is dropped. Every listener added here is removed one for one in OnDisable, which
    /// keeps repeated enable cycles from stacking handlers.
    /// </summary>
    void OnEnable()
    {
        checkedIn = false;
        nextDayBonusOpt = -1;
        btnCheckin.onClick.AddListener(OnCheckClick);
        btnOpt1.onClick.AddListener(OnChooseBonus1);
        btnOpt2.onClick.AddListener(OnChooseBonus2);
        btnOpt3.onClick.AddListener(OnChooseBonus3);

        btnConfirmNotify.onClick.AddListener(OnConfirmNotify);
        btnCancelNotify.onClick.AddListener(OnCancelNotify);

        DLSingleton<DailySignController>.Instance.SubscribeEvent(OnDailyCheckEvent);
        // The choice view starts hidden and only a successful check-in opens it.
        bonusOptView.gameObject.SetActive(false);
        RefreshView();
    }

    void OnDisable()
    {
        btnCheckin.onClick.RemoveListener(OnCheckClick);
        btnOpt1.onClick.RemoveListener(OnChooseBonus1);
        btnOpt2.onClick.RemoveListener(OnChooseBonus2);
        btnOpt3.onClick.RemoveListener(OnChooseBonus3);

        btnConfirmNotify.onClick.RemoveListener(OnConfirmNotify);
        btnCancelNotify.onClick.RemoveListener(OnCancelNotify);

        DLSingleton<DailySignController>.Instance.UnsubscribeEvent(OnDailyCheckEvent);
    }

    void RefreshView()
    {
        bool readyToCheckin = DLSingleton<DailySignController>.Instance.ReadyToSignup();
        // The button state is set before the layout checks below, so it still updates when the day
        // cards cannot be drawn.
        btnCheckin.interactable = readyToCheckin;

        var allDayItems = new List<DailyCheckInItem>();
        var count = daysContainer.childCount;
        if (count < 7)
            return;

        for(var i=0;i<count;i++)
        {
            var dayItem = daysContainer.GetChild(i).GetComponent<DailyCheckInItem>();
            if (null != dayItem)
                allDayItems.Add(dayItem);
        }

        // Only DailyCheckInItem children count, and with anything other than exactly seven of them
        // the cards are left untouched.
        if (allDayItems.Count != 7)
            return;

        var signupDay = DLSingleton<DailySignController>.Instance.GetSignupDay();
        // The state of the current sign-up day decides below whether the next day's card becomes a
        // tomorrow preview.
        var lastCheckState = DLSingleton<DailySignController>.Instance.GetSignState(signupDay);
        
        for (var i = 0; i < 7; i++)
        {
            var dayItem = allDayItems[i];
            var currDay = i + 1;

            var bonus = DLSingleton<DailySignController>.Instance.GetBonusOfDay(currDay);
            if (null != bonus)                        
                dayItem.SetBonus(bonus);

            dayItem.tomorrowHolder.gameObject.SetActive(false);
            dayItem.titleNormal.gameObject.SetActive(true);
            dayItem.titleNormal.text = string.Format(ScriptLocalization.CheckInDay, currDay);

            // Days up to the current one show their bonus and a mark. Today gets no mark while
            // still Ready, Missed days get the missed mark, and all other days get the normal
            // mark.
            if (currDay <= signupDay)
            {
                dayItem.UnsetDayIcon();
                var checkState = DLSingleton<DailySignController>.Instance.GetSignState(currDay);
                if( currDay == signupDay && DailySignController.SignState.Ready == checkState)
                {
                    dayItem.checkMark.gameObject.SetActive(false);
                }
                else
                {
                    dayItem.checkMark.gameObject.SetActive(true);
                    // reset mark
                    if (DailySignController.SignState.Missed == checkState)
                    {
                        dayItem.checkMarkNormal.gameObject.SetActive(false);
                        dayItem.checkMarkMissed.gameObject.SetActive(true);
                    }
                    else
                    {
                        dayItem.checkMarkNormal.gameObject.SetActive(true);
                        dayItem.checkMarkMissed.gameObject.SetActive(false);
                    }
                }

            }
            else
            {
                // Later days hide their bonus behind the rule's icon and a generic description.
                dayItem.checkMark.gameObject.SetActive(false);
                var rule = GlobalConfig<DailySignupData>.Instance.Rules[i];
                dayItem.SetDayIcon(rule.icon);
                dayItem.HideBonusContent();

                dayItem.cardDesc.gameObject.SetActive(true);
                dayItem.cardDesc.text = ScriptLocalization.CheckInBonusDesc;
            }

            // 今天是checked，给明天一个奖励展示
            if (DailySignController.SignState.Checked == lastCheckState && (signupDay % 7) + 1 == currDay )
            {
                // Runs after the branches above and overrides them for the day after a checked-in
                // current day. The modulo wraps, so signupDay 3 previews day 4 and signupDay 7
                // previews day 1.
                dayItem.UnsetDayIcon();
                dayItem.SetBonus(bonus);

                dayItem.titleNormal.gameObject.SetActive(false);
                dayItem.tomorrowHolder.gameObject.SetActive(true);
                dayItem.checkMark.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The view is activated before the item checks, so with anything other than exactly three
    /// DailyCheckInItem children it opens without filling the options. Bonus i of the next day's
    /// rule goes onto option i, and each option's title row and check mark are hidden until
    /// ChooseBonus marks one.
    /// </summary>
    void ShowBonusChoice( int currDay)
    {
        bonusOptView.gameObject.SetActive(true);
        // currDay 7 gives tomorrow 1 and rule index 0, while currDay 2 gives tomorrow 3 and rule
        // index 2.
        var tomorrow = (currDay % 7) + 1;
        var rule = GlobalConfig<DailySignupData>.Instance.Rules[tomorrow-1];
        var bonuses = new DailySignBonus[] { rule.bonus1, rule.bonus2, rule.bonus3 };
        var allDayItems = new List<DailyCheckInItem>();
        var count = bonusOptItemsContainer.childCount;
        if (count < 3)
            return;

        for (var i = 0; i < count; i++)
        {
            var dayItem = bonusOptItemsContainer.GetChild(i).GetComponent<DailyCheckInItem>();
            if (null != dayItem)
                allDayItems.Add(dayItem);
        }

        if (allDayItems.Count != 3)
            return;

        for (var i = 0; i < 3; i++)
        {
            var bonus = bonuses[i];
            var dayItem = allDayItems[i];
            dayItem.SetBonus(bonus);
            dayItem.titleNormal.transform.parent.gameObject.SetActive(false);
            dayItem.checkMark.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The day is read before Signup is called, and that value drives both the next-day choice and
    /// the reward rule. Only a return of 0 counts as a successful check-in.
    /// </summary>
    void OnCheckClick()
    {
        int delta;
        int today = DLSingleton<DailySignController>.Instance.GetSignupDay();
        int ret = DLSingleton<DailySignController>.Instance.Signup(out delta);
        if( ret == 0)
        {
            checkedIn = true;
            // Recorded so OnDailyCheckEvent can close the choice once the controller's date moves
            // to another day.
            currCheckinDate = DLSingleton<DailySignController>.Instance.GetDate();
            DLSingleton<DailySignController>.Instance.FlushState();
            DLSingleton<DailySignController>.Instance.NotifyChanges();
            ShowBonusChoice(today);
           
            // reward
            var rule = GlobalConfig<DailySignupData>.Instance.Rules[today-1];
            DailySignBonus bonus = null;
            // delta picks which of the day's three bonuses is paid. 2 gives bonus2, 3 gives
            // bonus3, and any other value falls back to bonus1.
            switch (delta)
            {
                case 2:
                    bonus = rule.bonus2;
                    break;
                case 3:
                    bonus = rule.bonus3;
                    break;
                default:
                    bonus = rule.bonus1;
                    break;
            }

            if (null != bonus)
            {
                // Bonus types other than Gem and Card pay nothing here.
                switch (bonus.bonusType)
                {
                    case DailySignBonus.BonusType.Gem:
                        RewardGem(bonus.amount);
                        break;
                    case DailySignBonus.BonusType.Card:
                        RewardCard(bonus);
                        break;
                }
            }
        }

    }

    /// <summary>
    /// The gems are added to the saved total before tracking the old total. The broadcast then asks
    /// for animation, so the gem label counts up while the flying icons play.
    /// </summary>
    void RewardGem(int amount)
    {
        if (amount <= 0)
            return;

        int gemOld = SaveData.GEM.VALUE;
        SaveData.GEM.VALUE = gemOld + amount;

        AnalyticsHelper.TrackAddCoin("钻石", "签到奖励", amount, (uint)gemOld);

        DoozyUI.UIManager.PlaySound("GetGem");
        Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, 0, 0);

        // icon animation
        if (amount > 20)
            amount = 20;

        // The icon count is capped at 20 while the full amount is already saved, so a 50-gem
        // reward credits 50 and flies 20 icons.
        for (var g = 0; g < amount; ++g)
        {
            var go = Instantiate(Resources.Load<GameObject>(GameSettings.RES_GEM_ICON), DoozyUI.UIManager.GetMasterCanvas(true).RectTransform);
            var rt = go.GetComponent<RectTransform>();
            var canvas = go.AddComponent<Canvas>();
            // 设置Canvas 排序
            canvas.overrideSorting = true;
            // Each icon gets its own Canvas with override sorting on the last sorting layer, so it
            // draws over UI on earlier layers.
            canvas.sortingLayerID = SortingLayer.layers[SortingLayer.layers.Length - 1].id;
            rt.anchoredPosition = Vector3.zero;
            // small - large
            rt.DOScale(Vector3.one * UnityEngine.Random.Range(1.2f, 1.6f), 0.34f).
                SetEase(Ease.OutExpo).SetUpdate(true);
            // brust
            rt.DOAnchorPos(new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f)), 0.35f).
                SetEase(Ease.OutExpo).SetUpdate(true).OnComplete(() =>
                {
                    // attract
                    rt.SetParent(DLSingleton<PlayerController>.Instance.ui_main_gem_icon.gameObject.transform);
                    // After the burst the icon is reparented to the main gem icon, so tweening the
                    // anchored position to zero pulls it onto that icon. SetUpdate(true) on every
                    // tween keeps the animation running regardless of Time.timeScale.
                    var delay = UnityEngine.Random.Range(0.4f, 0.8f);
                    rt.DOScale(Vector3.zero, UnityEngine.Random.Range(0.8f, 1)).SetDelay(delay).SetEase(Ease.OutExpo).SetUpdate(true);
                    rt.DOAnchorPos(Vector3.zero, UnityEngine.Random.Range(1, 1.6f)).SetDelay(delay).SetEase(Ease.OutExpo).SetUpdate(true).OnComplete(() =>
                    {
                        // Each icon is destroyed and plays the gem sound once when it arrives.
                        Destroy(rt.gameObject);
                        DoozyUI.UIManager.PlaySound("GetGem");
                    });
                });
        }
    }

    void RewardCard(DailySignBonus bonus)
    {
        // Looks up the card for the bonus type and quality and copies it with the bonus amount.
        // The null check comes after the copy, so a null result shows no card screen and tracks
        // nothing.
        var cardData = DLSingleton<DailySignController>.Instance.GetCardData(bonus.cardType, bonus.cardQuality);
        cardData = CardsData.GetCopy(cardData, bonus.amount);

        if (null != cardData)
        {
            var cardColl = new List<CardsData.Data>();
            cardColl.Add(cardData);
            UICaller.SHOW_GET_NEW_CARD_UI(cardColl);

            if (cardColl.Count > 0)
            {
                AnalyticsHelper.TrackNewItem("签到奖励", cardColl.Count);
            }
        }
    }

    void OnChooseBonus1()
    {
        ChooseBonus(1);
    }

    void OnChooseBonus2()
    {
        ChooseBonus(2);
    }

    void OnChooseBonus3()
    {
        ChooseBonus(3);
    }

    /// <summary>
    /// idx is 1-based from the three option buttons, and the first three children of the options
    /// container are read directly to mark the picked one. The option is stored for the day after
    /// the current sign-up day (day 7 stores it for day 1), then saved, announced and redrawn
    /// before the view closes.
    /// </summary>
    void ChooseBonus(int idx)
    {
        // Cleared first so a later date change does not try to close a choice that is already
        // made.
        checkedIn = false;

        for(var i=0;i<3;++i)
        {
            var opt = bonusOptItemsContainer.GetChild(i).GetComponent<DailyCheckInItem>();
            if( idx == i+1)
                opt.checkMark.gameObject.SetActive(true);
            else
                opt.checkMark.gameObject.SetActive(false);
        }

        var today = DLSingleton<DailySignController>.Instance.GetSignupDay();
        today = (today % 7) + 1;

        DLSingleton<DailySignController>.Instance.SetBonusOption(today, idx);
        nextDayBonusOpt = idx;
        DLSingleton<DailySignController>.Instance.FlushState();
        DLSingleton<DailySignController>.Instance.NotifyChanges();

        RefreshView();

        bonusOptView.gameObject.SetActive(false);

    }

    /// <summary>
    /// Redraws on every controller event, whatever its type. It also closes the choice if it is
    /// still pending from a check-in on an earlier calendar day, comparing dates only and not
    /// times.
    /// </summary>
    void OnDailyCheckEvent( string evtType)
    {
        RefreshView();
        var currDate = DLSingleton<DailySignController>.Instance.GetDate();
        if (checkedIn && currDate.Date != currCheckinDate.Date)
        {
            checkedIn = false;
            bonusOptView.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 检查到所有状态（状态标识位）没有变化，则提示请求通知弹窗
    /// </summary>
    void TipOpenNotification()
    {
        // The saved flag stays 0 until the player answers, then becomes 1 on confirm or -1 on
        // cancel, so any answer stops the prompt. The prompt is also skipped once notifications
        // are initialized.
        var noti = SaveData.GetInt(SaveData.IKEY_CHECKIN_NOTIFICATION, 0);
        if (0 != noti)
            return;

        if (EasyMobile.Notifications.IsInitialized())
            return;

        // show tip
        ShowNotifyTipView(true);
    }

    void OnConfirmNotify()
    {
        // The acceptance is recorded before the prompt is hidden and notifications are
        // initialized.
        SaveData.SetInt(SaveData.IKEY_CHECKIN_NOTIFICATION, 1);
        ShowNotifyTipView(false);

        EasyMobile.Notifications.Init();
    }

    void OnCancelNotify()
    {
        SaveData.SetInt(SaveData.IKEY_CHECKIN_NOTIFICATION, -1);
        ShowNotifyTipView(false);
    }

    void ShowNotifyTipView(bool show)
    {
        // The prompt is a child named NotificationRequest under the bonus view's parent, and
        // nothing happens if it is absent.
        var view = bonusOptView.parent.Find("NotificationRequest");
        if(null != view)
        {
            view.gameObject.SetActive(show);
        }
    }
}
