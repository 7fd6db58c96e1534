using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace VELVAVIK.Framework.WPF.Helper
{
    public static class UILanguageInitHelper
    {
        /// <summary>
        /// Stellt Kultur und UI-Kultur des Threads und aller neuen Threads auf Deutsch (de-DE) und lässt WPF-Elemente
        /// (Bindungen, Formatierung) diese Sprache verwenden.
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
