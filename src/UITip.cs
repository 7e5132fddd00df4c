using System;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "Tip" window that UICaller.SHOW_TIP fills: a text, for the collect kinds a value beside a
/// coin or gem, an OK button and, for waitForConfirm, a cancel button. Either button closes it.
/// </summary>
public class UITip : MonoBehaviour
{
    public Text contentText;
    public Text valueText;
    public GameObject coinIcon;
    public GameObject gemIcon;
    public Button confirmButton;
    public Button cancelButton;

    private Action onConfirm;
    private Action onCancel;

    private void OnEnable()
    {
        confirmButton.onClick.AddListener(OnClickedConfirmButton);
        cancelButton.onClick.AddListener(OnClickedCancelButton);
    }

    private void OnDisable()
    {
        confirmButton.onClick.RemoveListener(OnClickedConfirmButton);
        cancelButton.onClick.RemoveListener(OnClickedCancelButton);
    }

    public void Initialize(UICaller.TipType type, string content, Action confirm, Action other, string value)
    {
        bool collect = type == UICaller.TipType.collectCoin || type == UICaller.TipType.collectGem;
        contentText.text = content;
        valueText.text = value;
        valueText.gameObject.SetActive(collect);
        coinIcon.SetActive(type == UICaller.TipType.collectCoin);
        gemIcon.SetActive(type == UICaller.TipType.collectGem);
        cancelButton.gameObject.SetActive(type == UICaller.TipType.waitForConfirm);
        onConfirm = confirm;
        onCancel = other;
    }

    private void OnClickedConfirmButton()
    {
        Close(onConfirm);
    }

    private void OnClickedCancelButton()
    {
        Close(onCancel);
    }

    /// <summary>
    /// Hides the tip before the callback runs, so a callback may open the tip again.
    /// </summary>
    private void Close(Action callback)
    {
        onConfirm = null;
        onCancel = null;
        UIElement element = GetComponent<UIElement>();
        UIManager.HideUiElement(element.elementName, element.elementCategory);
        UIManager.PlaySound("Click");
        if (callback != null)
        {
            callback();
        }
    }
}
