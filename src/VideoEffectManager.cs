/*
 * A singleton that collects nine serialized effect objects into one list during Awake. The effects
 * can then be shown or hidden together, or have their particle systems stopped.
 */
using System.Collections.Generic;
using UnityEngine;

/** 统一管理《视频》中的粒子特效和相关场景 */
public class VideoEffectManager : DLSingleton<VideoEffectManager>
{
    protected override void Awake()
    {
        base.Awake();

        // Each field is copied into the list only once, so reassigning a field after Awake does
        // not change which objects the loops below affect.
        effects.Add(wind);
        effects.Add(leaves);
        effects.Add(snow);
        effects.Add(portal);
        effects.Add(rain);
        effects.Add(fog);
        effects.Add(motes);
        effects.Add(lightning);
        effects.Add(flamethrower);
    }

    public void ShowAllEffects()
    {
        foreach (GameObject go in effects)
        {
            go.SetActive(true);
        }
    }

    public void HideAllEffects()
    {
        foreach (GameObject go in effects)
        {
            go.SetActive(false);
        }
    }

    public void StopAllEffects()
    {
        foreach (GameObject go in effects)
        {
            // ParticleSystem.Stop also stops child systems by default, so children are searched
            // only when the root object has no system of its own.
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            if (null != ps)
            {
                ps.Stop();
            }
            else
            {
                foreach (ParticleSystem childPs in go.transform.GetComponentsInChildren<ParticleSystem>())
                {
                    childPs.Stop();
                }
            }
        }
    }

    private List<GameObject> effects = new List<GameObject>();

    public GameObject wind;
    public GameObject leaves;
    public GameObject snow;
    public GameObject portal;
    public GameObject rain;
    public GameObject fog;
    public GameObject motes;
    public GameObject lightning;
    public GameObject flamethrower;
}
