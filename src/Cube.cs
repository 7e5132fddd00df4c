using DG.Tweening;
using UnityEngine;

/// <summary>
/// A cube on the board: a normal cube on a merge slot, a turret on a turret slot. A turret aims at
/// the nearest enemy within its AttackRange and fires a pooled bullet every AttackSpeed seconds.
/// </summary>
public class Cube : MonoBehaviour
{
    private CubeContainer container;
    private CubeBaseProperty baseProperty;
    private bool landing;
    private float fireTimer;

    public CubeContainer Container
    {
        get
        {
            return container;
        }
    }

    public int CubeLevel { get; private set; }

    public CubeSetting.ColorType ColorType { get; private set; }

    /// <summary>
    /// Damage is recomputed on every read, so upgrades, cards, attack x2 and premium count at once.
    /// </summary>
    public CubeBaseProperty BaseProperty
    {
        get
        {
            baseProperty.UpdateProperty();
            return baseProperty;
        }
    }

    /// <summary>
    /// Set while the finger holds the cube; a held turret does not fire.
    /// </summary>
    public bool Dragging { get; set; }

    public void InitialCube(int cubeLevel, CubeSetting.ColorType colorType)
    {
        CubeLevel = cubeLevel;
        ColorType = colorType;
        baseProperty = new CubeBaseProperty(colorType, 1, 1, cubeLevel);
    }

    /// <summary>
    /// Only moves the cube onto the slot; the slot's Cube and the save are kept by CubeManager.
    /// </summary>
    public void SetContainer(CubeContainer newContainer)
    {
        container = newContainer;
        baseProperty.fightTypeState = container is ContainerOnTurret ? CubeSetting.FightType.Turret : CubeSetting.FightType.Normal;
        transform.SetParent(container.transform);
        transform.position = container.transform.position;
    }

    /// <summary>
    /// A bought cube drops onto its slot; "cube-settled" follows when it lands.
    /// </summary>
    public void PlayDropAnimation()
    {
        landing = true;
        transform.position = container.transform.position + Vector3.up * 2f;
        transform.DOMove(container.transform.position, 0.3f).SetUpdate(true).OnComplete(Settle);
    }

    /// <summary>
    /// Ends a running drop at once (e.g. when the finger picks the cube); does nothing otherwise.
    /// </summary>
    public void Settle()
    {
        if (!landing)
            return;
        landing = false;
        transform.DOKill();
        transform.position = container.transform.position;
        Messenger<Cube, int>.Broadcast("cube-settled", this, GameManager.Instance.CubeManager.CountNormalCubes());
    }

    private void Update()
    {
        if (!(container is ContainerOnTurret) || Dragging)
            return;
        MissionManager missionMgr = GameManager.Instance.MissionManager;
        if (null == missionMgr)
            return;

        fireTimer -= Time.deltaTime;
        if (fireTimer > 0)
            return;

        Enemy target = null;
        float nearest = baseProperty.AttackRange;
        foreach (Enemy enemy in missionMgr.enemyList)
        {
            if (enemy.IsDead)
                continue;
            Vector3 way = enemy.transform.position - transform.position;
            way.y = 0;
            if (way.magnitude <= nearest)
            {
                nearest = way.magnitude;
                target = enemy;
            }
        }
        if (null == target)
            return;

        CubeBaseProperty property = BaseProperty;
        fireTimer = property.AttackSpeed;
        GameObject bullet = CacheController.Instance.InstantiatePrefab(Resources.Load<GameObject>(Bullet.RES_BULLET),
            transform.position, Quaternion.identity, GameManager.Instance.BulletContainer, CacheController.CACHE_TAG_BULLET);
        bullet.GetComponent<Bullet>().Launch(property, target, property.BulletForce(transform, target.transform));
    }
}
