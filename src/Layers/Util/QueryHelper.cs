/*
 * Helpers that build SQL filter text and split or pair input lists for query code.
 * BuildOptionString chooses between filter text supplied by the caller and a fixed fallback
 * clause. GetKeywords splits comma-separated input. Merge and MergeKVP pair two sequences by
 * position, one into a dictionary and one into a lazily evaluated sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelviNix.Layers.BLL;

namespace PelviNix.Layers.Util
{
    public class QueryHelper
    {
        #region constants

        private const char Separator = ',';

        #endregion constants

        /// <summary>
        /// Starts with AND, so it can only follow an existing condition.
        /// </summary>
        private const string GroupDefault = @"AND(CI.CallID IS NOT NULL)";

        public static string BuildOptionString(string groupNumbers, string extensionGroups, string extensions)
        {
            var option = new StringBuilder();
            // Extension text is appended verbatim, so it must already be valid SQL.
            if (!string.IsNullOrEmpty(extensions))
            {
                option.Append(extensions);
            }
            else
            {
              option.Append(GroupDefault);  

            }
            return option.ToString();
        }


        /// <summary>
        /// Parses sentence with words separated by coma
        /// </summary>
        public static List<string> GetKeywords(string sentence)
        {
            // Empty entries and spaces are kept, so "a, ,b" yields three items, one of them " ".
            // Null or empty input gives null, not an empty list.
            return !string.IsNullOrEmpty(sentence) ? sentence.Split(Separator).ToList() : null;
        }

        /// <summary>
        /// Merges and collections into a dictionary
        /// </summary>
        public static Dictionary<TKey, TValue> Merge<TKey, TValue>(IEnumerable<TKey> keys, IEnumerable<TValue> values)
        {
            // Zip stops at the shorter sequence, so extra keys or values are dropped; ToDictionary
            // throws ArgumentException on a duplicate key.
            return keys.Zip(values, (k, v) => new { k, v })
                       .ToDictionary(x => x.k, x => x.v);
        }


        /// <summary>
        /// Merges and collections into a KVP
        /// </summary>
        public static IEnumerable<KeyValuePair<TKey, TValue>> MergeKVP<TKey, TValue>(IEnumerable<TKey> keys, IEnumerable<TValue> values)
        {
            // Unlike Merge, duplicate keys are kept, and nothing runs until the result is
            // enumerated.
            var zipedList = keys.Zip(values, (k, v) => new { k, v });
            return zipedList.Select(key => new KeyValuePair<TKey, TValue>(key.k, key.v));
        }
    }
}
