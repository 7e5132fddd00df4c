using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pooled gold drop. It pops out from the kill, is picked up after animDelay, which adds its gold,
/// and then goes back to the pool. InitialGold resets everything, as pooled units are reused.
/// </summary>
public class GoldUnit : MonoBehaviour
{
    private uint goldValue;
    private Tween pickTween;

    public void InitialGold(uint goldValue, float goldSize, Vector3 position, float animDelay, float forcePower)
    {
        this.goldValue = goldValue;
        transform.DOKill();
        if (null != pickTween)
            pickTween.Kill();

        transform.position = position;
        transform.localScale = Vector3.one * goldSize;
        Vector3 popTo = position + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)) * forcePower * 0.1f;
        transform.DOMove(popTo, 0.4f).SetEase(Ease.OutQuad);
        pickTween = DOVirtual.DelayedCall(animDelay, Pick, false);
    }

    private void Pick()
    {
        pickTween = null;
        transform.DOKill();
        SaveData.GOLD.AddGold(goldValue, true);
        CacheController.Instance.ReclaimInstance(gameObject);
    }

    private void OnDestroy()
    {
        // A unit destroyed before its pick-up (e.g. CacheController.DestroyAll) pays nothing.
        if (null != pickTween)
            pickTween.Kill();
    }
}
