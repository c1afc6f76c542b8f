// Stands in for the SmartFox client's data containers (Sfs2X.Entities.Data): SFSObject and SFSArray with
// typed storage. A missing key gives the type's default; reading a value as another type throws.
// The binary form (WriteTo/ReadFrom) is this replacement's own wire format, shared with the stand-in server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// This enum holds only part of the library's data types. SmartFox also defines byte, short,
    /// double, text, class and the typed array types, which this enum and the readers and writers
    /// below leave out.
    /// </summary>
    public enum SFSDataType { NULL = 0, BOOL = 1, INT = 4, LONG = 5, FLOAT = 6, UTF_STRING = 8, SFS_ARRAY = 17, SFS_OBJECT = 18 }

    /// <summary>One typed value.</summary>
    public class SFSDataWrapper
    {
        public SFSDataWrapper(SFSDataType type, object data)
        {
            Type = data == null ? SFSDataType.NULL : type;
            Data = data;
        }

        public SFSDataType Type { get; private set; }
        public object Data { get; private set; }

        /// <summary>The value as T; null or absent gives default(T), another type throws.</summary>
        internal static T Unwrap<T>(SFSDataWrapper wrapper, SFSDataType type, string where)
        {
            if (wrapper == null || wrapper.Type == SFSDataType.NULL) return default(T);
            if (wrapper.Type != type) throw new InvalidCastException(where + " holds " + wrapper.Type + ", not " + type);
            return (T)wrapper.Data;
        }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write((byte)Type);
            switch (Type)
            {
                case SFSDataType.BOOL: writer.Write((bool)Data); break;
                case SFSDataType.INT: writer.Write((int)Data); break;
                case SFSDataType.LONG: writer.Write((long)Data); break;
                case SFSDataType.FLOAT: writer.Write((float)Data); break;
                case SFSDataType.UTF_STRING: writer.Write((string)Data); break;
                case SFSDataType.SFS_ARRAY: ((SFSArray)Data).WriteTo(writer); break;
                case SFSDataType.SFS_OBJECT: ((SFSObject)Data).WriteTo(writer); break;
            }
        }

        internal static SFSDataWrapper ReadFrom(BinaryReader reader)
        {
            var type = (SFSDataType)reader.ReadByte();
            switch (type)
            {
                case SFSDataType.NULL: return new SFSDataWrapper(type, null);
                case SFSDataType.BOOL: return new SFSDataWrapper(type, reader.ReadBoolean());
                case SFSDataType.INT: return new SFSDataWrapper(type, reader.ReadInt32());
                case SFSDataType.LONG: return new SFSDataWrapper(type, reader.ReadInt64());
                case SFSDataType.FLOAT: return new SFSDataWrapper(type, reader.ReadSingle());
                case SFSDataType.UTF_STRING: return new SFSDataWrapper(type, reader.ReadString());
                case SFSDataType.SFS_ARRAY: return new SFSDataWrapper(type, SFSArray.ReadFrom(reader));
                case SFSDataType.SFS_OBJECT: return new SFSDataWrapper(type, SFSObject.ReadFrom(reader));
                default: throw new InvalidDataException("Unknown data type " + type);
            }
        }
    }

    /// <summary>
    /// The library's ISFSObject also has put and get methods for other types, such as byte, short,
    /// double and the typed arrays. This stub offers only the ones listed here.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        SFSDataWrapper GetData(string key);
        string[] GetKeys();
        void PutBool(string key, bool value);
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutFloat(string key, float value);
        void PutUtfString(string key, string value);
        void PutSFSArray(string key, ISFSArray value);
        void PutSFSObject(string key, ISFSObject value);
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        string GetUtfString(string key);
        ISFSArray GetSFSArray(string key);
        ISFSObject GetSFSObject(string key);
    }

    /// <summary>Typed values by key, in insertion order.</summary>
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, SFSDataWrapper> _values = new Dictionary<string, SFSDataWrapper>();
        private readonly List<string> _keys = new List<string>();

        public bool ContainsKey(string key) { return _values.ContainsKey(key); }
        public SFSDataWrapper GetData(string key) { _values.TryGetValue(key, out var wrapper); return wrapper; }
        public string[] GetKeys() { return _keys.ToArray(); }

        private void Put(string key, SFSDataType type, object value)
        {
            if (!_values.ContainsKey(key)) _keys.Add(key);
            _values[key] = new SFSDataWrapper(type, value);
        }

        private T Get<T>(string key, SFSDataType type) { return SFSDataWrapper.Unwrap<T>(GetData(key), type, "Key '" + key + "'"); }

        public void PutBool(string key, bool value) { Put(key, SFSDataType.BOOL, value); }
        public void PutInt(string key, int value) { Put(key, SFSDataType.INT, value); }
        public void PutLong(string key, long value) { Put(key, SFSDataType.LONG, value); }
        public void PutFloat(string key, float value) { Put(key, SFSDataType.FLOAT, value); }
        public void PutUtfString(string key, string value) { Put(key, SFSDataType.UTF_STRING, value); }
        public void PutSFSArray(string key, ISFSArray value) { Put(key, SFSDataType.SFS_ARRAY, value); }
        public void PutSFSObject(string key, ISFSObject value) { Put(key, SFSDataType.SFS_OBJECT, value); }
        public bool GetBool(string key) { return Get<bool>(key, SFSDataType.BOOL); }
        public int GetInt(string key) { return Get<int>(key, SFSDataType.INT); }
        public long GetLong(string key) { return Get<long>(key, SFSDataType.LONG); }
        public float GetFloat(string key) { return Get<float>(key, SFSDataType.FLOAT); }
        public string GetUtfString(string key) { return Get<string>(key, SFSDataType.UTF_STRING); }
        public ISFSArray GetSFSArray(string key) { return Get<ISFSArray>(key, SFSDataType.SFS_ARRAY); }
        public ISFSObject GetSFSObject(string key) { return Get<ISFSObject>(key, SFSDataType.SFS_OBJECT); }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(_keys.Count);
            foreach (string key in _keys)
            {
                writer.Write(key);
                _values[key].WriteTo(writer);
            }
        }

        internal static SFSObject ReadFrom(BinaryReader reader)
        {
            var result = new SFSObject();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                SFSDataWrapper wrapper = SFSDataWrapper.ReadFrom(reader);
                result.Put(key, wrapper.Type, wrapper.Data);
            }
            return result;
        }
    }

    /// <summary>
    /// The library's ISFSArray also adds and reads bools, ints, longs, doubles and other types.
    /// This stub offers only floats, strings and objects.
    /// </summary>
    public interface ISFSArray : IEnumerable
    {
        int Count { get; }
        void AddFloat(float value);
        void AddUtfString(string value);
        void AddSFSObject(ISFSObject value);
        float GetFloat(int index);
        string GetUtfString(int index);
        ISFSObject GetSFSObject(int index);
    }

    /// <summary>Typed values by index; enumeration yields the plain values.</summary>
    public class SFSArray : ISFSArray
    {
        private readonly List<SFSDataWrapper> _values = new List<SFSDataWrapper>();

        public int Count { get { return _values.Count; } }

        private T Get<T>(int index, SFSDataType type) { return SFSDataWrapper.Unwrap<T>(_values[index], type, "Index " + index); }

        public void AddFloat(float value) { _values.Add(new SFSDataWrapper(SFSDataType.FLOAT, value)); }
        public void AddUtfString(string value) { _values.Add(new SFSDataWrapper(SFSDataType.UTF_STRING, value)); }
        public void AddSFSObject(ISFSObject value) { _values.Add(new SFSDataWrapper(SFSDataType.SFS_OBJECT, value)); }
        public float GetFloat(int index) { return Get<float>(index, SFSDataType.FLOAT); }
        public string GetUtfString(int index) { return Get<string>(index, SFSDataType.UTF_STRING); }
        public ISFSObject GetSFSObject(int index) { return Get<ISFSObject>(index, SFSDataType.SFS_OBJECT); }

        public IEnumerator GetEnumerator()
        {
            foreach (SFSDataWrapper wrapper in _values) yield return wrapper.Data;
        }

        internal void WriteTo(BinaryWriter writer)
        {
            writer.Write(_values.Count);
            foreach (SFSDataWrapper wrapper in _values) wrapper.WriteTo(writer);
        }

        internal static SFSArray ReadFrom(BinaryReader reader)
        {
            var result = new SFSArray();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) result._values.Add(SFSDataWrapper.ReadFrom(reader));
            return result;
        }
    }
}
