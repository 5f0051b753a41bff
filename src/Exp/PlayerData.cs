/*
 * Keeps one shared table of named float values. Each value sits in a DataCallback whose
 * constructor subscribes GameSave.DirtSave, so every real change also reaches GameSave.
 * PlayerData's static methods all go through SafeGetData, which creates a missing key on the first
 * read, write or Register. Bools and ints are stored as floats and converted when read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Exp
{
    public class DataCallback
    {
        float _data;
        public event System.Action<float> onChannge;

        public DataCallback() { onChannge += GameSave.DirtSave; }

        public float data
        {
            get { return _data; }
            set
            {
                // Writing the value it already holds returns early, so no event fires.
                if (_data == value) return;
                _data = value;
                if (onChannge != null) onChannge(_data);
            }
        }
    }

    public class PlayerData
    {
        /// <summary>
        /// Static, so all callers share one table; Clear empties it and drops the callbacks
        /// attached to its entries.
        /// </summary>
        static Dictionary<string, DataCallback> storage = new Dictionary<string, DataCallback>();

        public PlayerData()
        {
        }

        public static void Clear()
        {
            storage.Clear();
        }

        static public void Register(string key, System.Action<float> callback)
        {
            // Uses -1 as the default, so registering on an unknown key creates it with value -1.
            DataCallback data = SafeGetData(key, -1);
            if (data != null)
            {
                data.onChannge += callback;
            }
            else
            {
                Debug.LogWarning("PlayerData key: " + key + " not found!");
            }
        }

        static public void Unregister(string key, System.Action<float> callback)
        {
            DataCallback data = SafeGetData(key, -1);
            if (data != null)
            {
                data.onChannge -= callback;
            }
        }

        static DataCallback SafeGetData(string key, float defVal = 0f)
        {
            DataCallback data = GetData(key);
            if (data != null) return data;
            data = new DataCallback();
            // This goes through the setter, and _data starts at 0, so a nonzero default fires
            // onChannge at once while a default of 0 fires nothing.
            data.data = defVal;
            storage.Add(key, data);
            return data;
        }

        static DataCallback GetData(string key)
        {
            DataCallback data;
            if (storage.TryGetValue(key, out data)) return data;
            return null;
        }

        static public void SetFloat(string key, float value)
        {
            SafeGetData(key).data = value;
        }

        static public void SetBool(string key, bool value)
        {
            SafeGetData(key).data = value ? 1 : 0;
        }

        static public float GetFloat(string key, float defVal = 0f)
        {
            return SafeGetData(key, defVal).data;
        }

        static public int GetInt(string key, int defVal = 0)
        {
            // Truncates toward zero: a stored 2.7 gives 2, and -1.5 gives -1.
            return (int)GetFloat(key, defVal);
        }

        static public bool GetBool(string key, bool defVal = false)
        {
            // Only values of 1 or more read as true, so a stored 0.5 is false.
            return GetFloat(key, defVal ? 1 : 0) >= 1 ? true : false;
        }

        static public Dictionary<string, float> GetAllData()
        {
            Dictionary<string, float> data = new Dictionary<string, float>();
            // Copies the current values into a new dictionary, so later changes do not show in it.
            foreach (string key in storage.Keys) data.Add(key, storage[key].data);
            return data;
        }
    }
}
