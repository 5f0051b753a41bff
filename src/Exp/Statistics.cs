/*
 * Routes incoming values to named statistics. Statistic indexes each Stat under an event id, where
 * several stats may share one id, and under its unique name. SendVar passes a value to every stat
 * under an id, and each Stat merges it into its current value with its own delegate, often one of
 * Min, Max, Summ or Replace. Stats that are not temporary persist through PlayerData under their
 * name, and Load, Save, Reset and Clear fan out over every added stat.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Exp
{
    public class Statistic
    {

        Dictionary<string, List<Stat>> _dicStatID = new Dictionary<string, List<Stat>>();
        Dictionary<string, Stat> _stats = new Dictionary<string, Stat>();

        public Statistic()
        {
        }

        public Stat AddStat(string id, Stat stat)
        {
            List<Stat> stats = SafeGetStats(id);
            stats.Add(stat);
            // Names must be unique; Dictionary.Add throws on a repeated name.
            _stats.Add(stat.name, stat);
            return stat;
        }

        public void SendVar(string id, float val)
        {
            // An id with no stats is ignored, and no empty list is created for it.
            List<Stat> stats = GetStats(id);
            if (stats != null)
                for (int i = 0, count = stats.Count; i < count; i++)
                    stats[i].Inc(val);
        }

        public void Load()
        {
            foreach (Stat stat in _stats.Values)
                stat.Load();
        }

        public void Save()
        {
            foreach (Stat stat in _stats.Values)
                stat.Save();

        }

        public void Reset()
        {
            foreach (Stat stat in _stats.Values)
                stat.Reset();
        }

        public void Clear()
        {
            foreach (Stat stat in _stats.Values)
                stat.Clear();
        }

        public float GetStatValue(string statName)
        {
            Stat stat = GetStatByName(statName);
            // An unknown name reads as 0, the same as a stat whose value is 0.
            return stat != null? stat.curVal : 0f;
        }

        public Stat GetStatByName(string statName)
        {
            Stat stat = null;
            if (_stats.TryGetValue(statName, out stat)) return stat;
            return null;
        }

        public void RegisterCallback(string statName, System.Action<float> callback)
        {
            Stat stat = GetStatByName(statName);
            if (stat != null)
                stat.OnChange += callback;
        }

        public void UnregisterCallback(string statName, System.Action<float> callback)
        {
            Stat stat = GetStatByName(statName);
            if (stat != null)
                stat.OnChange -= callback;
        }

        List<Stat> GetStats(string id)
        {
            List<Stat> stats;
            if (_dicStatID.TryGetValue(id, out stats)) return stats;
            return null;
        }

        List<Stat> SafeGetStats(string id)
        {
            List<Stat> stats = GetStats(id);
            if (stats == null)
            {
                stats = new List<Stat>();
                _dicStatID.Add(id, stats);
            }
            return stats;
        }
     }


    public class Stat
    {
        public delegate float StatDelegate(float oldVal, float newVal);

        float _curValue;
        public System.Action<float> OnChange;

        public StatDelegate func { get; private set; }
        public float defaultVal { get; private set; }
        public string name { get; private set; }
        public bool temporary { get; private set; }
        public float curVal
        {
            get { return _curValue; }
            private set
            {
                if (_curValue == value) return;
                _curValue = value;
                if (OnChange != null) OnChange(_curValue);
            }
        }

        public Stat(string name, StatDelegate func, bool temporary = true, float defVal = 0f)
        {
            this.name = name;
            this.defaultVal = defVal;
            this._curValue = defVal;
            this.func = func;
            this.temporary = temporary;
        }

        public void Inc(float val)
        {
            // The delegate gets the old value, then the new one. A Summ stat at 3 sent 2 becomes
            // 5, while a Max stat at 3 sent 2 stays 3 and raises no OnChange.
            curVal = func(curVal, val);
        }

        public void Reset()
        {
            // Writes the field directly and skips the setter's equality check, so OnChange below
            // fires for every stat even when nothing changed. Stats that are not temporary just
            // announce their current value again.
            if (temporary)
                _curValue = defaultVal;

            if (OnChange != null) OnChange(_curValue);
        }

        public void Clear()
        {
            // Unlike Reset, returns every stat to its default whether temporary or not, and fires
            // OnChange only if the value differs.
            curVal = defaultVal;
        }

        public void Load()
        {
            if (temporary) return;
            // Reading through PlayerData.GetFloat creates the key with defaultVal if it was never
            // saved.
            curVal = PlayerData.GetFloat(name, defaultVal);
        }

        public void Save()
        {
            if (temporary) return;
            PlayerData.SetFloat(name, curVal);
        }

        public static float Min(float oldVal, float newVal)
        {
            return Mathf.Min(oldVal, newVal);
        }

        public static float Max(float oldVal, float newVal)
        {
            return Mathf.Max(oldVal, newVal);
        }

        public static float Summ(float oldVal, float newVal)
        {
            return oldVal + newVal;
        }

        public static float Replace(float oldVal, float newVal)
        {
            return newVal;
        }
    }
}
