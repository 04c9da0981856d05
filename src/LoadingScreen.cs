/*
 * Runs a level change through an additive loading scene. A static call stores the target name and
 * adds that scene, whose transition covers the screen, then unloads the old active scene, loads
 * the target and makes it active. When the transition uncovers the screen, unused assets are
 * released and the loading scene unloads itself. An empty stored name loads the hub scene instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    public static string sceneName;
    public SquareTransition transition;

    public string hubSceneName = "Main";

    private void Awake()
    {
        transition.Off(true);
        transition.TransitionOnCompleteEvent += TransitionOnComplete;
        transition.TransitionOffCompleteEvent += TransitionOffComplete;
    }

    private void Start()
    {
        transition.On();
    }

    private void Update()
    {
    }

    public static void LoadLevel(string levelName)
    {
        // While the loading scene is present, further calls return without overwriting the stored
        // name, so that request is dropped.
        if (SceneManager.GetSceneByName("LoadScene").IsValid())
        {
            return;
        }
        sceneName = levelName;
        SceneManager.LoadSceneAsync("LoadScene", LoadSceneMode.Additive);
    }

    private void StartLoadingFirstLoad()
    {
        StartCoroutine(StartLoading(hubSceneName));
    }

    private void StartLoadingLevel(string sceneToLoad)
    {
        StartCoroutine(StartLoading(sceneToLoad));
    }

    private IEnumerator StartLoading(string sceneToLoad)
    {
        var aso = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);

        do
        {
            yield return null;
        } while (aso.progress < 1);

        var newScene = SceneManager.GetSceneByName(sceneToLoad);
        SceneManager.SetActiveScene(newScene);

        yield return new WaitForSeconds(0.5f);
        transition.Off();
    }

    private void TransitionOnComplete()
    {
        var activeScene = SceneManager.GetActiveScene().name;

        // The loading scene is never unloaded here, because TransitionOffComplete removes it
        // afterwards.
        if (activeScene != "LoadScene")
        {
            SceneManager.UnloadSceneAsync(activeScene);
        }

        if (string.IsNullOrEmpty(sceneName))
        {
            StartLoadingFirstLoad();
        }
        else
        {
            StartLoadingLevel(sceneName);
        }
    }

    private void TransitionOffComplete()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        SceneManager.UnloadSceneAsync("LoadScene");
    }
}
