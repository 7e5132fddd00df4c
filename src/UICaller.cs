using System;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens and closes the game's DoozyUI elements by name and hands the windows their data.
/// Windows and tips are in the "Popup" category, tutorial hints in "Tutorial", the scene loader
/// and the waiting layer in "Loader"; the main windows keep the names UIMainButtons uses.
/// </summary>
public static class UICaller
{
    public enum TipType
    {
        onlyTip,
        waitForConfirm,
        collectCoin,
        collectGem
    }

    public enum UnlockedTipType
    {
        Merge,
        Turret,
        NewCube,
        CubeCreater
    }

    private const string CATEGORY_POPUP = "Popup";
    private const string CATEGORY_TUTORIAL = "Tutorial";

    /// <summary>
    /// Unlock tips, the premium bonus and the tutorial's merge and boss tips hide by themselves
    /// after this many unscaled seconds.
    /// </summary>
    private const float TOAST_SECONDS = 3f;

    private static Tween waitingTween;
    private static Dictionary<string, Tween> toastTweens = new Dictionary<string, Tween>();

    /// <summary>
    /// Shows the waiting layer and calls tryAction every interval seconds until it returns true;
    /// after timeout seconds without success the layer hides and onTimeout runs. A new call
    /// replaces a wait still running.
    /// </summary>
    public static void SHOW_WAITING_LAYER(float interval, int timeout, Func<bool> tryAction, Action onTimeout)
    {
        if (waitingTween != null)
        {
            waitingTween.Kill();
        }
        UIManager.ShowUiElement("WaitingLayer", UISceneLoader.CATEGORY);
        float waited = 0f;
        waitingTween = DOVirtual.DelayedCall(interval, () =>
        {
            waited += interval;
            bool done = tryAction();
            if (done || waited >= timeout)
            {
                waitingTween.Kill();
                waitingTween = null;
                UIManager.HideUiElement("WaitingLayer", UISceneLoader.CATEGORY);
                if (!done)
                {
                    onTimeout();
                }
            }
        }, true).SetLoops(-1);
    }

    /// <summary>
    /// onlyTip shows the text with an OK button, waitForConfirm adds a cancel button (confirm runs
    /// on OK, other on cancel), collectCoin and collectGem also show value beside a coin or gem.
    /// </summary>
    public static void SHOW_TIP(TipType type, string content, Action confirm = null, Action other = null, string value = null)
    {
        UIManager.ShowUiElement("Tip", CATEGORY_POPUP);
        GetElement("Tip", CATEGORY_POPUP).GetComponent<UITip>().Initialize(type, content, confirm, other, value);
    }

    public static void SHOW_GET_NEW_CARD_UI(List<CardsData.Data> cards)
    {
        UIManager.ShowUiElement("GetNewCards", CATEGORY_POPUP);
        GetElement("GetNewCards", CATEGORY_POPUP).GetComponent<UIGetNewCards>().StartOpenCard(cards);
    }

    public static void HIDE_GET_NEW_CARD_UI()
    {
        UIManager.HideUiElement("GetNewCards", CATEGORY_POPUP);
    }

    public static bool IS_NEW_CARD_UI_VISIBLE()
    {
        return UIManager.GetVisibleUIElements().Contains(GetElement("GetNewCards", CATEGORY_POPUP));
    }

    public static void SHOW_LEAPT_THROUGH_TIME()
    {
        UIManager.ShowUiElement("LeaptThroughTime", CATEGORY_POPUP);
        GetElement("LeaptThroughTime", CATEGORY_POPUP).GetComponent<UILeaptThroughTime>().StartLeaptThroughTime();
    }

    public static void HIDE_LEAPT_THROUGH_TIME()
    {
        UIManager.HideUiElement("LeaptThroughTime", CATEGORY_POPUP);
    }

    public static void HIDE_TIME_MACHINE_UI()
    {
        UIManager.HideUiElement("TimeMachine", "MainWindow");
        UIManager.HideUiElement("TimeMachineLabel", "Others");
    }

    /// <summary>
    /// Loads the battle scene again (see UISceneLoader). With showLoader the loader's cover shows
    /// until the scene is in; the time leap passes false, as its own screen covers the reload.
    /// </summary>
    public static void SHOW_SCENE_LOADER(bool showLoader)
    {
        if (showLoader)
        {
            UIManager.ShowUiElement(UISceneLoader.ELEMENT_NAME, UISceneLoader.CATEGORY);
        }
        DLSingleton<GameManager>.Instance.StartCoroutine(UISceneLoader.LoadBattleScene());
    }

    public static void SHOW_ADS_BUTTONS(bool show)
    {
        if (show)
        {
            UIManager.ShowUiElement("AdsButtons", "MainUI");
        }
        else
        {
            UIManager.HideUiElement("AdsButtons", "MainUI");
        }
    }

    /// <summary>
    /// true tells the player about the daily premium gems; false takes the notice away.
    /// </summary>
    public static void SHOW_PREMIUM_BONUS(bool show)
    {
        if (show)
        {
            ShowToast("PremiumBonus", CATEGORY_POPUP);
        }
        else
        {
            UIManager.HideUiElement("PremiumBonus", CATEGORY_POPUP);
        }
    }

    public static void SHOW_BUY_PREMIUM()
    {
        UIManager.ShowUiElement("Premium", CATEGORY_POPUP);
    }

    public static void SHOW_MANAGEMENT_PREMIUM()
    {
        UIManager.ShowUiElement("ManagementPremium", CATEGORY_POPUP);
    }

    public static void HIDE_UI_PREMIUM()
    {
        UIManager.HideUiElement("Premium", CATEGORY_POPUP);
    }

    public static void SHOW_RATING_TIP()
    {
        UIManager.ShowUiElement("RatingTip", CATEGORY_POPUP);
    }

    public static void HIDE_RATING_TIP()
    {
        UIManager.HideUiElement("RatingTip", CATEGORY_POPUP);
    }

    /// <summary>
    /// Shows "MergeUnlocked", "TurretUnlocked" or "CubeCreaterUnlocked", or for a new cube colour
    /// "NewCubeUnlocked_" and the colour's name, e.g. "NewCubeUnlocked_red".
    /// </summary>
    public static void SHOW_UNLOCKED_TIP(UnlockedTipType type, CubeSetting.ColorType color)
    {
        string name = type == UnlockedTipType.NewCube ? "NewCubeUnlocked_" + color : type + "Unlocked";
        ShowToast(name, CATEGORY_POPUP);
    }

    public static void ShowMergeOrMoveTip(Vector3 position, string tip)
    {
        ShowTutorialTip("MergeOrMoveTip", tip).GetComponent<RectTransform>().anchoredPosition = position;
    }

    public static void HideMergeOrMoveTip()
    {
        UIManager.HideUiElement("MergeOrMoveTip", CATEGORY_TUTORIAL);
    }

    public static void SHOW_OR_HIDE_TUTORIAL_TIP_MAIN_BUTTON(bool show, string tip)
    {
        if (show)
        {
            ShowTutorialTip("MainButtonTip", tip);
        }
        else
        {
            UIManager.HideUiElement("MainButtonTip", CATEGORY_TUTORIAL);
        }
    }

    /// <summary>
    /// position is in the space of the ad button's parent, where TutorialController has put the
    /// tip.
    /// </summary>
    public static void SHOW_OR_HIDE_TUTORIAL_TIP_AD_BUTTON(bool show, Vector3 position, string tip)
    {
        if (show)
        {
            ShowTutorialTip("AdButtonTip", tip).GetComponent<RectTransform>().anchoredPosition = position;
        }
        else
        {
            UIManager.HideUiElement("AdButtonTip", CATEGORY_TUTORIAL);
        }
    }

    /// <summary>
    /// position is on the master canvas, above the ashcan.
    /// </summary>
    public static void SHOW_OR_HIDE_TUTORIAL_TIP_SELL_CUBE(bool show, Vector2 position)
    {
        if (show)
        {
            UIManager.ShowUiElement("SellCubeTip", CATEGORY_TUTORIAL);
            GetElement("SellCubeTip", CATEGORY_TUTORIAL).GetComponent<RectTransform>().anchoredPosition = position;
        }
        else
        {
            UIManager.HideUiElement("SellCubeTip", CATEGORY_TUTORIAL);
        }
    }

    /// <summary>
    /// The merge tip window shows once per save.
    /// </summary>
    public static void SHOW_TUTORIAL_MERGE_TIP()
    {
        if (!SaveData.SAW_TUTORIAL_MERGE_TIP_WINDOW.VALUE)
        {
            SaveData.SAW_TUTORIAL_MERGE_TIP_WINDOW.VALUE = true;
            ShowToast("MergeTip", CATEGORY_TUTORIAL);
        }
    }

    public static void SHOW_TUTORIAL_BOSS_TIP()
    {
        ShowToast("BossTip", CATEGORY_TUTORIAL);
    }

    private static UIElement GetElement(string name, string category)
    {
        return UIManager.GetUiElements(name, category)[0];
    }

    /// <summary>
    /// Shows the element and hides it TOAST_SECONDS later; showing it again restarts the count.
    /// </summary>
    private static void ShowToast(string name, string category)
    {
        Tween hideTween;
        if (toastTweens.TryGetValue(name, out hideTween))
        {
            hideTween.Kill();
        }
        UIManager.ShowUiElement(name, category);
        toastTweens[name] = DOVirtual.DelayedCall(TOAST_SECONDS, () =>
        {
            toastTweens.Remove(name);
            UIManager.HideUiElement(name, category);
        }, true);
    }

    /// <summary>
    /// Shows the tutorial tip with the text in its first Text child.
    /// </summary>
    private static UIElement ShowTutorialTip(string name, string tip)
    {
        UIManager.ShowUiElement(name, CATEGORY_TUTORIAL);
        UIElement element = GetElement(name, CATEGORY_TUTORIAL);
        element.GetComponentInChildren<Text>(true).text = tip;
        return element;
    }
}
