/*
 * Callback taking a window message's id and two parameters; InvokeInUI and BeginInvokeInUI accept
 * it as ignoreWindowsMessagesWhileExecuting.
 */
using System;

namespace VELVAVIK.Framework.MVVM
{
    public delegate bool IgnoreWindowsMessageHandler(int msg, IntPtr wParam, IntPtr lParam);
}
