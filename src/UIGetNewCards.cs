/*
 * Runs the card-opening reveal. StartOpenCard applies a whole card list at once: gem cards raise
 * the saved gem total, and other cards are saved and queued as new. It then saves, shuffles the
 * list and shows the cards one at a time. Each card pops in and waits for a tap to flip, then
 * waits for another tap to fly into a container in the scroll content before StepToShowCards takes
 * the next. Update drives this through the isWaitingForOpen and isWaitingForNext flags, and taps
 * between steps speed up the global tween clock. When the queue empties the collect button
 * appears, and pressing it hides the panel and flies gem sprites to the main gem icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Opencoding.Console;
using DoozyUI;
using brivario.sdk;

public class UIGetNewCards : MonoBehaviour
{
	public enum OpenCardType
    {
        BackCard,
        ShopCard,
    }

    [SerializeField]
    ScrollRect scrollView;
    [SerializeField]
    Button collectButton;
    [SerializeField]
    Image blackLayer;

    /// <summary>
    /// Holds the caller's list itself, not a copy, so removing shown cards and the final Clear also
    /// empty the list passed to StartOpenCard.
    /// </summary>
    List<CardsData.Data> cardList = new List<CardsData.Data>();
    /// <summary>
    /// Sum of gem amounts in the current batch, kept after StartOpenCard so the collect button can
    /// size its gem burst.
    /// </summary>
    int gemCount = 0;
    /// <summary>
    /// isWaitingForOpen is set once a card has finished popping in, and isWaitingForNext once its
    /// front animation ends. Update acts on a tap only at those points, and StepToShowCards clears
    /// both.
    /// </summary>
    bool isWaitingForOpen = false;
    bool isWaitingForNext = false;
    CardIcon currentCardIcon;
    GameObject currentCardContainer;

    /// <summary>
    /// Set when the queue runs out; it stops Update and StepToShowCards until the next
    /// StartOpenCard.
    /// </summary>
    bool allCardsOpened = false;

    /// <summary>
    /// Rewards are granted and saved up front, before the reveal starts; the reveal only animates
    /// cards already applied.
    /// </summary>
    public void StartOpenCard(List<CardsData.Data> cList)
    {
        allCardsOpened = false;

        collectButton.gameObject.SetActive(false);

        cardList = cList;

        gemCount = 0;
        blackLayer.gameObject.SetActive(true);
        // Unscaled update, so the fade runs regardless of Time.timeScale.
        blackLayer.DOFade(0.95f, 0.5f).SetUpdate(true);
        scrollView.vertical = false;
        currentCardIcon = null;
        currentCardContainer = null;
        CleanAllContentChildren();

        int gemTotal = 0;

        // Gem cards only raise the gem total; every other card is saved, added to
        // UICards.newCardsList and announced by type and quality.
        foreach (CardsData.Data data in cList)
        {
            data.isOpened = true;

            if (data.type == CardsData.CardType.Gem)
            {
                gemCount += data.GemAmount;

                SaveData.GEM.VALUE += data.GemAmount;

                //统计
                AnalyticsHelper.TrackAddCoin("钻石", "钻石卡片", data.GemAmount, (uint)SaveData.GEM.VALUE);

                gemTotal += data.GemAmount;
            }
            else
            {
                SaveData.CARD.SAVE(data);
                UICards.newCardsList.Add(data);

                Messenger<CardsData.CardType, CardsData.Quality>.Broadcast("g-open-card", data.type, data.quality);
            }
        }

        // One broadcast with the batch gem sum; with no gem cards it still fires with 0.
        Messenger<int>.Broadcast("g-add-gem", gemTotal);

        SaveData.SAVE_ALL_TO_PLAYER_PREFS();
        Debug.Log("DLAC +++++ Open Cards Completed! Total Amount: " + cList.Count);
        Messenger.Broadcast(DLEvents.UI_UPDATE_CARD_LIST);
        // cList and cardList are the same list, so this randomizes the reveal order while rewards
        // were already applied in the given order.
        Shuffle<CardsData.Data>(cList);
        StepToShowCards();
    }

    void Awake()
    {
        scrollView.vertical = false;
        CleanAllContentChildren();
    }

    void OnEnable()
    {
        collectButton.onClick.AddListener(OnClickedCollectButton);
    }
    void OnDisable()
    {
        collectButton.onClick.RemoveListener(OnClickedCollectButton);
        CleanAllContentChildren();

        // Resets the scroll position for the next opening.
        scrollView.verticalNormalizedPosition = 0.0f;
    }

    void OnClickedCollectButton()
    {
        UICaller.HIDE_GET_NEW_CARD_UI();

        // The delay ignores time scale, and gemCount is read when it fires, 0.4 s later.
        DOVirtual.DelayedCall(0.4f, () =>
        {
            if (gemCount > 0)
            {
                int spriteAmount = 1;

                // One sprite per two gems, clamped to 1..10: 7 gems give 3, 1 gem gives 0 and is
                // clamped to 1, 40 gems give 10.
                spriteAmount = gemCount / 2;
                spriteAmount = Mathf.Clamp(spriteAmount, 1, 10);

                for (int i = 0; i < spriteAmount; i++)
                {
                    GameObject gemIcon = Instantiate(Resources.Load<GameObject>(GameSettings.RES_GEM_ICON), UIManager.GetMasterCanvas(true).RectTransform);

                    RectTransform rt = gemIcon.GetComponent<RectTransform>();

                    rt.anchoredPosition = Vector3.zero;

                    // These burst tweens use scaled time, unlike the reveal tweens.
                    rt.DOScale(Vector3.one * UnityEngine.Random.Range(1.2f, 1.6f), 0.34f).SetEase(Ease.OutExpo).SetUpdate(false);
                    rt.DOAnchorPos(new Vector3(Random.Range(-200.0f, 200.0f), Random.Range(-200.0f, 200.0f), 0.0f), 0.35f).SetEase(Ease.OutExpo).SetUpdate(false).OnComplete(() =>
                    {
                        // SetParent keeps the world position, so the following move to anchored
                        // zero flies the sprite from where it landed toward the main gem icon.
                        rt.SetParent(DLSingleton<PlayerController>.Instance.ui_main_gem_icon.transform);

                        float delay = UnityEngine.Random.Range(0.4f, 0.8f);

                        rt.DOScale(Vector3.one, UnityEngine.Random.Range(1.0f, 1.6f)).SetEase(Ease.OutExpo).SetUpdate(false).SetDelay(delay);
                        rt.DOAnchorPos(Vector3.zero, UnityEngine.Random.Range(1.0f, 1.6f)).SetEase(Ease.OutExpo).SetUpdate(false).SetDelay(delay).OnComplete(() =>
                        {
                            Destroy(rt.gameObject);
                            // Each sprite that lands triggers its own gem display refresh and
                            // sound.
                            Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, 0, 0);
                            UIManager.PlaySound("GetGem");
                        });
                    });
                }
            }
        }, true);

        DLSingleton<UIMainButtons>.Instance.SetCubeCreaterBarMaxValue(GameSettings.CUBE_CREATER_NEED_CLICK_AMOUNT);

        UIManager.PlaySound("Click");
    }

    /// <summary>
    /// Takes the first queued card, builds an empty container for it in the scroll content and
    /// spawns the card under this panel. The card leaves the queue only after setup, and an empty
    /// queue ends the reveal.
    /// </summary>
    void StepToShowCards()
    {
        if (allCardsOpened)
        {
            return;
        }

        isWaitingForOpen = false;
        isWaitingForNext = false;

        if (cardList.Count > 0)
        {
            CardsData.Data card = cardList[0];

            currentCardContainer = new GameObject("CardContainer");
            currentCardContainer.AddComponent<RectTransform>().SetParent(scrollView.content);
            currentCardContainer.GetComponent<RectTransform>().localScale = Vector3.one;

            //创造
            currentCardIcon = GameObject.Instantiate(Resources.Load<CardIcon>(GameSettings.RES_CARD_ICON), GetComponent<RectTransform>());
            currentCardIcon.InitializeCard(card);
            currentCardIcon.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            // Endless 40-unit yoyo bob; it and the random rotation are killed when the card is
            // tapped.
            currentCardIcon.GetComponent<RectTransform>().DOAnchorPosY(40.0f, 1.4f).SetEase(Ease.InOutSine).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
            DoRandomRotation(currentCardIcon.GetComponent<RectTransform>());

            currentCardIcon.GetComponent<RectTransform>().localScale = Vector3.one * 0.2f;
            // The card can be tapped only after this 0.3 s pop-in from 0.2 to 2.0 scale completes.
            currentCardIcon.GetComponent<RectTransform>().DOScale(Vector3.one * 2.0f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
            {
                isWaitingForOpen = true;
            });

            cardList.RemoveAt(0);
        }
        else
        {
            //没有更多卡片了
            AllCardOpenCompleted();
        }
    }

    /// <summary>
    /// Chains a new random tilt from each completion, so it loops until the tween on t is killed.
    /// </summary>
    void DoRandomRotation(RectTransform t)
    {
        t.DOLocalRotate(new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(-15.0f, 15.0f), Random.Range(-8.0f, 8.0f)), Random.Range(2.2f, 3.5f)).SetEase(Ease.InOutSine).SetUpdate(true).OnComplete(() =>
        {
            DoRandomRotation(t);
        });
    }

    /// <summary>
    /// A tap acts by state: flip the waiting card, move an opened card to its container, or
    /// otherwise speed up tweens.
    /// </summary>
    void Update()
    {
        if (allCardsOpened)
        {
            return;
        }

        //按下
        if (IsTouchDown)
        {
            if (isWaitingForOpen)
            {
                isWaitingForOpen = false;
                // Kills the bob and rotation without completing them; this also ends
                // DoRandomRotation, whose next step runs only from OnComplete.
                currentCardIcon.GetComponent<RectTransform>().DOKill(false);
                currentCardIcon.ShowFrontAnimation((float value) =>
                {
                    //震屏
                    DOVirtual.DelayedCall(0.2f, () =>
                    {
                        transform.DOShakeRotation(0.4f, 10.0f, 5, 15.0f).SetUpdate(true);
                    }, true);

                    //缩放
                    transform.DOScale(value, 0.4f).SetUpdate(true).SetEase(Ease.OutBounce).OnComplete(() =>
                    {
                        // The panel holds the bounced scale for value*0.4 s before easing back to
                        // 1; a value of 1.5 waits 0.6 s.
                        DOVirtual.DelayedCall(value * 0.4f, () =>
                        {
                            transform.DOScale(1.0f, 0.6f).SetUpdate(true).SetEase(Ease.OutSine);
                        }, true);
                    });
                }, () =>
                {
                    //结束动画
                    isWaitingForNext = true;
                });
            }
            else if (isWaitingForNext)
            {
                isWaitingForNext = false;

                currentCardIcon.SwitchAdditionTextVisible(false);

                // Moved under the container made in StepToShowCards; scale and position then ease
                // from their current values to the container's center at scale 1.
                currentCardIcon.GetComponent<RectTransform>().SetParent(currentCardContainer.GetComponent<RectTransform>());
                currentCardIcon.GetComponent<RectTransform>().DOScale(Vector3.one, 0.7f).SetUpdate(true);
                currentCardIcon.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.8f).SetEase(Ease.OutExpo).SetUpdate(true);
                // Each axis tilts to a random angle between randomly chosen bounds, e.g. x between
                // about -15..-25 and 15..25, and then settles back to zero.
                currentCardIcon.GetComponent<RectTransform>().DOLocalRotate(
                    new Vector3
                    (
                        Random.Range(Random.Range(-15.0f, -25.0f), Random.Range(15.0f, 25.0f)),
                        Random.Range(Random.Range(-35.0f, -50.0f), Random.Range(35.0f, 50.0f)),
                        0.0f),
                    0.4f
                ).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(() =>
                {
                    currentCardIcon.GetComponent<RectTransform>().DOLocalRotate(
                    Vector3.zero,
                    0.4f
                    ).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
                    {
                        //完成
                        StepToShowCards();
                    });
                });
            }
            else
            {
                // Taps during an animation raise the global DOTween clock by 0.5 up to 3.0 (1,
                // 1.5, 2, 2.5, 3), but only while cards remain queued.
                if (DOTween.timeScale < 3.0f && cardList.Count > 0)
                {
                    DOTween.timeScale += 0.5f;
                }
            }
        }

        // Decays by 0.01 per frame, so getting from 3.0 back to 1.0 takes about 200 frames.
        if (DOTween.timeScale > 1.0f)
        {
            DOTween.timeScale -= 0.01f;
        }
    }

    /// <summary>
    /// Resets the global tween speed here, because Update stops decaying it once allCardsOpened is
    /// set.
    /// </summary>
    void AllCardOpenCompleted()
    {
        Debug.Log("DLAC +++++ AllCardOpenCompleted!");

        allCardsOpened = true;

        DOTween.timeScale = 1.0f;
        blackLayer.DOFade(0.0f, 0.5f).SetUpdate(true).OnComplete(() =>
        {
            blackLayer.gameObject.SetActive(false);
        });
        cardList.Clear();

        scrollView.vertical = true;

        collectButton.gameObject.SetActive(true);

        // From() makes the button grow from zero to its current scale.
        collectButton.transform.DOScale(Vector3.zero, 0.5f).From().SetEase(Ease.OutBack).SetUpdate(true);

        Messenger<UIMainButtons.NewTipType>.Broadcast(DLEvents.UI_NEW_TIP_SHOW, UIMainButtons.NewTipType.NewCards);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed and the index loop
    /// visits every child.
    /// </summary>
    void CleanAllContentChildren()
    {
        for (int i = 0; i < scrollView.content.childCount; i++)
        {
            Destroy(scrollView.content.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: walking from the end, each position swaps with a random index
    /// at or below it.
    /// </summary>
    private void Shuffle<T>(IList<T> deck)
    {
        System.Random random = new System.Random();
        for (int i = deck.Count - 1; i > 0; i--)
        {
            int swapIndex = random.Next(i + 1);
            T tmp = deck[i];
            deck[i] = deck[swapIndex];
            deck[swapIndex] = tmp;
        }
    }

    /// <summary>
    /// True only on the frame the first touch begins; mouse input is not checked.
    /// </summary>
    bool IsTouchDown
    {
        get
        {
            bool touched = false;

            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                touched = true;
            }

            return touched;
        }
    }

    /// <summary>
    /// True while the first touch is stationary.
    /// </summary>
    bool IsTouchHold
    {
        get
        {
            bool touched = false;

            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Stationary)
            {
                touched = true;
            }

            return touched;
        }
    }
}
