/*
 * Converts between the core Display setting and the engine's UIDisplayType, in both directions,
 * through one shared table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    internal static class DisplayExtension
    {
        #region Fields

        /// <summary>
        /// Each value appears once, so the reverse lookup in ToDisplay is unambiguous; any new pair
        /// must keep the values unique. The names do not line up: Embedded maps to Passive, and
        /// Passive maps to Basic.
        /// </summary>
        private static readonly Dictionary<Display, UIDisplayType> _displayMapping = new Dictionary<Display, UIDisplayType>
        {
            {Display.None,      UIDisplayType.Hidden},
            {Display.Embedded,  UIDisplayType.Passive},
            {Display.Full,      UIDisplayType.Full },
            {Display.Passive,   UIDisplayType.Basic},
        };
        #endregion

        #region Methods
        public static UIDisplayType ToUIDisplayType(this Display value)
        {
            if (_displayMapping.ContainsKey(value))
            {
                return _displayMapping[value];
            }
            throw new DisplayNotSupportedException(value.ToString());
        }

        public static Display ToDisplay(this UIDisplayType value)
        {
            if (_displayMapping.ContainsValue(value))
            {
                return _displayMapping.First(kvp => kvp.Value == value).Key;
            }
            // A UIDisplayType missing from the table throws ArgumentException with an empty
            // message. The forward direction throws DisplayNotSupportedException instead.
            throw new ArgumentException(string.Empty, nameof(value));
        }
        #endregion
    }
}
