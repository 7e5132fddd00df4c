/*
 * Runs a timed time-leap sequence. After 2 s it flags the leap, resets boss-challenge counters and
 * clears mission objects, cache, battle items and the UFO. It then advances the mission level and
 * leap count, hides the time machine and shows the scene loader. After 4 s it stops child
 * particles and hides itself half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DoozyUI;

public class UILeaptThroughTime : MonoBehaviour
{
    public void StartLeaptThroughTime()
    {
        DOVirtual.DelayedCall(2.0f, () =>
        {
            SaveData.IS_LEAPTING_THROUGH_TIME.VALUE = true;
            SaveData.BOSS_CHALLENGE_LOST_STAGE.VALUE = 0;
            SaveData.BOSS_CHALLENGE_LOST_FIRSTTIME.VALUE = 0;

            //清除所有cube
            DLSingleton<GameManager>.Instance.MissionManager.ClearAllCurrentObject();
            DLSingleton<GameManager>.Instance.MissionManager.ClearGameWinTween();
            DLSingleton<CacheController>.Instance.DestroyAll();

            // Takes the first matching element, so that panel must be registered.
            DoozyUI.UIManager.GetUiElements("Battle_Panel", "MainUI")[0].GetComponent<UIBattle>().CleanAllItems();

            DLSingleton<AdsManager>.Instance.DestroyUFO();

            // The level is computed from the leap count before the increment below. With a count
            // of 0, the level becomes GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(0) + 1 and the count then
            // becomes 1.
            SaveData.MISSION_LEVEL.VALUE = GameSettings.GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE) + 1;

            SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE += 1;

            DoozyUI.UIManager.GetUiElements("MissionInfo_Panel", "MainUI")[0].GetComponent<UIMissionInfo>().ResetAllItems();

            Messenger<string, int>.Broadcast("game-event-0", "timeleap", 0);

            //关闭时光机界面
            UICaller.HIDE_TIME_MACHINE_UI();

            UICaller.SHOW_SCENE_LOADER(false);

            //游戏速度调整
            GameSettings.OLD_TIME_SCALE = SaveData.DOUBLE_GAME_SPEED_SWITCH.VALUE ? GameSettings.DOUBLE_GAME_SPEED : 1.0f;

            Messenger<UIMainButtons.NewTipType>.Broadcast(DLEvents.UI_NEW_TIP_HIDE, UIMainButtons.NewTipType.NewTimeMachine);
        }, true);

        // Fires 2 s after the reset: stops all child particle systems, then hides this UI 0.5 s
        // later.
        DOVirtual.DelayedCall(4.0f, () =>
        {
            foreach (var item in GetComponentsInChildren<ParticleSystem>())
            {
                item.Stop();
            }

            DOVirtual.DelayedCall(0.5f, () =>
            {
                UICaller.HIDE_LEAPT_THROUGH_TIME();
            }, true);
        }, true);
    }
}
