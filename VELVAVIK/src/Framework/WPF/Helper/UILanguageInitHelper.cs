using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace VELVAVIK.Framework.WPF.Helper
{
    public static class UILanguageInitHelper
    {
        /// <summary>
        /// Sets the culture and UI culture of this thread and of all new threads to German (de-DE) and makes
        /// WPF elements (bindings, formatting) use that language.
        /// </summary>
        public static void InitGermanCulture()
        {
            var culture = new CultureInfo("de-DE");

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
        }
    }
}
