/*
 * Shows a horizontal strip of mission-number labels centred on the saved mission level, and slides
 * it one step whenever a mission of a different level starts. ResetAllItems builds seven labels,
 * from three levels below the current one to three above it. NextMission and PreviousMission each
 * add a label at one end, tween every label one slot over through MoveAnimation, and destroy the
 * label at the other end once the tween finishes. The order of itemList matches the order of the
 * slots, and currentMissionLevel tracks the centred level. A boss-fight button appears after a
 * mission interval when the next mission is a boss and the save data marks the player ready.
 */
using System.Collections.Generic;
using UnityEngine;

using DoozyUI;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class UIMissionInfo : MonoBehaviour
{
	#region Variables

	[SerializeField] RectTransform container;

	[SerializeField] GameObject btBossFightContainer;
	[SerializeField] Button btBossFight;

	/// <summary>
	/// size.x is the horizontal step between neighbouring slots; size.y is not read here.
	/// </summary>
	Vector2 size = new Vector2(90, 90);
	float animationTime = 1f;

	/// <summary>
	/// With seven slots and an offset of 3, index 3 is the centre slot, where position is zero and
	/// scale is one, and three labels sit on each side of it.
	/// </summary>
	int itemMaxCount = 7;
	int missionLevelOffset = 3;

	Color colorNormal = DLUtils.RGBTOUnityColor(255, 165, 0, 255);
	Color colorElite = DLUtils.RGBTOUnityColor(175, 105, 205, 255);
	Color colorBoss = DLUtils.RGBTOUnityColor(170, 0, 60, 255);

	int currentMissionLevel;
	List<RectTransform> itemList;
	#endregion

	#region Standard Unity Methods
	void Start()
	{
		ResetAllItems();
	}

	void OnEnable()
	{
		btBossFight.onClick.AddListener(OnClickBossFight);

		Messenger<int, bool>.AddListener(DLEvents.UI_START_MISSION, StartMission_Listener);
		Messenger<bool, bool>.AddListener(DLEvents.UI_END_MISSION, EndMission_Listener);
	}

	void OnDisable()
	{
		btBossFight.onClick.RemoveListener(OnClickBossFight);

		Messenger<int, bool>.RemoveListener(DLEvents.UI_START_MISSION, StartMission_Listener);
		Messenger<bool, bool>.RemoveListener(DLEvents.UI_END_MISSION, EndMission_Listener);
	}
	#endregion

	#region Methods
	public void ResetAllItems()
	{
		// remove all
		for (int i = 0; i < container.childCount; i++)
		{
			// Destroy takes effect at the end of the frame, so childCount stays fixed while the
			// loop runs and every old child is reached.
			Destroy(container.GetChild(i).gameObject);
		}
		if (itemList != null) itemList.Clear();

		// create item
		itemList = new List<RectTransform>();
		currentMissionLevel = SaveData.MISSION_LEVEL.VALUE;
		int startIndex = currentMissionLevel;
		// Example: a saved level of 10 gives labels 7 to 13, with 10 at index 3, the centre slot.
		startIndex -= missionLevelOffset;
		for (int i = 0; i < itemMaxCount; i++)
		{
			RectTransform item = CreateMissionLabel(startIndex + i);
			itemList.Add(item);
			item.localPosition = GetPositionFromIndex(i);
			item.localScale = GetScaleFromIndex(i);
		}

		btBossFightContainer.SetActive(false);
		// The boss button stays hidden for one mission interval, then SwitchBossFightButton
		// decides whether to show it.
		DOVirtual.DelayedCall(GameSettings.MISSION_INTERVAL, SwitchBossFightButton);
	}

	private void OnClickBossFight()
	{
		if (!SaveData.BOSS_CHALLENGE_CLICKED.VALUE)
			SaveData.BOSS_CHALLENGE_CLICKED.VALUE = true;

		btBossFightContainer.SetActive(false);
		GameManager.Instance.MissionManager.BossFight();

		UIManager.PlaySound("Click");
	}

	private void EndMission_Listener(bool isWin, bool isBossMission)
	{
		DOVirtual.DelayedCall(GameSettings.MISSION_INTERVAL, SwitchBossFightButton);
	}

	private void SwitchBossFightButton()
	{
		bool activeBossFight = SaveData.READY_TO_FIGHT_BOSS.VALUE;
		// The button is shown only when the ready flag is set and the level after the saved one is
		// a boss mission.
		if (!GameSettings.IS_BOSS_MISSION(SaveData.MISSION_LEVEL.VALUE + 1))
		{
			activeBossFight = false;
		}

		btBossFightContainer.SetActive(activeBossFight);
	}

	private RectTransform CreateMissionLabel(int missionLevel)
	{
		RectTransform missionLabel = Instantiate(Resources.Load<RectTransform>(GameSettings.RES_MISSION_INFO_LABEL), container);

		// - Type
		bool isBossMission = GameSettings.IS_BOSS_MISSION(missionLevel);
		bool isEliteMission = false;
		// A level is elite when it is a multiple of half of BOSS_MISSION_COUNT and is not a boss
		// level.
		if (!isBossMission && missionLevel % (GameSettings.BOSS_MISSION_COUNT / 2) == 0)
			isEliteMission = true;

		GameObject eliteContainer = missionLabel.Find("IconElite").gameObject;
		GameObject bossContainer = missionLabel.Find("IconBoss").gameObject;
		eliteContainer.SetActive(false);
		bossContainer.SetActive(false);
		Image background = missionLabel.GetComponent<Image>();

		// - Label Info
		if (isBossMission)
		{
			background.color = colorBoss;
			bossContainer.SetActive(true);
		}
		else if (isEliteMission)
		{
			background.color = colorElite;
			eliteContainer.SetActive(true);
		}
		else
		{
			background.color = colorNormal;
		}
		missionLabel.Find("Text").GetComponent<TextMeshProUGUI>().text = missionLevel.ToString();

		// Labels for levels below 1 are still created and kept in itemList but hidden, so list
		// indices keep matching slot positions near the start of the game.
		if (missionLevel < 1)
		{
			missionLabel.gameObject.SetActive(false);
		}

		return missionLabel;
	}

	private Vector3 GetPositionFromIndex(int index)
	{
		// Positions are measured from the centre slot and pulled inward by 10 per step beyond the
		// first neighbour. Example: index 4 gives 90, index 5 gives 180 - 20 = 160, and index 0
		// gives -270 + 30 = -240.
		int useIndex = index - missionLevelOffset;
		float centerOffset = 0f;
		if (Mathf.Abs(useIndex) > 1)
			centerOffset = useIndex * 10;

		return new Vector3(useIndex * size.x - centerOffset, 0, 0);
	}

	private Vector3 GetScaleFromIndex(int index)
	{
		// Scale drops by 0.2 per slot away from the centre: index 3 gives 1, index 2 or 4 gives
		// 0.8, and index 0 or 6 gives 0.4.
		float value = 1 - Mathf.Abs((index - missionLevelOffset) * 0.2f);
		return Vector3.one * value;
	}

	private void StartMission_Listener(int missionLv, bool bossMission)
	{
		// The strip moves only one step whatever the gap between levels, and an equal level leaves
		// it unchanged.
		if (currentMissionLevel > missionLv)
		{
			PreviousMission();
		}
		else if (currentMissionLevel < missionLv)
		{
			NextMission();
		}
	}

	private void NextMission()
	{
		currentMissionLevel++;

		// add next
		RectTransform item = CreateMissionLabel(currentMissionLevel + missionLevelOffset);
		itemList.Add(item);
		item.localPosition = GetPositionFromIndex(itemList.IndexOf(item));
		item.localScale = GetScaleFromIndex(itemList.IndexOf(item));

		// move animation
		MoveAnimation(1);

		// remove first
		DOVirtual.DelayedCall(animationTime + 0.05f, () =>
		{
			RectTransform firstItem = itemList[0];
			itemList.Remove(firstItem);
			Destroy(firstItem.gameObject);
		});
	}

	private void PreviousMission()
	{
		currentMissionLevel--;

		// add previous
		RectTransform item = CreateMissionLabel(currentMissionLevel - missionLevelOffset);
		// After the insert the new label starts at slot 0, and MoveAnimation(0) slides every older
		// label to its new, one-higher index, which pushes them right.
		itemList.Insert(0, item);
		item.localPosition = GetPositionFromIndex(itemList.IndexOf(item));
		item.localScale = GetScaleFromIndex(itemList.IndexOf(item));

		// move animation
		MoveAnimation(0);

		// remove last
		DOVirtual.DelayedCall(animationTime + 0.05f, () =>
		{
			// The label that ended at slot 7 is destroyed after the tween.
			RectTransform lastItem = itemList[itemList.Count - 1];
			itemList.Remove(lastItem);
			Destroy(lastItem.gameObject);
		});
	}

	private void MoveAnimation(int indexOffset)
	{
		// Each label's position and scale both tween to the slot at its list index minus
		// indexOffset; with offset 1, the old first label heads to slot -1 (position -320, scale
		// 0.2).
		for (int i = 0; i < itemList.Count; i++)
		{
			itemList[i].DOLocalMove(GetPositionFromIndex(i - indexOffset), animationTime).SetEase(Ease.InOutBack);
			itemList[i].DOScale(GetScaleFromIndex(i - indexOffset), animationTime).SetEase(Ease.InOutBack);
		}
	}
	#endregion
}
