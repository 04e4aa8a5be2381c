/*
 * Supplies a property-grid description taken from the project resources by key, with optional
 * extra text appended to the looked-up string.
 */
using System;
using System.ComponentModel;

namespace DownloadTool
{
    [AttributeUsage(AttributeTargets.All)]
    class LDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Gets the localized string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        private static string Localize(string key)
        {
            // The lookup uses the current UI culture when the attribute instance is created; a
            // missing key yields null, and null plus extra text gives just the extra text.
            return Properties.Resources.ResourceManager.GetString(key);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LDescriptionAttribute"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public LDescriptionAttribute(string key)
            : base(Localize(key)) { }       // description

        /// <summary>
        /// Initializes a new instance of the <see cref="LDescriptionAttribute"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="add">The add to end text.</param>
        public LDescriptionAttribute(string key, string add)
            : base(Localize(key) + add) { }

        /// <summary>
        /// The flag tells whether the property's category is localized; the description is looked
        /// up by its key either way.
        /// </summary>
        public LDescriptionAttribute(string key, bool categoryLocalized)
            : base(Localize(key)) { }
    }
}
