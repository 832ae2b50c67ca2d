/*
 * Loads the blacklist and the whitelist text assets from Resources, splits each into trimmed
 * non-empty lines and passes both lists to the shared BadWordFilter's Init. A missing asset is
 * logged and gives an empty list, so Init still runs.
 */
using System;
using System.Collections.Generic;
using TaltaTix.BadWord;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.BadWords
{
    /// <summary>
    /// Fills the bad word filter from the word lists shipped in Resources (one word a line).
    /// </summary>
    public static class BadWordLoader
    {
        private const string blacklistPath = "BadWords/Blacklist";
        private const string whitelistPath = "BadWords/Whitelist";

        public static void InitBadWordFilter()
        {
            // Init receives the blacklist first and the whitelist second.
            Singleton<BadWordFilter>.Instance.Init(LoadWords(blacklistPath), LoadWords(whitelistPath));
        }

        private static List<string> LoadWords(string path)
        {
            var words = new List<string>();
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogErrorFormat("Bad word list not found: {0}", path);
                return words;
            }

            // Splitting on both '\r' and '\n' handles either line ending. A "\r\n" pair yields an
            // empty entry, which RemoveEmptyEntries drops.
            foreach (string line in asset.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string word = line.Trim();
                // Lines holding only whitespace become empty after Trim and are skipped here.
                if (word.Length > 0)
                {
                    words.Add(word);
                }
            }
            return words;
        }
    }
}
