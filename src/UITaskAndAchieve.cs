/*
 * Shows up to three daily tasks in fixed slots and a freshly rebuilt list of achievements, and
 * pays out their gold and gem rewards. Each OnEnable refills both lists, then after a short delay
 * snaps the list to the first achievement that is accomplished but not yet rewarded. Collecting an
 * achievement schedules the same jump again. scrollTween holds the pending jump so StopAutoScroll
 * can cancel it. While the task tutorial runs, InitTaskListView anchors the tutorial mask on the
 * first collectable task's reward button, or ends the tutorial when no task is collectable.
 */
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using brivario.achievement;
using brivario.sdk;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class UITaskAndAchieve: MonoBehaviour
{
    public GameObject prefabTaskListItem;

    public GameObject prefabAchieveListItem;

    public ScrollRect listView;

    protected RectTransform contentPanel;

    protected Transform taskListView;

    /// <summary>
    /// The task slots found under the child named TaskList, inactive ones included.
    /// InitTaskListView indexes slots 0 to 2, so at least three must exist.
    /// </summary>
    protected TaskListItem[] taskListItems;

    /// <summary>
    /// Holds one entry per visible achievement row, in the same order as the rows under
    /// listView.content. GotoNextReward depends on that order to find the row to jump to.
    /// </summary>
    protected List<AchieveListItem> mAchievements;

    /// <summary>
    /// A pending delayed scroll, or null when none is waiting.
    /// </summary>
    protected Tween scrollTween;

    private void Awake()
    {
        mAchievements = new List<AchieveListItem>();
        // Requires a direct child named TaskList; without one the next line fails.
        taskListView = transform.Find("TaskList");
        taskListItems = taskListView.GetComponentsInChildren<TaskListItem>(true);
        contentPanel = listView.content;
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        InitTaskListView();
        InitAchieveListView();
        // Cancels a scroll still pending from an earlier enable or collect before a new one is
        // scheduled.
        StopAutoScroll();
        // The jump runs after this call's rebuild instead of during it. scrollTween is cleared
        // first so that StopAutoScroll, called inside GotoNextReward, does not kill the tween that
        // is already firing.
        scrollTween = DOVirtual.DelayedCall(0.01f, () => {
            scrollTween = null;
            GotoNextReward();
        });
    }

    private void OnDisable()
    {
    }

    private void StopAutoScroll()
    {
        if(scrollTween != null) {
            scrollTween.Kill();
            scrollTween = null;
        }
    }

    /// <summary>
    /// Walks the rows in display order and snaps to the first achievement that is accomplished but
    /// not rewarded, returning true. It returns false and leaves the scroll where it is when there
    /// is no such row.
    /// </summary>
    private bool GotoNextReward()
    {
        StopAutoScroll();
        for(int i =0;i < mAchievements.Count; i++) {
            AchieveListItem item = mAchievements[i];
            Achievement achievement = item.achievement;
            if(achievement.accomplished && !achievement.rewarded) {
                float percent = (float)i / mAchievements.Count;
                Debug.LogFormat("Scroll to: {0} {1}", i, percent);
                ScrollTo(item, percent);
                return true;
            }
        }
        return false;
    }

    private void ScrollTo(AchieveListItem item, float percent)
    {
        // Stops any inertia first, so leftover velocity does not carry the content away from the
        // position set next.
        listView.StopMovement();
        RectTransform itemRT = item.GetComponent<RectTransform>();
        contentPanel.localPosition = GetSnapToPositionToBringChildIntoView(listView, itemRT);
    }

    private static Vector2
    GetSnapToPositionToBringChildIntoView(ScrollRect instance, RectTransform child)
    {
        // Forces layout so that the positions read below reflect the rows just created.
        Canvas.ForceUpdateCanvases();
        Vector2 viewportLocalPosition = instance.viewport.localPosition;
        Vector2 childLocalPosition = child.localPosition;
        // Adds the child's height to its y before negating. For example, a viewport at (0,0) and a
        // child at y -500 with height 100 give a content position of (0, 400).
        childLocalPosition.y += child.sizeDelta.y;
        return new Vector2(
0 - (viewportLocalPosition.x + childLocalPosition.x),
0 - (viewportLocalPosition.y + childLocalPosition.y)
);
    }

    private void InitTaskListView()
    {
        var tasks = DLSingleton<AchievementController>.Instance.GetDailyTaskes();

        // With no task list at all, every slot is hidden.
        if(tasks == null) {
            foreach(var item in taskListItems) {
                item.gameObject.SetActive(false);
            }
            return;
        }

        // Fills the first three slots in order. Tasks beyond the third are not shown, and slots
        // without a task are hidden.
        for (int i = 0; i < 3; ++i)
        {
            if (i < tasks.Count)
            {
                this.taskListItems[i].task = tasks[i];
                this.taskListItems[i].gameObject.SetActive(true);
                RefreshTaskItem(taskListItems[i]);
            }
            else
            {
                this.taskListItems[i].gameObject.SetActive(false);
            }
        }
        if(TutorialController.Instance && TutorialController.Instance.TaskTutorStarted) {
            // The tutorial canvas is switched off while the anchor is chosen. It is switched back
            // on only through ActiveMask below.
            TutorialController.Instance.EnableCanvas(false);
            TaskListItem anchorItem = null;
            foreach(var item in taskListItems) {
                // Hidden slots hold no task of today's list.
                if(!item.gameObject.activeSelf) continue;
                var task = item.task;
                if(task.accomplished && !task.rewarded) {
                    anchorItem = item;
                    break;
                }
            }
            // No collectable task means the tutorial step cannot be shown, so it is closed at once
            // and clicks are re-enabled.
            if(anchorItem == null) {
                FinishTaskTutor();
                UIManager.EnableButtonClicks();
                return;
            }

            var anchor = anchorItem.rewardButton.gameObject.AddComponent<TutorialAnchor>();
            anchor.anchorName = "task-bonus";

            // Clicks come back together with the mask, 0.1 s after the anchor is added.
            DOVirtual.DelayedCall(0.1f, () => {
                UIManager.EnableButtonClicks();
                TutorialController.Instance.ActiveMask("task-bonus");
            });
        }
    }

    void FinishTaskTutor()
    {
        AnalyticsHelper.TrackGuide("成就任务");
        TutorialController.Instance.EnableCanvas(false);
        // Saving 1 under IKEY_TASK_TUTORIAL records the tutorial as done. The flags below release
        // the tutorial and the paused UI.
        SaveData.SetInt(SaveData.IKEY_TASK_TUTORIAL, 1);
        TutorialController.Instance.TaskTutorStarted = false;
        GameSettings.GAME_PAUSED_UI = false;
    }

    #region Achieve
    private void InitAchieveListView()
    {
        Transform content = this.listView.content.transform;
        // childCount is read once before the loop. Destroy only takes effect at the end of the
        // frame, so the indices stay valid while the loop runs forward.
        int childCount = content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        mAchievements.Clear();
        List<Achievement> list = DLSingleton<AchievementController>.Instance.GetSortedAchievements();
        for (int i =0; i < list.Count; i++)
        {
            // Invisible achievements get no row, so positions in mAchievements can differ from
            // positions in the sorted list.
            if (list[i].invisible) continue;
            AchieveListItem item = Instantiate(this.prefabAchieveListItem, content).GetComponent<AchieveListItem>();
            Achievement achievement = list[i];
                item.achievement = achievement;
            this.mAchievements.Add(item);
            this.RefreshAchieveItem(item);
        }
    }

    private void OnClickCollect(AchieveListItem item)
    {
        Achievement achievement = item.achievement;
        // Collects only an accomplished, unrewarded achievement. Repeated clicks after that change
        // nothing.
        if (!achievement.accomplished || achievement.rewarded)
        {
            return;
        }
        // The amounts are read before OnCollectAward, so the payout matches what the row offered
        // when it was clicked.
        int addGold = achievement.GetAwardGold();
        int addGem = achievement.GetAwardGem();
        DLSingleton<AchievementController>.Instance.OnCollectAward(achievement);
        this.RefreshAchieveItem(item);
        if (addGold > 0)
        {
            SaveData.GOLD.AddGold((uint)addGold, true, true);
        }
        if (addGem > 0)
        {
            // Gems are added straight to the saved total. The broadcast carries both the amount
            // added and the new total, e.g. 40 + 10 sends 10 and 50.
            int gem = SaveData.GEM.VALUE + addGem;
            SaveData.GEM.VALUE = gem;
            Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, addGem, gem);
            Messenger<int>.Broadcast("g-add-gem", addGem);
            this.PlayGemAnim(addGem);
            AnalyticsHelper.TrackAddCoin("钻石", "成就奖励", addGem, (uint)gem);
        }
        Messenger<string>.Broadcast("g-ach-signal", "reward");

        //自动滚动
        scrollTween = DOVirtual.DelayedCall(0.001f, () => {
            scrollTween = null;
            GotoNextReward();
        });
    }

    private void RefreshAchieveItem(AchieveListItem item)
    {
        Achievement achievement = item.achievement;
        AchievementDef def = achievement.acDef;
        Transform textTrans = item.rewardButton.transform.Find("Text");
        Text btnTxt = null;
        if (null != textTrans)
        {
            btnTxt = textTrans.GetComponent<Text>();
        }
        // Three button states. Collectable shows an active Collect button. Rewarded at the maximum
        // level shows a disabled Finished button. Any other state, including rewarded with a
        // further phase still to go, hides the button.
        if (achievement.accomplished && !achievement.rewarded)
        {
            item.rewardButton.gameObject.SetActive(true);
            item.rewardButton.interactable = true;
            if (null != btnTxt) btnTxt.text = ScriptLocalization.Collect;
        }
        else
        {
            bool needShowFinishedButton = false;
            if (achievement.accomplished && achievement.rewarded && achievement.IsMaxLevel())
            {
                item.rewardButton.gameObject.SetActive(true);
                item.rewardButton.interactable = false;
                if (null != btnTxt) btnTxt.text = ScriptLocalization.Finished;
                needShowFinishedButton = true;
            }
            if (!needShowFinishedButton)
            {
                item.rewardButton.gameObject.SetActive(false);
            }
        }

        var value = achievement.GetMaxProgress();
        item.progressBar.SetValueMax((int)value);
        item.progressBar.SetValueCurrent((int)achievement.progressNum);
        // A gold award shows the coin view. Otherwise the gem view is shown with the gem amount.
        if (achievement.GetAwardGold() > 0)
        {
            item.coinBonusView.SetActive(true);
            item.gemBonusView.SetActive(false);
            item.valueLabel.text = string.Format("x{0}", DLUtils.ConvertIntToString(achievement.GetAwardGold(), 2));
        }
        else
        {
            item.coinBonusView.SetActive(false);
            item.gemBonusView.SetActive(true);
            item.valueLabel.text = string.Format("x{0}", DLUtils.ConvertIntToString(achievement.GetAwardGem(), 2));
        }
        item.descLabel.supportRichText = true;
        // The maximum progress is inserted into the localized description in yellow rich text.
        string valueStr = string.Format("<color=yellow>{0}</color>", value);
        string desc = string.Format(LocalizationManager.GetTranslation(def.desc_fmt), valueStr);
        string descStr = "";
        // Single-phase achievements show the plain description. Others append the localized step
        // word and the current phase, as in "desc Step-2" for phase 2.
        if (def.maxPhase == 1)
        {
            descStr = desc;
        }
        else
        {
            descStr = string.Format("{0} {1}-{2}", desc, ScriptLocalization.Step, achievement.phase);
        }
        item.descLabel.text = descStr;

        // The listener of an earlier refresh is dropped, so one click collects one phase.
        item.rewardButton.onClick.RemoveAllListeners();
        item.rewardButton.onClick.AddListener(()=> {
            this.OnClickCollect(item);
        });
    }

    #endregion

    #region Task

    private void OnClickCollect(TaskListItem item)
    {
        // Any click on a task reward ends a running task tutorial, even before the collect check
        // below.
        if(TutorialController.Instance.TaskTutorStarted) {
            FinishTaskTutor();
        }
        StopAutoScroll();
        Task task = item.task;
        if (!task.accomplished || task.rewarded)
        {
            return;
        }
        // The task is marked rewarded locally, then AppendTaskState(task, 1) passes it to the
        // controller. The check above stops a second payout for the same task.
        task.rewarded = true;
        DLSingleton<AchievementController>.Instance.AppendTaskState(task, 1);
        this.RefreshTaskItem(item);

        //Coin
        int addGold = task.GetAwardGold();
        if (addGold > 0)
        {
            SaveData.GOLD.AddGold((uint)addGold, true, true);
            // Analytics receives the new gold total, read after AddGold.
            AnalyticsHelper.TrackAddCoin("金币", "每日任务奖励", addGold, SaveData.GOLD.GetGold());
            UICaller.SHOW_TIP(UICaller.TipType.collectCoin, ScriptLocalization.CollectBonus, null, null, "+" + DLUtils.ConvertIntToString(addGold, 2));
        }

        //Gem
        int addGem = task.GetAwardGem();
        if (addGem > 0)
        {
            int gem = SaveData.GEM.VALUE + addGem;
            SaveData.GEM.VALUE = gem;
            Messenger<bool, int, int>.Broadcast(DLEvents.UI_UPDATE_GEM_AMOUNT, true, addGem, gem);
            this.PlayGemAnim(addGem);
            Messenger<int>.Broadcast("g-add-gem", addGem);
            AnalyticsHelper.TrackAddCoin("钻石", "每日任务奖励", addGem, (uint)gem);
        }
        Messenger<string>.Broadcast("g-ach-signal", "reward");
    }

    private void RefreshTaskItem(TaskListItem item)
    {
        Task task = item.task;
        TaskDef def = task.taskDef;
        
        // Three button states: collectable shows Collect, collected shows a disabled Finished
        // button, and unaccomplished hides the button.
        if (task.accomplished && !task.rewarded)
        {
            item.rewardButton.gameObject.SetActive(true);
            item.rewardButton.interactable = true;
            item.buttonText.text = ScriptLocalization.Collect;
        }
        else if(task.accomplished && task.rewarded)
        {
            item.rewardButton.gameObject.SetActive(true);
            item.rewardButton.interactable = false;
            item.buttonText.text = ScriptLocalization.Finished;
        } else
        {
            item.rewardButton.gameObject.SetActive(false);
        }
        // Progress values are cast to int for the bar.
        long value = task.GetMaxProgress();
        item.progressBar.SetValueMax((int)value);
        item.progressBar.SetValueCurrent((int)task.progressNum);
        if (task.GetAwardGold() > 0)
        {
            item.coinBonusView.SetActive(true);
            item.gemBonusView.SetActive(false);
            item.valueLabel.text = string.Format("x{0}", DLUtils.ConvertIntToString(task.GetAwardGold(), 2));
        }
        else
        {
            item.coinBonusView.SetActive(false);
            item.gemBonusView.SetActive(true);
            item.valueLabel.text = string.Format("x{0}", DLUtils.ConvertIntToString(task.GetAwardGem(), 2));
        }
        // Unlike achievements, the task description shows the maximum progress in white.
        var valueStr = string.Format("<color=white>{0}</color>", value);
        item.descLabel.text = string.Format(LocalizationManager.GetTranslation(def.desc_fmt), valueStr);
        item.rewardButton.onClick.AddListener(() => {
            this.OnClickCollect(item);
        });
    }

    #endregion

    #region Helper

    private void PlayGemAnim(int num)
    {
        // Shows a collect tip with the amount, e.g. "+" and the formatted number, and plays the
        // GetGem sound.
        UICaller.SHOW_TIP(UICaller.TipType.collectGem, ScriptLocalization.CollectBonus, null, null, "+" + DLUtils.ConvertIntToString(num, 2));
        UIManager.PlaySound("GetGem");
    }

    #endregion
}
