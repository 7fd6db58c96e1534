/*
 * Adds two values to the selection-change event data: whether the Tab key confirmed the selection,
 * and the search text at that moment. The constructor sets both once, and nothing can change them
 * afterwards.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DevExpress.Xpf.Core;
using DevExpress.Data;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    public class PreviewTextEditSelectionConfirmedEventArgs : SelectionChangedEventArgs
    {
        public PreviewTextEditSelectionConfirmedEventArgs(RoutedEvent id, IList removedItems, IList addedItems, bool triggeredByTab, string searchText) : base(id, removedItems, addedItems)
        {
            this.TriggeredByTab = triggeredByTab;
            this.SearchText = searchText;
        }

        public bool TriggeredByTab { get; private set; }
        public string SearchText { get; private set; }

        /// <summary>
        /// The cast means every handler attached for this event must be a
        /// PreviewTextEditSelectionConfirmedEventHandler, and any other delegate type throws
        /// InvalidCastException.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((PreviewTextEditSelectionConfirmedEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
