using UnityEngine;

/// <summary>
/// One wave. Every BOSS_MISSION_COUNT-th level is a boss wave of a single boss; other waves have
/// ENEMY_COUNT_PER_MISSION enemies, and from level 3 on up to three of them are elite, more the
/// nearer the next boss level.
/// </summary>
public class MissionData
{
    public int MissionLevel { get; private set; }

    public bool BossMission { get; private set; }

    public int EnemyCount { get; private set; }

    public int EliteCount { get; private set; }

    /// <summary>
    /// The enemy prefab is Resources "enemies/enemy_" + EnemyCode.
    /// </summary>
    public int EnemyCode { get; private set; }

    public float EnemySpeed { get; private set; }

    public MissionData(int missionLevel)
    {
        MissionLevel = missionLevel;
        BossMission = GameSettings.IS_BOSS_MISSION(missionLevel);
        EnemyCount = BossMission ? 1 : GameSettings.ENEMY_COUNT_PER_MISSION;
        EliteCount = BossMission ? 0 : Mathf.Min(missionLevel % GameSettings.BOSS_MISSION_COUNT / 3, EnemyCount);
        EnemyCode = 1;
        EnemySpeed = GameSettings.ENEMY_BASE_SPEED;
    }

    public double GetEnemyLife(bool isElite)
    {
        return GameSettings.GET_ENEMY_LIFE(isElite, BossMission);
    }
}
