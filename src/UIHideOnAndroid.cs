/*
 * Deactivates every object in the hideItems list once, when the component starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHideOnAndroid : MonoBehaviour
{
    public List<GameObject> hideItems = new List<GameObject>();

    void Start()
    {
        foreach (GameObject item in hideItems)
        {
            item.SetActive(false);
        }
    }
}
