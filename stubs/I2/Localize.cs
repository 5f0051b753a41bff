// Stand-in for the I2 Localization plugin: terms and their translations come from the game's
// terms file (src/Resources/Terms.csv: a header "Key;<language>;..." and one line a term).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string[]> _terms;
        static string[] _languages;
        static int _current;

        public static event Action OnLocalizeEvent;

        public static string[] languages { get { Load(); return _languages; } }

        public static string CurrentLanguage
        {
            get { Load(); return _languages[_current]; }
            set
            {
                Load();
                _current = Math.Max(Array.IndexOf(_languages, value), 0);
                if (OnLocalizeEvent != null) OnLocalizeEvent();
            }
        }

        static void Load()
        {
            if (_terms != null) return;
            _terms = new Dictionary<string, string[]>();
            var lines = Resources.Load<TextAsset>("Terms").text.Replace("\r", "").Split('\n');
            var header = lines[0].Split(';');
            _languages = new string[header.Length - 1];
            Array.Copy(header, 1, _languages, 0, _languages.Length);
            for (int i = 1; i < lines.Length; i++)
            {
                var cells = lines[i].Split(';');
                if (cells.Length > 1) _terms[cells[0]] = cells;
            }
        }

        public static bool TryGetTranslation(string term, out string translation)
        {
            Load();
            string[] cells;
            translation = null;
            if (term == null || !_terms.TryGetValue(term, out cells)) return false;
            translation = cells[Math.Min(_current + 1, cells.Length - 1)].Replace("\\n", "\n");
            return true;
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's translation in the current language, or the term itself when it has none.
        /// </summary>
        public static string Get(string term)
        {
            string translation;
            return LocalizationManager.TryGetTranslation(term, out translation) ? translation : term;
        }
    }

    /// <summary>
    /// Shows its term's translation on the Text it sits on.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm;

        public string Term
        {
            get { return mTerm; }
            set { mTerm = value; OnLocalize(); }
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        /// <summary>
        /// Only a UI Text on this same object gets the translation in this stub; the I2 Localize
        /// component also drives other targets, such as TextMeshPro texts and images.
        /// </summary>
        public void OnLocalize()
        {
            var text = GetComponent<Text>();
            if (text && !string.IsNullOrEmpty(mTerm)) text.text = ScriptLocalization.Get(mTerm);
        }
    }
}
