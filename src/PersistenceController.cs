/// <summary>
/// Saves objects to files and loads them back with binary serialization, doing the file work on
/// thread-pool threads and passing results to callbacks through UnityThreadHelper.Dispatcher. Load
/// and Save pack their arguments into a string-keyed dictionary, queue a work method, and return at
/// once. The work method unpacks the dictionary by the same keys. One lazily created instance owns
/// a single formatter that every queued job shares. The callback is dispatched after the try block
/// whether or not the file operation threw.
/// </summary>
public class PersistenceController : IPersistenceController
{
    // STATIC
    private static PersistenceController _instance;

    // PROPERTIES
    private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter;

    //--------------------------------------
    //  CONSTRUCTOR
    //--------------------------------------
    
    // Constructor
    private PersistenceController()
    { 
        // Built once and reused by every save and load queued through this instance.
        binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
    }

    // SINGLETON ACCESSOR
    public static PersistenceController Instance
    {
        get
        {
            // The constructor is private, so this lazy creation on first access is the only way an
            // instance is made.
            if(_instance == null)
            {
                _instance = new PersistenceController();
            }

            return _instance;
        }
    }

    //--------------------------------------
    //  PUBLIC
    //--------------------------------------
    public void Load(string path, System.Action<object> callback)
    {
        // The "path" and "callback" keys must match the lookups in LoadWork.
        System.Collections.Generic.Dictionary<string, object> options = new System.Collections.Generic.Dictionary<string, object>();
        options.Add("path", path);
        options.Add("callback", callback);

        // The file read happens later on a pool thread, so the loaded object reaches the caller
        // only through the callback.
        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(LoadWork), options);
    }

    public void Save(string path, object data, System.Action callback)
    {
        // The "path", "data" and "callback" keys must match the lookups in SaveWork.
        System.Collections.Generic.Dictionary<string, object> options = new System.Collections.Generic.Dictionary<string, object>();
        options.Add("path", path);
        options.Add("data", data);
        options.Add("callback", callback);

        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SaveWork), options);
    }

    //--------------------------------------
    //  PRIVATE
    //--------------------------------------
    private void SaveWork(object state)
    {
        // data
        System.Collections.Generic.Dictionary<string, object> options = state as System.Collections.Generic.Dictionary<string, object>;
        string path = options["path"] as string;
        object data = options["data"];
        // If the stored callback is not a System.Action, the as-cast gives null and no callback is
        // dispatched.
        System.Action callback = options["callback"] as System.Action;

        // save data
        try
        {
            // FileMode.Create truncates an existing file or creates a new one.
            using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                binaryFormatter.Serialize(file, data);
                file.Flush();
                file.Close();
            }
        }
        catch (System.Exception)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => { });
        }

        // dispatch callback on main UI thread
        if (callback != null)
        {
            // This is reached after a caught exception as well as after success, so the callback
            // alone does not show that the save worked.
            UnityThreadHelper.Dispatcher.Dispatch(() => { callback(); });
        }
    }

    private void LoadWork(object state)
    {
        // data
        System.Collections.Generic.Dictionary<string, object> options = state as System.Collections.Generic.Dictionary<string, object>;
        string path = options["path"] as string;
        System.Action<object> callback = options["callback"] as System.Action<object>;
        object data = null;

        // load data
        try
        {
            // FileMode.Open throws when the file is missing, and the exception is caught below.
            using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open))
            {
                data = binaryFormatter.Deserialize(file);
                file.Close();
            }
        }
        catch (System.Exception)
        {
            UnityThreadHelper.Dispatcher.Dispatch(() => { });
        }

        // dispatch callback on main UI thread
        if (callback != null)
        {
            // Data is still null here if the file could not be opened or deserialized.
            UnityThreadHelper.Dispatcher.Dispatch(() => { callback(data); });
        }
    }
}
