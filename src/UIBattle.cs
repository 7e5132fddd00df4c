/*
 * Keeps one life bar per enemy and one timed tip per wave start, driven by Messenger events it
 * subscribes to only while enabled. A new enemy gets a bar parented here that follows the enemy;
 * Update rewrites each bar's percentage and icons every frame; a delete event destroys it. A tip
 * scales in, and a delayed call removes it after TIP_SHOW_TIME and reports the level. lifeBars,
 * tips and tipTweens are what CleanAllItems clears.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD: a life bar (EnemyLifeBar) over each enemy from UI_NEW_ENEMY to UI_DELETE_ENEMY,
/// and the wave-start tip, after which "ui_battle_tip_done" is broadcast with the wave's level.
/// </summary>
public class UIBattle : MonoBehaviour
{
    private const float TIP_SHOW_TIME = 2f;

    private Dictionary<Enemy, EnemyLifeBar> lifeBars = new Dictionary<Enemy, EnemyLifeBar>();
    private List<GameObject> tips = new List<GameObject>();
    private List<Tween> tipTweens = new List<Tween>();

    private void OnEnable()
    {
        Messenger<Enemy>.AddListener(DLEvents.UI_NEW_ENEMY, NewEnemy_Listener);
        Messenger<Enemy>.AddListener(DLEvents.UI_DELETE_ENEMY, DeleteEnemy_Listener);
        Messenger<int, bool>.AddListener(DLEvents.UI_START_MISSION, StartMission_Listener);
    }

    private void OnDisable()
    {
        Messenger<Enemy>.RemoveListener(DLEvents.UI_NEW_ENEMY, NewEnemy_Listener);
        Messenger<Enemy>.RemoveListener(DLEvents.UI_DELETE_ENEMY, DeleteEnemy_Listener);
        Messenger<int, bool>.RemoveListener(DLEvents.UI_START_MISSION, StartMission_Listener);
    }

    private void Update()
    {
        // UI_NEW_ENEMY comes before the enemy's data is set, so the bar reads it here.
        foreach (var pair in lifeBars)
        {
            Enemy enemy = pair.Key;
            EnemyLifeBar bar = pair.Value;
            // Life is shown on the 0 to 100 scale set as valueMax when the bar is made; a MaxLife
            // of zero or less shows a full bar instead of dividing by it.
            bar.lifeBar.valueCurrent = enemy.MaxLife > 0 ? (int)System.Math.Ceiling(enemy.Life / enemy.MaxLife * 100) : 100;
            bar.eliteIcon.SetActive(enemy.IsElite);
            bar.bossIcon.SetActive(enemy.IsBoss);
        }
    }

    private void NewEnemy_Listener(Enemy enemy)
    {
        EnemyLifeBar bar = Instantiate(Resources.Load<GameObject>(GameSettings.RES_ENEMY_LIFE_BAR), transform).GetComponent<EnemyLifeBar>();
        bar.followObject = enemy.gameObject;
        bar.lifeBar.valueMax = 100;
        bar.lifeBar.valueCurrent = 100;
        lifeBars[enemy] = bar;
    }

    private void DeleteEnemy_Listener(Enemy enemy)
    {
        EnemyLifeBar bar;
        // A delete for an enemy without a bar, or a second delete, does nothing.
        if (lifeBars.TryGetValue(enemy, out bar))
        {
            lifeBars.Remove(enemy);
            Destroy(bar.gameObject);
        }
    }

    private void StartMission_Listener(int missionLevel, bool isBossMission)
    {
        GameObject tip = Instantiate(Resources.Load<GameObject>(isBossMission ? GameSettings.RES_TIP_START_MISSION_BOSS : GameSettings.RES_TIP_START_MISSION), transform);
        tip.GetComponentInChildren<Text>().text = missionLevel.ToString();
        tip.transform.localScale = Vector3.one * 0.6f;
        // SetUpdate(true) runs the scale-in on unscaled time, so the speed boost or a pause does
        // not change it.
        tip.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
        tips.Add(tip);

        // Declared first so the callback can remove its own tween from tipTweens.
        Tween tipTween = null;
        // The true argument ignores timeScale, so a tip lasts two real seconds at any game speed.
        tipTween = DOVirtual.DelayedCall(TIP_SHOW_TIME, () =>
        {
            tipTweens.Remove(tipTween);
            tips.Remove(tip);
            tip.transform.DOKill();
            Destroy(tip);
            Messenger<int>.Broadcast("ui_battle_tip_done", missionLevel);
        }, true);
        tipTweens.Add(tipTween);
    }

    /// <summary>
    /// Removes every life bar and tip (time leap); a removed tip reports nothing.
    /// </summary>
    public void CleanAllItems()
    {
        // The pending delayed calls are killed before the tips go, so none of them fires
        // afterwards.
        foreach (Tween t in tipTweens)
            t.Kill();
        tipTweens.Clear();
        foreach (GameObject tip in tips)
        {
            tip.transform.DOKill();
            Destroy(tip);
        }
        tips.Clear();
        foreach (EnemyLifeBar bar in lifeBars.Values)
            Destroy(bar.gameObject);
        lifeBars.Clear();
    }
}
