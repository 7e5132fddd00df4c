/*
 * Registers itself with the TutorialController singleton on Start and removes itself on destroy.
 */
using UnityEngine;

public class TutorialAnchor : MonoBehaviour
{
    public string anchorName;

    void Start()
    {
        TutorialController.Instance.OnAnchorReady(this);
    }

    void OnDestroy()
    {
        TutorialController.Instance.RemoveAnchor(this);
    }
}
