/*
 * Loads a scene by name, falling back to the serialized _sceneName when none is given, and raises
 * onStartChangingScene first. With _loadAsync set, a coroutine starts the load with activation
 * held back, reports progress up to 0.9, reports 1, and then lets activation happen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SceneChanger : MonoBehaviour
{
    [SerializeField] private bool _loadAsync = false;
    [SceneSelector]
    [SerializeField] private string _sceneName = "";

    [Header("Events")]
    public UnityEvent onStartChangingScene = new UnityEvent();
    public UnityEventFloat onAsyncProgress = new UnityEventFloat();

    private AsyncOperation _loadSceneAsyncOp;

    public void ChangeScene(string sceneName = "")
    {
        // The field is set by an async load and never reset, so once one async load has started,
        // every later call on this instance is refused.
        if (_loadSceneAsyncOp is not null) 
        {
            Debug.LogWarning("There's already a scene load async");
            return;
        }

        if (string.IsNullOrEmpty(sceneName))
        {
            sceneName = _sceneName;
        }

        onStartChangingScene?.Invoke();

        if(!_loadAsync)
            SceneManager.LoadScene(sceneName);
        else
            StartCoroutine(LoadSceneAsync(sceneName));
    }

    private IEnumerator LoadSceneAsync(string sceneName)
    {
        _loadSceneAsyncOp = SceneManager.LoadSceneAsync(sceneName);
        _loadSceneAsyncOp.allowSceneActivation = false;

        // With activation held back the load stops at 0.9 and never reports done, so the wait
        // ends there.
        while (_loadSceneAsyncOp.progress < 0.9f)
        {
            onAsyncProgress?.Invoke(_loadSceneAsyncOp.progress);
            yield return null;
        }

        // Raw progress stops at 0.9 while activation is held, so 1 is reported here to mark
        // completion.
        onAsyncProgress?.Invoke(1f);
        _loadSceneAsyncOp.allowSceneActivation = true;
    }
}
