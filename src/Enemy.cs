using UnityEngine;

/// <summary>
/// An enemy of a wave: walks from where it was spawned straight to the end point, and stands still
/// while GameManager.HaltTroops is set. It calls MissionManager.KillEnemy when its life runs out
/// and LostMission when it reaches the end, each at most once and only while the mission still
/// lists it (an earlier kill or a lost wave in the same frame has already removed it).
/// </summary>
public class Enemy : MonoBehaviour
{
    public GameObject superBossEff;

    private Transform endPoint;
    private float speed;
    private bool dead;

    public double Life { get; private set; }

    public double MaxLife { get; private set; }

    public bool IsElite { get; private set; }

    public bool IsBoss { get; private set; }

    public bool IsDead
    {
        get
        {
            return dead;
        }
    }

    public void InitialEnemyData(Transform endPoint, int missionLevel, double life, float speed, bool isElite, bool isBoss)
    {
        this.endPoint = endPoint;
        this.speed = speed;
        Life = life;
        MaxLife = life;
        IsElite = isElite;
        IsBoss = isBoss;
    }

    private void Update()
    {
        if (dead || GameManager.Instance.HaltTroops)
            return;

        Vector3 way = endPoint.position - transform.position;
        float step = speed * Time.deltaTime;
        if (way.magnitude > step)
        {
            transform.position += way.normalized * step;
            return;
        }
        transform.position = endPoint.position;
        dead = true;
        MissionManager missionMgr = GameManager.Instance.MissionManager;
        if (missionMgr.enemyList.Contains(this))
            missionMgr.LostMission();
    }

    public void Hurt(double damage)
    {
        if (dead)
            return;
        Life -= damage;
        if (Life > 0)
            return;
        dead = true;
        MissionManager missionMgr = GameManager.Instance.MissionManager;
        if (missionMgr.enemyList.Contains(this))
            missionMgr.KillEnemy(this);
    }
}
