// Stands in for the UnityThreadHelper library: a helper object whose Update runs, on the main
// thread, the work that any thread queued with Dispatcher.Dispatch; plus a TaskDistributor that
// runs work on the thread pool.
using UnityEngine;
using UnityThreading;

public class UnityThreadHelper : MonoBehaviour
{
    private static UnityThreadHelper _instance;

    /// <summary>Work queued here waits until the helper exists and its next Update.</summary>
    public static Dispatcher Dispatcher { get; } = new Dispatcher();

    public static TaskDistributor TaskDistributor { get; } = new TaskDistributor();

    /// <summary>Creates the helper on a DontDestroyOnLoad object unless one is alive.</summary>
    public static void EnsureHelper()
    {
        if (_instance == null)
        {
            var helperObject = new GameObject("UnityThreadHelper");
            DontDestroyOnLoad(helperObject);
            _instance = helperObject.AddComponent<UnityThreadHelper>();
        }
    }

    private void Update()
    {
        Dispatcher.ProcessQueued();
    }
}
