/*
 * Keeps the main gem counter in step with the saved gem total and manages the task button and its
 * new-item tip. The label is set directly on enable and on UI_UPDATE_GEM_AMOUNT broadcasts,
 * counting up with a tween when the broadcast asks for animation. The task button starts hidden
 * and appears after the task tutorial or a showbtn signal. Achievement and task events re-check
 * the accomplished count to start or stop the tip animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using brivario;
using DG.Tweening;
using brivario.achievement;

public class UIGem : MonoBehaviour
{
	[SerializeField]
	private Text gemLabel;

	/// <summary>
	/// Holds the running count-up so a new animated update or disabling can kill it first.
	/// </summary>
	private Tween amountTween;

	private Transform taskTip;

	private Transform taskBtn;

	/// <summary>
	/// Both children are looked up by path and hidden, and either may be missing. Later uses either
	/// check for null or are only reachable when the tip exists.
	/// </summary>
	void Awake()
	{
		this.taskTip = this.transform.Find( "UIB - Task/NewIcon" );
		this.taskBtn = this.transform.Find("UIB - Task");
		if (null != this.taskBtn)
		{
			this.taskBtn.gameObject.SetActive(false);
		}

		if (null != this.taskTip)
		{
			this.taskTip.gameObject.SetActive(false);
		}
	}

	 void Start()
	{
		if (null != this.taskTip)
		{   
			this.RefreshTaskTip();
		}

		if(null != this.taskBtn)
		{
			// Shows the task button once the task tutorial has been finished or has begun.
			if (0 < SaveData.GetInt(SaveData.IKEY_TASK_TUTORIAL, 0) ||
				TutorialController.Instance.TaskTutorStarted )
			{
				this.taskBtn.gameObject.SetActive(true);
			}
		}
	}

	void OnEnable()
	{
		// Sets the label from the saved total without animation, so it is correct before any
		// broadcast arrives.
		this.UpdateGemAmount_Listener(false, 0, 0);
		Messenger<bool, int, int>.AddListener(DLEvents.UI_UPDATE_GEM_AMOUNT, this.UpdateGemAmount_Listener);
		
		if(null != this.taskTip)
		{
			// These listeners are only added when the tip exists, which is what lets their
			// handlers call RefreshTaskTip without a null check.
			Messenger<string>.AddListener("g-ach-signal", this.OnAchievementSignal);
			Messenger<Achievement,string>.AddListener("g-achi-state", this.OnAchieveState);
			Messenger<Task, string>.AddListener("g-task-state", this.OnTaskState);
		}
	}

	void OnDisable()
	{
		Messenger<bool, int, int>.RemoveListener(DLEvents.UI_UPDATE_GEM_AMOUNT, this.UpdateGemAmount_Listener);
		// OnEnable sets the label again, so a count still running is stopped here.
		if (null != this.amountTween)
			this.amountTween.Kill();

		if (null != this.taskTip)
		{
			Messenger<string>.RemoveListener("g-ach-signal", this.OnAchievementSignal);
			Messenger<Achievement, string>.RemoveListener("g-achi-state", this.OnAchieveState);
			Messenger<Task, string>.RemoveListener("g-task-state", this.OnTaskState);
		}
	}

	void RefreshTaskTip()
	{
		// The tip animates while at least one achievement is accomplished and stops when none are.
		var accomplished = DLSingleton<AchievementController>.Instance.CountAccomplished();
		if (accomplished > 0)
		{
			UIMainButtons.DoNewTipAnimation(this.taskTip.GetComponent<RectTransform>());
		}
		else
		{
			UIMainButtons.KillNewTipAnimation(this.taskTip.GetComponent<RectTransform>());
		}
	}

	void ShowTaskButton()
	{
		if(null != this.taskBtn)
		{
			this.taskBtn.gameObject.SetActive(true);
		}
	}

	void OnAchievementSignal(string evt)
	{
		if (null != this.taskTip)
		{
			switch (evt)
			{
				// Init and reward both re-check the accomplished count, and unknown signals are
				// ignored.
				case "init":
					this.RefreshTaskTip();
					break;
				case "reward":
					this.RefreshTaskTip();
					break;
				case "showbtn":
					this.ShowTaskButton();
					break;
				default:
					break;
			}
		}
	}

	void OnAchieveState(Achievement ac, string state)
	{
		if (state == "accomplish")
		{
			this.RefreshTaskTip();
		}
	}

	void OnTaskState(Task task, string state)
	{
		if (state == "accomplish")
		{
			this.RefreshTaskTip();
		}
	}

    /// <summary>
    /// With animation, the count starts from the number now shown in the label, so the label must
    /// hold a plain integer for Convert.ToInt32. It runs for 2 seconds toward the saved total,
    /// ignoring Time.timeScale. The target always comes from SaveData, whatever values the
    /// broadcast carries.
    /// </summary>
    void UpdateGemAmount_Listener(bool useAnimation, int delta, int currNum)
	{
		if (useAnimation)
		{
            // make sure kill previous.
            if (null != this.amountTween)
                this.amountTween.Kill();

			var now = System.Convert.ToInt32(this.gemLabel.text);
			this.amountTween = DOTween.To(() => now, x => now = x, SaveData.GEM.VALUE, 2f)
            .SetEase(Ease.OutSine)
            .OnUpdate(()=> 
            { 
                this.gemLabel.text = now.ToString();
            }).SetUpdate(true);

		}
		else
		{
            this.gemLabel.text = SaveData.GEM.VALUE.ToString();
		}
	}
}
