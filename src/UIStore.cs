/*
 * Runs the store screen. On enable it wires the restore and premium buttons and the premium-user
 * event. It also makes sure a card-shop flush time is saved, then starts an endless one-second
 * tween. Each tick calls CheckCardShopFlushTime, which updates the countdown label and broadcasts
 * the flush event once the saved time has passed. CheckShopStatus and CheckPremiumButtonStatus
 * decide which sections are visible. OnDisable removes the same listeners and kills the tween, so
 * enable and disable must stay paired.
 */
using System;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIStore : MonoBehaviour
{
    [SerializeField]
    private GameObject restoreContainer;
    [SerializeField]
    private Button restoreButton;
    [SerializeField]
    private ScrollRect listView;

    [SerializeField]
    private Button buyPremiumUserButton;
    [SerializeField]
    private Button isPremiumUserButton;
    [SerializeField]
    private GameObject premiumContainer;

    [SerializeField]
    private GameObject noCardShop;
    [SerializeField]
    private GameObject cardShop;
    [SerializeField]
    private GameObject boxesShop;
    [SerializeField]
    private GameObject gemsShop;
    [SerializeField]
    private GameObject gemsShopAD;

    [SerializeField]
    private Text flushCardShopTimerText;

    /// <summary>
    /// The repeating one-second timer. Each OnEnable creates a new one and OnDisable kills it. It
    /// is null until the first enable.
    /// </summary>
    private Tween timerTween = null;

    void Start()
    {
        // The restore section starts hidden, and nothing in this class shows it again.
        restoreContainer.SetActive(false);
    }

    void OnEnable()
    {
        // Only a log entry is written here; enabling goes on and uses UnbiasedTime.Now() either
        // way.
        if (false == UnbiasedTime.Instance.IsSessionStarted)
        {
            Debug.Log("UIStore>> UnbiasedTime not ready");
        }

        restoreButton.onClick.AddListener(OnClickRestore);

        Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);
        buyPremiumUserButton.onClick.AddListener(ClickedBuyPremiumButton);
        isPremiumUserButton.onClick.AddListener(ClickedIsPremiumButton);

        DateTime nextFlushTime = DateTime.FromBinary(SaveData.CARD_SHOP_NEXT_FLUSH_TIME.LOAD());
        // A stored value that decodes to year 1, as binary 0 does, counts as no schedule yet. The
        // first flush is then set one interval from now and saved.
        if (nextFlushTime.Year <= 1)
        {
            nextFlushTime = UnbiasedTime.Instance.Now().AddSeconds(DLSingleton<AdsManager>.Instance.card_store_flush_interval);
            SaveData.CARD_SHOP_NEXT_FLUSH_TIME.SAVE(nextFlushTime.ToBinary());
        }

        // The label is refreshed at once only when some listener is registered for
        // UI_FLUSH_CARD_SHOP. Otherwise it first updates on the tween's first tick, one second
        // later.
        if (MessengerInternal.eventTable.ContainsKey(DLEvents.UI_FLUSH_CARD_SHOP))this.CheckCardShopFlushTime();
        // SetLoops(-1) repeats the one-second delayed call without end, so the countdown ticks
        // once a second until OnDisable kills it.
        timerTween = DOVirtual.DelayedCall(1f, CheckCardShopFlushTime).SetLoops(-1);

        CheckShopStatus();
        CheckPremiumButtonStatus(SaveData.IS_PREMIUM_USER.VALUE);
    }

    void OnDisable()
    {
        // Every listener added in OnEnable is removed here, so enabling again does not attach them
        // twice.
        restoreButton.onClick.RemoveListener(OnClickRestore);

        Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);
        buyPremiumUserButton.onClick.RemoveListener(ClickedBuyPremiumButton);
        isPremiumUserButton.onClick.RemoveListener(ClickedIsPremiumButton);

        if(timerTween != null)timerTween.Kill();
    }

    void CheckCardShopFlushTime()
    {
        if (false == UnbiasedTime.Instance.IsSessionStarted)
        {
            Debug.LogWarning("UIStore.CheckCardShopFlushTime UnbiasedTime not ready!");
        }

        DateTime nextFlushTime = DateTime.FromBinary(SaveData.CARD_SHOP_NEXT_FLUSH_TIME.LOAD());
        DateTime now = UnbiasedTime.Instance.Now();
        double interval = DLSingleton<AdsManager>.Instance.card_store_flush_interval;

        TimeSpan timeSpan;
        if (now >= nextFlushTime)
        {
            // A single broadcast covers however many intervals have passed since the saved time.
            if (MessengerInternal.eventTable.ContainsKey(DLEvents.UI_FLUSH_CARD_SHOP)) Messenger.Broadcast(DLEvents.UI_FLUSH_CARD_SHOP);
            // Keeps flushes on the original grid. With a 3600 s interval and the saved time passed
            // by 5000 s, 5000 % 3600 = 1400, so the next flush comes 2200 s from now. A remainder
            // of at most 1 s counts as on time and schedules a full interval.
            TimeSpan offsetTimeSpan = now - nextFlushTime;
            if (offsetTimeSpan.TotalSeconds % interval <= 1)
            {
                nextFlushTime = now.AddSeconds(interval);
            }
            else
            {
                nextFlushTime = now.AddSeconds(interval - (offsetTimeSpan.TotalSeconds % interval));
            }
            SaveData.CARD_SHOP_NEXT_FLUSH_TIME.SAVE(nextFlushTime.ToBinary());
            // Only the displayed time is cut by one second; the saved time keeps the full value.
            // Right after a flush with a 3600 s interval, the label gets 3599 seconds.
            nextFlushTime = nextFlushTime.Subtract(TimeSpan.FromSeconds(1));
        }

        timeSpan = nextFlushTime - now;
        flushCardShopTimerText.text = DLUtils.FormatTime_HH_MM_SS((int)timeSpan.TotalSeconds);
    }

    void ClickedBuyPremiumButton()
    {
        UICaller.SHOW_BUY_PREMIUM();
    }

    void ClickedIsPremiumButton()
    {
        UICaller.SHOW_MANAGEMENT_PREMIUM();
        UIManager.PlaySound("Click");
    }

    void OnClickRestore()
    {
            DLSingleton<IAPManager>.Instance.IAP_Restore();
        UIManager.PlaySound("Click");
    }

    void PremiumUser_Listener(bool isPremiumUser)
    {
        CheckPremiumButtonStatus(isPremiumUser);
    }

    void CheckPremiumButtonStatus(bool isPremiumUser)
    {
        // The premium container is always hidden here, whatever isPremiumUser is.
        bool wasShown = premiumContainer.activeSelf;
        premiumContainer.SetActive(false);

        if (wasShown && premiumContainer.activeInHierarchy == false)
        {
            RectTransform rt = listView.GetComponent<RectTransform>();
            if (null != rt)
            {
                // The list takes the 207 the container gave up, once, when it is first hidden.
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y + 207);
            }
        }
    }

    void CheckShopStatus()
    {
        cardShop.SetActive(true);
        boxesShop.SetActive(false);

        // The no-card notice stays up until the player has leapt through time at least once.
        // cardShop is always shown here and boxesShop always hidden.
        if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE < 1)
        {
            noCardShop.SetActive(true);
        }
        else
        {
            noCardShop.SetActive(false);
        }

        // Each gem section follows its own AdsManager flag.
        gemsShop.SetActive(DLSingleton<AdsManager>.Instance.show_gems_shop);
        gemsShopAD.SetActive(DLSingleton<AdsManager>.Instance.show_gems_ad_shop);
    }

    public void MoveListTo(float value)
    {
        // ScrollRect's normalized position runs from 0 at the bottom to 1 at the top. Input out of
        // range, such as 1.4, is clamped to 1.
        listView.verticalNormalizedPosition = Mathf.Clamp01(value);
    }
}
