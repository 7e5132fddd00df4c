using UnityEngine;

/// <summary>
/// A turret's shot, pooled through CacheController. It flies at its launch speed straight at the
/// target's aim point and takes the turret's AttackPower from the target's life and, with an
/// explosion range, from every other enemy within that range of the target.
/// </summary>
public class Bullet : MonoBehaviour
{
    public const string RES_BULLET = "Bullet";

    private const float MIN_SPEED = 10f;
    private const float HIT_DISTANCE = 0.3f;
    private const float MAX_FLIGHT_TIME = 5f;

    private CubeBaseProperty property;
    private Enemy target;
    private double power;
    private float explosionRange;
    private float speed;
    private float flightTime;
    private Vector3 aimPoint;
    private Vector3 impactPoint;

    public void Launch(CubeBaseProperty property, Enemy target, Vector3 velocity)
    {
        this.property = property;
        this.target = target;
        power = property.AttackPower;
        explosionRange = property.bulletExplosionRange;
        speed = velocity.magnitude;
        // A ballistic launch may be slow, or unsolvable (NaN); the shot then flies at MIN_SPEED.
        if (!(speed > MIN_SPEED))
            speed = MIN_SPEED;
        flightTime = 0;
        aimPoint = property.GetAimPosition(target.transform);
        impactPoint = target.transform.position;
    }

    private void Update()
    {
        // A target that died or left keeps the shot flying to its last point.
        if (null != target && !target.IsDead)
        {
            aimPoint = property.GetAimPosition(target.transform);
            impactPoint = target.transform.position;
        }
        float step = speed * Time.deltaTime;
        Vector3 way = aimPoint - transform.position;
        flightTime += Time.deltaTime;
        if (way.magnitude <= step + HIT_DISTANCE)
        {
            Hit();
            return;
        }
        transform.position += way.normalized * step;
        if (flightTime > MAX_FLIGHT_TIME)
            CacheController.Instance.ReclaimInstance(gameObject);
    }

    private void Hit()
    {
        MissionManager missionMgr = GameManager.Instance.MissionManager;
        if (null != missionMgr)
        {
            // Hurt may end the wave and empty the list, so a copy is walked.
            foreach (Enemy enemy in missionMgr.enemyList.ToArray())
            {
                if (enemy == target)
                {
                    enemy.Hurt(power);
                    continue;
                }
                Vector3 way = enemy.transform.position - impactPoint;
                way.y = 0;
                if (explosionRange > 0 && way.magnitude <= explosionRange)
                    enemy.Hurt(power);
            }
        }
        target = null;
        CacheController.Instance.ReclaimInstance(gameObject);
    }
}
