/*
 * Extension methods that get, add or remove a component on a GameObject, zero a Rigidbody's
 * velocities, and rewind and replay the particle systems under an object. The GameObject overload
 * of ResetRigidBodyState finds the Rigidbody and passes it to the Rigidbody overload. If the
 * object has no Rigidbody, it does nothing. The other helpers each work alone.
 */
using UnityEngine;

public static class UnityEngineExtensions
{
    /**
     * 附加一个组件，若已有则返回组件
     */
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (null == component)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    /**
     * 附加一个组件，若已有则不添加
     */
    public static void AddComponentIfAbsence<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (null == component)
        {
            gameObject.AddComponent<T>();
        }
    }

    /**
     * 移除一个组件
     */
    public static void RemoveComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (null != component)
        {
            // Object.Destroy removes the component at the end of the current frame, so
            // GetComponent later in the same frame can still return it.
            Object.Destroy(component);
        }
    }

    /** Rigidbody 刚体状态复位 */
    public static void ResetRigidBodyState(this Rigidbody rigidbody)
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }

    /** GameObject 刚体状态复位 */
    public static void ResetRigidBodyState(this GameObject gameObject)
    {
        Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
        if (null != rigidbody)
        {
            ResetRigidBodyState(rigidbody);
        }
    }

    /** 重新播放粒子效果 */
    public static void RestartParticleSystems(this GameObject gameObject)
    {
        ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        // GetComponentsInChildren includes the object itself but skips inactive children by
        // default, so systems on inactive children are not restarted.
        if (null == particleSystems || particleSystems.Length <= 0)
        {
            return;
        }

        foreach (var ps in particleSystems)
        {
            ps.time = 0;
            ps.Play();
        }
    }
}
