/*
 * Execute creates a host object, stores the operation and callback on it, and loads the dedicated
 * scene; the operation only starts in OnLevelWasLoaded once that load is done.
 */
using System;
using BackendService;
using UnityEngine;

/// <summary>
/// Runs an operation in its own scene with Photon disconnected. When it finishes, Photon reconnects,
/// the previous scene is reloaded and this object goes.
/// </summary>
public class OutOfAppOperation : MonoBehaviour
{
    private IAsyncOperation innerOperation;
    private Action<IAsyncOperation> callback;
    private bool started;

    private void Awake()
    {
        // Keeps the host alive through both scene loads it causes.
        DontDestroyOnLoad(this);
    }

    public void DoStart()
    {
        UnitySingleton<SceneTraversal>.Instance.LoadScene(Scenes.OutOfAppOperationScene);
        started = true;
    }

    void OnDisable()
    {
    }

    private void OnLevelWasLoaded(int level)
    {
        // Cleared at once, so the later reload of LastScene does not run the operation again.
        if (!started) return;
        started = false;

        PhotonSingleton<CloudConnect>.Instance.Disconnect();
        // Both handlers are attached before Start, so a completion cannot be missed.
        innerOperation.OnDone +=
            op => { 
                PhotonSingleton<CloudConnect>.Instance.Connect();
                UnitySingleton<SceneTraversal>.Instance.LoadScene(UnitySingleton<SceneTraversal>.Instance.LastScene);
                Destroy(gameObject);
            };

        innerOperation.OnDone += callback;
        innerOperation.Start();
    }

    public static void Execute(IAsyncOperation operation, Action<IAsyncOperation> callback)
    {
        GameObject go = new GameObject("OutOfAppOperation", typeof(OutOfAppOperation));
        OutOfAppOperation outOfAppOperation = go.GetComponent<OutOfAppOperation>();

        outOfAppOperation.innerOperation = operation;
        outOfAppOperation.callback = callback;

        outOfAppOperation.DoStart();
    }
}
