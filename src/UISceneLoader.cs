using System.Collections;
using DoozyUI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The "SceneLoader" element, the cover shown while the battle scene loads. It is visible at boot,
/// and its Start makes the first load; UICaller.SHOW_SCENE_LOADER makes the later ones.
/// </summary>
public class UISceneLoader : MonoBehaviour
{
    public const string ELEMENT_NAME = "SceneLoader";
    public const string CATEGORY = "Loader";

    private const int BATTLE_SCENE = 1;

    void Start()
    {
        StartCoroutine(LoadBattleScene());
    }

    /// <summary>
    /// Waits a frame (so at boot every Start, GameManager's too, has run), unloads the battle scene
    /// if it is loaded, loads it additively, hands it to GameManager and hides the loader.
    /// </summary>
    public static IEnumerator LoadBattleScene()
    {
        yield return null;
        if (SceneManager.GetSceneByBuildIndex(BATTLE_SCENE).isLoaded)
        {
            AsyncOperation unload = SceneManager.UnloadSceneAsync(BATTLE_SCENE);
            while (!unload.isDone)
            {
                yield return null;
            }
        }
        AsyncOperation load = SceneManager.LoadSceneAsync(BATTLE_SCENE, LoadSceneMode.Additive);
        while (!load.isDone)
        {
            yield return null;
        }
        DLSingleton<GameManager>.Instance.OnSceneLoadCompleted();
        UIManager.HideUiElement(ELEMENT_NAME, CATEGORY);
    }
}
