using UnityEngine;

/// <summary>
/// A turret slot. A cube placed here fires at the enemies. The lock mark is made from the
/// RES_TURRET_LOCK prefab the first time the slot is locked.
/// </summary>
public class ContainerOnTurret : CubeContainer
{
    protected override void OnLocked()
    {
        if (null == lockObject)
            lockObject = Instantiate(Resources.Load<GameObject>(GameSettings.RES_TURRET_LOCK), transform.position, Quaternion.identity, transform);
        lockObject.SetActive(true);
    }

    protected override void OnUnlocked()
    {
        if (null != lockObject)
            lockObject.SetActive(false);
    }
}
