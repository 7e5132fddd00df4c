/*
 * Shows the saved leap-through-time count plus one, set at Start.
 */
using UnityEngine;

public class WorldTagLabel : MonoBehaviour
{
    void Start()
    {
        worldLabel.text = (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE + 1).ToString() ;
    }

    public SuperTextMesh worldLabel;
}
