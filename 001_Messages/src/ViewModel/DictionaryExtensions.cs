using System.Collections.Generic;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// Extension that OutputSettingsModel uses on its device association.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// True for a null dictionary as well as an empty one; never throws on null.
        /// </summary>
        public static bool IsNullOrEmpty<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            return dictionary == null || dictionary.Count == 0;
        }
    }
}
