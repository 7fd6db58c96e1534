/*
 * Supplies the German modifier prefix that UICommand.InputGestureText puts before the key name,
 * e.g. Control|Shift with Key.S gives "Strg+Umschalt+S".
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace VELVAVIK.Framework.WPF
{
    internal class KeyGestureHelper
    {
        /// <summary>
        /// Only these seven combinations have entries; indexing with any other, such as Alt alone,
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ModifierKeys, string> ModifierToText = new Dictionary<ModifierKeys, string>
        {
            {ModifierKeys.None, "" },
            {ModifierKeys.Control, "Strg+" },
            {ModifierKeys.Control | ModifierKeys.Shift, "Strg+Umschalt+" },
            {ModifierKeys.Alt | ModifierKeys.Control, "Strg+Alt+" },
            {ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift, "Strg+Umschalt+Alt+" },
            {ModifierKeys.Shift, "Umschalt+" },
            {ModifierKeys.Windows, "Windows+" }
        };
    }
}
