/*
 * Supplies a localized display name by resource key, optionally followed by extra text and by
 * MainVar.GetUserSuffix output for a given name.
 */
using System;
using System.ComponentModel;

namespace DownloadTool
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
    class LDisplayNameAttribute : DisplayNameAttribute
    {
        private static string Localize(string key)
        {
            try
            {
                return Properties.Resources.ResourceManager.GetString(key);
            }
            catch
            {
                // Only a thrown exception falls back to the raw key; a missing key returns null
                // from GetString.
                return key;
            }
        }

        public LDisplayNameAttribute(string key)
            : base(Localize(key)) { }
        public LDisplayNameAttribute(string key, string add)
            : base(Localize(key) + add) { }
        /// <summary>
        /// The flag tells whether the property's category is localized; the name is looked up by
        /// its key either way.
        /// </summary>
        public LDisplayNameAttribute(string key, bool categoryLocalized)
            : base(Localize(key)) { }
        public LDisplayNameAttribute(string key, string add, string suffixName)
            : base(Localize(key) + add + MainVar.GetUserSuffix(suffixName)) { }
    }
}
