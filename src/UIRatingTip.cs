/*
 * Shows a two-step prompt asking the player to rate the game, with the app name inserted into the
 * localized title and content. Closing or choosing "not now" just hides the prompt. The "not bad"
 * choice moves from step one to step two. There, rating opens the store review page and sets both
 * rating-history flags; after a short delay the prompt closes and a gem bonus is granted. The
 * bonus adds gems to the save data, broadcasts the change, and flies one gem icon per gem into the
 * main gem counter.
 */
using DG.Tweening;
using EasyMobile;
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIRatingTip : MonoBehaviour
{
    /// <summary>
    /// Token in the localized strings that is replaced by the app name wrapped in angle brackets,
    /// as in &lt;AppName&gt;.
    /// </summary>
    string appNameKey = "|appname|";

    public Text titleText;
    public Text contentText;
    public Button closeButton;
    public Button notNowButton;
    public Button notBadButton;
    public Button rateButton;

    public GameObject step1;
    public GameObject step2;

    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        // Texts and step state are rebuilt on every opening, so the prompt always starts on step
        // one.
        titleText.text = GetTitleTextString();
        contentText.text = GetContentTextString();

        step1.SetActive(true);
        step2.SetActive(false);

        closeButton.onClick.AddListener(OnClickedCloseButton);
        notNowButton.onClick.AddListener(OnClickedNotNowButton);
        notBadButton.onClick.AddListener(OnClickedNotBadButton);
        rateButton.onClick.AddListener(OnClickedRateButton);
    }

    private void OnDisable()
    {
        closeButton.onClick.RemoveListener(OnClickedCloseButton);
        notNowButton.onClick.RemoveListener(OnClickedNotNowButton);
        notBadButton.onClick.RemoveListener(OnClickedNotBadButton);
        rateButton.onClick.RemoveListener(OnClickedRateButton);
    }

    private void OnClickedCloseButton()
    {
        UICaller.HIDE_RATING_TIP();
    }

    private void OnClickedNotNowButton()
    {
        // Behaves exactly like close; no rating history is written.
        OnClickedCloseButton();
    }

    private void OnClickedNotBadButton()
    {
        step1.SetActive(false);
        step2.SetActive(true);
    }

    private void OnClickedRateButton()
    {
        ShowRatingTip_URL();
    }

    private string GetTitleTextString()
    {
        return ScriptLocalization.Rate_game_title.Replace(appNameKey, '<' + ScriptLocalization.AppName + '>');
    }

    private string GetContentTextString()
    {
        return ScriptLocalization.Rate_game_content.Replace(appNameKey, '<' + ScriptLocalization.AppName + '>');
    }

    private void ShowRatingTip_URL()
    {
        Application.OpenURL("itms-apps://itunes.apple.com/app/idYOUR_APP_ID?action=write-review");

        // Both history flags are set as soon as the store page opens, whether or not a review is
        // written.
        SaveData.RATING_HISTORY_1.VALUE = true;
        SaveData.RATING_HISTORY_2.VALUE = true;

        // ignoreTimeScale is true, so the 0.2 s wait runs even when the game's time scale is zero.
        DOVirtual.DelayedCall(0.2f, BonusAndClose, true);
    }

    private void ShowRatingTip_InApp()
    {
        StoreReview.RequestRating
            (new RatingDialogContent(GetTitleTextString(),
                                    GetContentTextString(),
                                    ScriptLocalization.Rate_game_lowrate_tip,
                                    ScriptLocalization.Rate_game_heighrate_tip,
                                    ScriptLocalization.Rate_game_not_now,
                                    ScriptLocalization.Rate_game_dont_ask_anain,
                                    ScriptLocalization.Rate_game_rate,
                                    ScriptLocalization.Rate_game_cancel,
                                    ScriptLocalization.Rate_game_sendfeedback),
                                    (action) =>
                                    {
                                        switch (action)
                                        {
                                            case StoreReview.UserAction.Rate:
                                                SaveData.RATING_HISTORY_1.VALUE = true;
                                                SaveData.RATING_HISTORY_2.VALUE = true;
                                                BonusAndClose();
                                                break;
                                            case StoreReview.UserAction.Postpone:
                                                break;
                                            case StoreReview.UserAction.Feedback:
                                                SaveData.RATING_HISTORY_1.VALUE = true;
                                                SaveData.RATING_HISTORY_2.VALUE = true;

                                                BonusAndClose();
                                                break;
                                            case StoreReview.UserAction.Refuse:
                                                SaveData.RATING_HISTORY_1.VALUE = true;
                                                SaveData.RATING_HISTORY_2.VALUE = true;

                                                StoreReview.DisableRatingRequest();
                                                break;
                                        }
                                    });
    }

    void BonusAndClose()
    {
        OnClickedCloseButton();

        // A fixed bonus of 10 gems; the tracking call receives the new total after the addition.
        int bonusValue = 10;

        SaveData.GEM.VALUE += bonusValue;
        brivario.sdk.AnalyticsHelper.TrackAddCoin("钻石", "评论奖励", bonusValue, (uint)SaveData.GEM.VALUE);

        // Broadcast right after the save data changes, before any icon animation.
        Messenger<int>.Broadcast("g-add-gem", bonusValue);

        // One icon is spawned per gem, so ten icons fly.
        for (int i = 0; i < bonusValue; i++)
        {
            GameObject iconObj = Instantiate(Resources.Load<GameObject>(GameSettings.RES_GEM_ICON), DoozyUI.UIManager.GetMasterCanvas(true).RectTransform);

            RectTransform rt = iconObj.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector3.zero;

            // First phase: each icon grows to a random scale of 1.2 to 1.6 and bursts to a random
            // point within 200 units of the canvas origin on each axis; SetUpdate(false) keeps
            // these tweens on scaled time.
            rt.DOScale(Vector3.one * UnityEngine.Random.Range(1.2f, 1.6f), 0.34f).SetEase(Ease.OutExpo).SetUpdate(false);
            rt.DOAnchorPos(new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f), 0), .35f).SetEase(Ease.OutExpo).SetUpdate(false).OnComplete
                (() =>
                    {
                        // SetParent keeps the icon's world position, so tweening its anchored
                        // position to zero afterwards carries it from the burst point onto the
                        // main gem icon.
                        rt.SetParent(PlayerController.Instance.ui_main_gem_icon.transform);

                        // Scale and move share one random delay of 0.4 to 0.8 s but draw separate
                        // durations of 1 to 1.6 s, so an icon can arrive before or after it
                        // finishes shrinking.
                        float delayTime = UnityEngine.Random.Range(0.4f, 0.8f);

                        rt.DOScale(Vector3.one, UnityEngine.Random.Range(1f, 1.6f)).SetEase(Ease.OutExpo).SetUpdate(false).SetDelay(delayTime);
                        rt.DOAnchorPos(Vector3.zero, UnityEngine.Random.Range(1f, 1.6f)).SetEase(Ease.OutExpo).SetUpdate(false).SetDelay(delayTime).OnComplete(
                            () =>
                            {
                                // Runs once per icon, so the gem-amount refresh and the sound each
                                // happen ten times.
                                Destroy(rt.gameObject);
                                Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, 0, 0);
                                DoozyUI.UIManager.PlaySound("GetGem");
                            }
                            );
                    }
                );
        }
    }
}
