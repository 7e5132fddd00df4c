using UnityEngine;

/// <summary>
/// Base of the game's manager behaviours. Awake registers the instance before the derived Awake
/// runs; Instance finds the object in the scene when it is asked for before its own Awake.
/// </summary>
public class DLSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
