/*
 * Shows how many cards the player holds and whether a leap through time is unlocked, and handles
 * the leap button. During tutorial phase 1000, enabling pins the parent scroll view to the bottom
 * and freezes it. The click then unfreezes it and hands control to the tutorial instead of asking
 * for confirmation.
 */
using System;
using DG.Tweening;
using DoozyUI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UITimeMachine : MonoBehaviour
{
    [SerializeField]
    private Button leaptThroughTimeButton;

    [SerializeField]
    private Text leaptDescriptionLabel;
    [SerializeField]
    private Text cardAmountLabel;
    [SerializeField]
    private Text descriptionLabel;

    void OnEnable()
    {
        leaptThroughTimeButton.onClick.AddListener(OnClickedLeaptThroughTime_Listener);

        FlushCardAmountLabel();

        if(null != TutorialController.Instance && TutorialController.Instance.StartedPhase == 1000)
        {
            ScrollRect scrollRect = leaptThroughTimeButton.GetComponentInParent<ScrollRect>();
            if(null != scrollRect)
            {
                scrollRect.StopMovement();
                // Normalized 0 is the bottom of the scroll view. Disabling the ScrollRect keeps it
                // there until the button is clicked.
                scrollRect.verticalNormalizedPosition = 0;
                scrollRect.enabled = false;
            }
        }
    }

    private void OnDisable()
    {
        leaptThroughTimeButton.onClick.RemoveListener(OnClickedLeaptThroughTime_Listener);
    }

    void OnClickedLeaptThroughTime_Listener()
    {
        if(null != TutorialController.Instance && TutorialController.Instance.StartedPhase == 1000)
        {
            ScrollRect scrollRect = leaptThroughTimeButton.GetComponentInParent<ScrollRect>();
            if(null != scrollRect)
            {
                scrollRect.enabled = true;
            }
            TutorialController.Instance.DoTimeMachine();
        }
        else
        {
            // Outside the tutorial, the leap only starts after the player confirms the tip.
            UICaller.SHOW_TIP(UICaller.TipType.waitForConfirm, GetParallelWorldDescription(), () => {
                UICaller.SHOW_LEAPT_THROUGH_TIME();
            });
        }
        UIManager.PlaySound("Click");
    }

    void FlushCardAmountLabel()
    {
        int totalCardAmount = 0;
        // Sums the saved count for every type and quality in the card data. Each child under
        // Card3DContainer then takes one off the total.
        foreach (var card in DLSingleton<DataManager>.Instance.CardsData.m_Data)
        {
            totalCardAmount += SaveData.CARD.LOAD(card.type, card.quality, false);
        }
        if (null != DLSingleton<GameManager>.Instance.Card3DContainer) totalCardAmount -= DLSingleton<GameManager>.Instance.Card3DContainer.childCount;
        cardAmountLabel.text = "x" + totalCardAmount;
        
        descriptionLabel.text = I2.Loc.ScriptLocalization.CurrentBackCardsDescription.Replace("|CardAmount|", totalCardAmount.ToString());

        int needLevel = GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
        // The test is strict. With a needed level of 20, mission level 20 leaves the button
        // disabled at alpha 0.25 and the label naming 20. Level 21 enables it. The button needs a
        // CanvasGroup.
        if (SaveData.MISSION_LEVEL.VALUE > needLevel)
        {
            leaptThroughTimeButton.interactable = true;
            leaptThroughTimeButton.GetComponent<CanvasGroup>().alpha = 1;
            leaptDescriptionLabel.text = GetParallelWorldDescription();
        }
        else
        {
            leaptThroughTimeButton.interactable = false;
            leaptThroughTimeButton.GetComponent<CanvasGroup>().alpha = 0.25f;
            leaptDescriptionLabel.text = ScriptLocalization.ParallelWorldDescription_disable.Replace("|level|", needLevel.ToString());
        }
    }

    string GetParallelWorldDescription()
    {
        // Shows the needed level plus one. If GET_NEXT_LEAPT_THROUGH_TIME_LEVEL returns 20, the
        // text gets 21.
        return ScriptLocalization.ParallelWorldDescription.Replace("|level|", (GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE) + 1).ToString());
    }
}
