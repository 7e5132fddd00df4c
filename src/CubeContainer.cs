/*
 * Base for MonoBehaviours that hold a Cube and run subclass hooks when locked or unlocked.
 */
using UnityEngine;

public abstract class CubeContainer : MonoBehaviour
{
    bool locked;
    public bool Locked
    {
        get => locked;
        set
        {
            // The matching hook runs on every assignment, even when the value is unchanged.
            locked = value;
            if(locked) OnLocked();
            else OnUnlocked();
        }
    }
    protected Cube cube;
    public virtual Cube Cube
    {
        get => cube;
        set => cube = value;
    }

    protected GameObject lockObject;

    protected abstract void OnLocked();

    protected abstract void OnUnlocked();
}
