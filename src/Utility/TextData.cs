using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.Utility
{
    /// <summary>
    /// 文言. Reads Resources/TextData (lines of "id&lt;TAB&gt;text") once.
    /// </summary>
    public static class TextData
    {
        private static Dictionary<string, string> _Texts;

        /// <summary>
        /// The text for id, or id itself when the table has none.
        /// </summary>
        public static string Get(string id)
        {
            _Texts = _Texts ?? Load("TextData");
            return _Texts.TryGetValue(id, out var text) ? text : id;
        }

        /// <summary>
        /// Reads a Resources text file of "id&lt;TAB&gt;text" lines.
        /// </summary>
        public static Dictionary<string, string> Load(string path)
        {
            var texts = new Dictionary<string, string>();
            foreach (var line in Resources.Load<TextAsset>(path).text.Split('\n'))
            {
                var cols = line.TrimEnd('\r').Split('\t');
                if (cols.Length == 2)
                {
                    texts[cols[0]] = cols[1];
                }
            }
            return texts;
        }
    }
}
