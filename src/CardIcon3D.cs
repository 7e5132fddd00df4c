using DG.Tweening;
using UnityEngine;

/// <summary>
/// A card dropped by a boss. The card is already saved (unopened); after the wait the icon reports
/// itself with UI_TIME_MACHINE_NEW_CARD_TIP, carrying the same Data it was given, and leaves
/// Card3DContainer.
/// </summary>
public class CardIcon3D : MonoBehaviour
{
    private CardsData.Data data;
    private Tween pickTween;

    public void InitializeCard(CardsData.Data data, Vector3 position, float autoPickWait, float force = 10f)
    {
        this.data = data;
        transform.position = position;
        transform.DOMove(position + Vector3.up * force * 0.2f, 0.5f).SetEase(Ease.OutQuad);
        pickTween = DOVirtual.DelayedCall(autoPickWait, Pick, false);
    }

    private void Pick()
    {
        pickTween = null;
        transform.DOKill();
        Messenger<CardsData.Data>.Broadcast(DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP, data);
        transform.SetParent(null);
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if (null != pickTween)
            pickTween.Kill();
    }
}
