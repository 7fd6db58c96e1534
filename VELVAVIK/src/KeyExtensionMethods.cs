using System;
using System.Windows;
using System.Windows.Input;

using VELVAVIK.Framework.IL;

namespace VELVAVIK {
    /// <summary>
    /// Extensions methods for <see cref="KeyEventArgs"/>
    /// </summary>
    public static class KeyExtensionMethods {
        /// <summary>
        /// KeyEventArgs offers no public way to tell keypad Enter from the main Enter key, because
        /// both report Key.Return. This getter reads the non-public IsExtendedKey flag and is built
        /// once for all calls. Only the KeyEventArgs overloads use it, so during a focus change any
        /// held Return counts. Key.Add counts as both a keypad key and Shift+Tab.
        /// </summary>
        private static Func<object, bool> _isExtendedKeyGetter = ILMemberAccessor.GetPrivateGetPropertyGeneric<bool>(typeof(KeyEventArgs), "IsExtendedKey");

        /// <summary>
        /// Detects if key event is key pad enter or not
        /// </summary>
        public static bool IsNumPadKey(this KeyEventArgs eventArgs)
            => (eventArgs.Key == Key.Return && _isExtendedKeyGetter(eventArgs)) || eventArgs.Key == Key.Add;

        /// <summary>
        /// Detects if key event is tab or not
        /// </summary>
        public static bool IsTabKey(this KeyEventArgs eventArgs)
            => (!eventArgs.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && eventArgs.Key == Key.Tab) || (eventArgs.Key == Key.Return && _isExtendedKeyGetter(eventArgs));

        /// <summary>
        /// Detects if key event is shift+tab or add key or not. As add key also is the only key that can raise for +/-
        /// </summary>
        public static bool IsShiftTabKey(this KeyEventArgs eventArgs)
           => (eventArgs.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && eventArgs.Key == Key.Tab) || eventArgs.Key == Key.Add;

        /// <summary>
        /// Detects if key event is key pad enter or not
        /// </summary>
        public static bool IsNumPadKey(this KeyboardFocusChangedEventArgs eventArgs)
            => (eventArgs.KeyboardDevice.IsKeyDown(Key.Return)) || eventArgs.KeyboardDevice.IsKeyDown(Key.Add);

        /// <summary>
        /// Detects if key event is tab or not
        /// </summary>
        public static bool IsTabKey(this KeyboardFocusChangedEventArgs eventArgs)
            => (!eventArgs.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && eventArgs.KeyboardDevice.IsKeyDown(Key.Tab)) || eventArgs.KeyboardDevice.IsKeyDown(Key.Return);

        /// <summary>
        /// Detects if key event is shift+tab or add key or not. As add key also is the only key that can raise for +/-
        /// </summary>
        public static bool IsShiftTabKey(this KeyboardFocusChangedEventArgs eventArgs)
            => (eventArgs.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && eventArgs.KeyboardDevice.IsKeyDown(Key.Tab)) || eventArgs.KeyboardDevice.IsKeyDown(Key.Add);
    }
}
