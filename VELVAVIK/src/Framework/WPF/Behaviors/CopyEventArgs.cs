/*
 * Carries the items a copy command put on the clipboard, as an immutable list built from the given
 * sequence when the arguments are created.
 */
using System;
using System.Collections.Immutable;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class CopyEventArgs : EventArgs
    {
        public CopyEventArgs(System.Collections.Generic.IEnumerable<object> items)
        {
            Items = items.ToImmutableList();
        }
        public ImmutableList<object> Items { get; }
    }
}
