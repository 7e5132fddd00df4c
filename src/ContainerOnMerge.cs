using UnityEngine;

/// <summary>
/// A slot of the merge board. The lock mark is made from the RES_MERGE_LOCK prefab the first time
/// the slot is locked.
/// </summary>
public class ContainerOnMerge : CubeContainer
{
    protected override void OnLocked()
    {
        if (null == lockObject)
            lockObject = Instantiate(Resources.Load<GameObject>(GameSettings.RES_MERGE_LOCK), transform.position, Quaternion.identity, transform);
        lockObject.SetActive(true);
    }

    protected override void OnUnlocked()
    {
        if (null != lockObject)
            lockObject.SetActive(false);
    }
}
