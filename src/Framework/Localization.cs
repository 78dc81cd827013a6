/*
 * Loads a tab-separated string table from Resources on the first GetString call, then answers
 * lookups from it. When arguments are passed, the text is filled in with string.Format.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ElneRo
{
    /// <summary>
    /// The game's string table (Resources/Localization: one "id[TAB]text" a line).
    /// An id the table lacks shows as itself.
    /// </summary>
    public static class Localization
    {
        private const string TABLE_PATH = "Localization";

        private static Dictionary<string, string> m_Table;

        public static string GetString(string _key, params object[] args)
        {
            // If the asset is missing, Load still leaves an empty non-null table, so loading is
            // not retried and every lookup returns its key.
            if (m_Table == null)
            {
                Load();
            }

            string text;
            if (_key == null || !m_Table.TryGetValue(_key, out text))
            {
                // A null key returns null.
                return _key;
            }
            if (args != null && args.Length > 0)
            {
                // Placeholders use the {0} style; text that refers to more arguments than were
                // passed makes string.Format throw FormatException.
                return string.Format(text, args);
            }
            return text;
        }

        private static void Load()
        {
            m_Table = new Dictionary<string, string>();

            TextAsset asset = Resources.Load<TextAsset>(TABLE_PATH);
            if (asset == null)
            {
                Debug.LogError("Localization table not found at : Resources/" + TABLE_PATH);
                return;
            }

            foreach (string line in asset.text.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                // Skips lines with no tab, and lines where the tab comes first, which would leave
                // an empty id.
                if (tab <= 0)
                {
                    continue;
                }
                // The id is trimmed; the text only loses a trailing '\r' and turns literal
                // backslash-n into newlines. A later duplicate id overwrites the earlier one. For
                // example, "ok\tOK\r" maps "ok" to "OK".
                m_Table[line.Substring(0, tab).Trim()] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }
}
