/*
 * Stores user data as a tree of string-keyed dictionaries addressed by slash-separated paths. Each
 * leaf is a typed Subscription<T> that listeners can attach to. The constructor either loads the
 * tree from a file through PersistenceController, or starts an empty one, applies the subclass
 * defaults and saves it; the optional callback goes to the load completion or to Save. Reads and
 * subscriptions need the full path to exist and the type to match, while SetValue creates missing
 * branches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

[Serializable]
public abstract class UserModel : IUserModel
{
    /// <summary>
    /// Not persisted; set only by the constructor.
    /// </summary>
    [NonSerialized]
    private Action _readyCallback;

    [NonSerialized]
    private string _path;

    /// <summary>
    /// The only persisted state: nested nodes are Dictionary&lt;string, object&gt; and leaves are
    /// Subscription&lt;T&gt;.
    /// </summary>
    private Dictionary<string, object> _root;

    public UserModel(string path, Action readyCallback = null)
    {
        _readyCallback = readyCallback;
        _path = path;

        if (File.Exists(_path) == true)
        {
            LoadUserModel(_path);
        }
        else
        {
            _root = new Dictionary<string, object>();
            // DefaultModifications runs from the base constructor, before the subclass constructor
            // body, so overrides cannot rely on fields set in that body.
            DefaultModifications();
            Save(_readyCallback);
        }
    }

    public void Save(Action onSavedCallback = null)
    {
        PersistenceController.Instance.Save(_path, this, onSavedCallback);
    }

    public void Subscribe<T>(string path, Action<T> onValueChanged)
    {
        Subscription<T> subscription = GetSubscriptionByPath<T>(path);
        // Throws if the path is missing or holds another type, so a value must be set before
        // anyone subscribes to it.
        subscription.onValueChanged += onValueChanged;
    }

    public void Unsubscribe<T>(string path, Action<T> onValueChanged)
    {
        Subscription<T> subscription = GetSubscriptionByPath<T>(path);
        subscription.onValueChanged -= onValueChanged;
    }

    public T GetValue<T>(string path)
    {
        Subscription<T> subscription = GetSubscriptionByPath<T>(path);
        return subscription.Value;
    }

    public void SetValue<T>(string path, T value)
    {
        SetValueByPath<T>(path, value);
    }

    public bool CheckValue<T>(string path)
    {
        return CheckValueByPath<T>(path);
    }

    public void DeleteValue<T>(string path)
    {
        DeleteValueByPath<T>(path);
    }

    private void DeleteValueByPath<T>(string path)
    {
        Subscription<T> subscription = GetSubscriptionByPath<T>(path);
        // Removal is left to the Subscription, which was created with its parent dictionary and
        // key.
        subscription.Detach();
    }

    private bool CheckValueByPath<T>(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        // Empty segments are dropped, so "a//b/" and "a/b" address the same leaf.
        string[] fieldsNames = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, object> currentRoot = _root;
        // Every segment but the last must name an existing dictionary; a missing one or a leaf in
        // the way yields false rather than an exception.
        for (int i = 0; i < fieldsNames.Length - 1; i++)
        {
            object value = null;
            if (currentRoot.TryGetValue(fieldsNames[i], out value))
            {
                currentRoot = value as Dictionary<string, object>;

                if (currentRoot == null)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        string targetName = fieldsNames[fieldsNames.Length - 1];
        if (currentRoot.ContainsKey(targetName))
        {
            Subscription<T> subscription = currentRoot[targetName] as Subscription<T>;
            // True only when the leaf exists and holds a Subscription of the requested T; a value
            // stored as another type reads as false.
            return subscription != null;
        }
        else
        {
            return false;
        }
    }

    private void SetValueByPath<T>(string path, T value)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new Exception("Path can't be empty");
        }

        string[] fieldsNames = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, object> currentRoot = _root;
        // Missing branches are created on the way: SetValue<int>("stats/kills", 5) on an empty
        // tree adds a "stats" dictionary holding a new Subscription<int> under "kills".
        for (int i = 0; i < fieldsNames.Length - 1; i++)
        {
            object subValue = null;
            if (currentRoot.TryGetValue(fieldsNames[i], out subValue))
            {
                currentRoot = subValue as Dictionary<string, object>;

                if (currentRoot == null)
                {
                    throw new Exception("Value path is not valid");
                }
            }
            else
            {
                Dictionary<string, object> newSubRoot = new Dictionary<string, object>();
                currentRoot.Add(fieldsNames[i], newSubRoot);
                currentRoot = newSubRoot;
            }
        }

        string targetName = fieldsNames[fieldsNames.Length - 1];
        if (currentRoot.ContainsKey(targetName))
        {
            // An existing leaf keeps its Subscription and only its Value changes, so attached
            // listeners stay attached; a leaf of another type throws instead of being replaced.
            Subscription<T> subscription = currentRoot[targetName] as Subscription<T>;

            if (subscription == null)
            {
                throw new Exception(string.Format("Value already has type different from {0}", typeof(T).ToString()));
            }

            subscription.Value = value;
        }
        else
        {
            currentRoot[targetName] = new Subscription<T>(value, currentRoot, targetName);
        }
    }

    private Subscription<T> GetSubscriptionByPath<T>(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new Exception("Path can't be empty");
        }

        string[] fieldsNames = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, object> currentRoot = _root;
        for (int i = 0; i < fieldsNames.Length - 1; i++)
        {
            // Unlike SetValueByPath this never creates nodes: FetchValue throws on a missing
            // segment, and a non-dictionary segment throws here.
            currentRoot = FetchValue(currentRoot, fieldsNames[i]) as Dictionary<string, object>;

            if (currentRoot == null)
            {
                throw new Exception("Value path is not valid");
            }
        }

        string targetName = fieldsNames[fieldsNames.Length - 1];
        Subscription<T> subscription = FetchValue(currentRoot, targetName) as Subscription<T>;

        // Reached when the leaf is a dictionary or a Subscription of another type, e.g.
        // GetValue<string>("stats/kills") after the int example above.
        if (subscription == null)
        {
            throw new Exception(string.Format("Value is not of type {0}", typeof(T).ToString()));
        }

        return subscription;
    }

    private object FetchValue(Dictionary<string, object> dictionary, string key)
    {
        object value = null;
        if (dictionary.TryGetValue(key, out value))
        {
            return value;
        }
        else
        {
            throw new Exception("Value path is not valid");
        }
    }

    private void LoadUserModel(string path)
    {
        PersistenceController.Instance.Load(path, OnUserModelLoaded);
    }

    private void OnUserModelLoaded(object userModelObject)
    {
        // The loaded object is only a carrier: its tree is copied in, while this instance keeps
        // its own path and callback.
        UserModel userModel = userModelObject as UserModel;
        _root = userModel._root;
        if (_readyCallback != null)
        {
            _readyCallback();
        }
    }

    public abstract void Init(object data);
    public abstract void Clear();

    protected virtual void DefaultModifications()
    {
    }

    public override string ToString()
    {
        return Dump(_root, null, 0);
    }

    private string Dump(Dictionary<string, object> dictionary, StringBuilder stringBuilder = null, int level = 0)
    {
        if (stringBuilder == null)
        {
            stringBuilder = new StringBuilder();
        }

        foreach (var element in dictionary)
        {
            Dictionary<string, object> subDictionary = element.Value as Dictionary<string, object>;
            // Indent grows by two spaces per nesting level; a branch name gets its own line, and
            // each leaf prints as "key = value" through the leaf's ToString, so "stats" is
            // followed by "  kills = ...".
            string prefix = new string(' ', level);
            if (subDictionary != null)
            {
                stringBuilder.AppendFormat("{0}{1}\n", prefix, element.Key);
                Dump(subDictionary, stringBuilder, level + 2);
            }
            else
            {
                stringBuilder.AppendFormat("{0}{1} = {2}{3}", prefix, element.Key, element.Value, Environment.NewLine);
            }
        }

        return stringBuilder.ToString();
    }
}
