/*
 * Describes one grid column (name, value binding, search mode, column type, width, best-fit flag)
 * and gathers such descriptions in an ordered collection that adds nothing to Collection<T>.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace VELVAVIK.Core.WPF.SharedUI.Controls
{
    public class ColumnSearchModeMapping
    {
        public string Name { get; set; }
        public BindingBase Binding { get; set; }
        public ColumnSearchMode Mode { get; set; }
        public ColumnType Type { get; set; }
        public GridColumnWidth Width { get; set; }
        public bool BestFit { get; set; }
    }

    /// <summary>
    /// Collection&lt;T&gt; keeps insertion order and accepts duplicates and null entries, so the
    /// consumer must handle them.
    /// </summary>
    public class PreviewTextEditColumnCollection : Collection<ColumnSearchModeMapping>
    {

    }
}
