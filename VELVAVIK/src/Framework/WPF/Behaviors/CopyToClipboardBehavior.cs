/*
 * Adds copy commands to a DevExpress GridControl: Ctrl+C copies the selection, Ctrl+Shift+C copies
 * a row range without headers, and matching context-menu entries are added to the view. Setup runs
 * once, from attach or from the grid's Initialized event, whichever first finds a view; detaching
 * removes the bindings and menu entries it added. Attached properties steer it: IsActive adds or
 * removes the behavior, CanCopy drives both commands' CanExecute, ShowListFunctionInContextMenu
 * adds the copy-all entry, and CopySelectedText receives the copy-selection caption. Each copy
 * raises an event with the copied items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Collections.Immutable;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Bars;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    public class CopyToClipboardBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// WPF calls OnIsActiveChanged only when the effective value changes, so the default of
        /// true adds no behavior by itself; switching to false and back to true does.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached(
            "IsActive", typeof(bool), typeof(CopyToClipboardBehavior), new UIPropertyMetadata(true, OnIsActiveChanged));

        public static readonly DependencyProperty ShowListFunctionInContextMenuProperty = DependencyProperty.RegisterAttached(
            "ShowListFunctionInContextMenu", typeof(bool), typeof(CopyToClipboardBehavior), new UIPropertyMetadata(false));

        public static readonly DependencyProperty CopySelectedTextProperty = DependencyProperty.RegisterAttached(
            "CopySelectedText", typeof(string), typeof(CopyToClipboardBehavior));

        /// <summary>
        /// Changes re-query both commands' CanExecute through CanCopyChanged, so menu entries and
        /// shortcuts enable or disable at once.
        /// </summary>
        public static readonly DependencyProperty CanCopyProperty = DependencyProperty.RegisterAttached(
            "CanCopy", typeof(bool), typeof(CopyToClipboardBehavior), new PropertyMetadata(true, CanCopyChanged));

        private GridControl _gridControl;
        private DataViewBase _tableView;
        /// <summary>
        /// Guards setup, because both OnAttached and the Initialized handler call
        /// InitializeBehavior and bindings and menu entries must be added only once.
        /// </summary>
        private bool _isInitialized;
        private IDelegateCommand _copySelectedItemsCommand;
        private IDelegateCommand _copyAllItemsCommand;

        public event EventHandler<CopyEventArgs> SelectedItemsCopied;
        public event EventHandler<CopyEventArgs> AllItemsCopied;



        protected override void OnAttached()
        {
            base.OnAttached();

            _gridControl = AssociatedObject as GridControl;
            _gridControl.Initialized += Grid_Initialized;

            // Falls die GridControl bereits initialisiert wurde
            InitializeBehavior();
        }

        private void Grid_Initialized(object sender, EventArgs e)
        {
            InitializeBehavior();
        }

        protected override void OnDetaching()
        {
            _gridControl.Initialized -= Grid_Initialized;
            if (_isInitialized)
            {
                // Bindings are found by command reference, so other bindings on the grid stay;
                // ToList takes a snapshot first because removing from a collection while
                // enumerating it throws.
                foreach (var binding in _gridControl.InputBindings.OfType<InputBinding>().Where(b => b.Command == _copySelectedItemsCommand || b.Command == _copyAllItemsCommand).ToList())
                    _gridControl.InputBindings.Remove(binding);
                foreach (var item in _tableView.RowCellMenuCustomizations.OfType<BarButtonItem>().Where(i => i.Command == _copySelectedItemsCommand || i.Command == _copyAllItemsCommand).ToList())
                    _tableView.RowCellMenuCustomizations.Remove(item);
            }
            base.OnDetaching();
        }



        private void InitializeBehavior()
        {
            // Read on every call; setup waits until the grid has a view, and OnDetaching later
            // uses this view to remove the menu entries.
            _tableView = _gridControl.View;

            if (!_isInitialized && (_tableView != null))
            {
                _isInitialized = true;

                // Both commands read CanCopy from the grid each time CanExecute is queried, so
                // they always share the same enabled state.
                _copySelectedItemsCommand = new DelegateCommand(() => CopySelectedItems(), () => GetCanCopy(_gridControl));
                _copyAllItemsCommand = new DelegateCommand(() => CopyAllItems(), () => GetCanCopy(_gridControl));
                _gridControl.ClipboardCopyMode = ClipboardCopyMode.ExcludeHeader; // Start -> default ClipboardCopyMode
                _gridControl.InputBindings.Add(new InputBinding(_copySelectedItemsCommand, new KeyGesture(Key.C, ModifierKeys.Control)));
                _gridControl.InputBindings.Add(new InputBinding(_copyAllItemsCommand, new KeyGesture(Key.C, ModifierKeys.Control | ModifierKeys.Shift)));

                // Read only once at setup; changing ShowListFunctionInContextMenu later adds or
                // removes no entry.
                if (GetShowListFunctionInContextMenu(_gridControl))
                {
                    var copyListItem = new BarButtonItem()
                    {
                        Content = "Liste kopieren",
                        ShowScreenTip = false,
                        Glyph = Application.Current.FindResource("ListeKopierenDrawingImage") as ImageSource,
                        Command = _copyAllItemsCommand
                    };
                    _gridControl.View.RowCellMenuCustomizations.Add(copyListItem);
                }

                // Cell or Row selection gives the plural caption; any other mode, such as single
                // selection, gives the singular one.
                bool isMultiSelect = _gridControl.SelectionMode == MultiSelectMode.Cell || _gridControl.SelectionMode == MultiSelectMode.Row;

                var copySelectedItem = new BarButtonItem()
                {
                    Content = isMultiSelect ? "Ausgewählte Einträge kopieren" : "Eintrag kopieren",
                    ShowScreenTip = false,
                    Glyph = Application.Current.FindResource("KopierenDrawingImage") as ImageSource,
                    Command = _copySelectedItemsCommand
                };
                _gridControl.View.RowCellMenuCustomizations.Add(copySelectedItem);

                // Writes the chosen caption back to the grid so other bindings can show the same
                // text as the menu entry.
                SetCopySelectedText(_gridControl, (string)copySelectedItem.Content);
            }
        }

        


        public void CopyAllItems()
        {
            // Copies row handles 0 through VisibleRowCount - 1; with 5 visible rows that is
            // handles 0 to 4.
            _gridControl.CopyRangeToClipboard(0, _gridControl.VisibleRowCount - 1);

            // The event reports every item of ItemsSource, not only the copied rows; AsEnumerable
            // also accepts a non-enumerable source.
            AllItemsCopied?.Invoke(this, new CopyEventArgs(_gridControl.ItemsSource.AsEnumerable().ToImmutableList()));
        }

        public void CopySelectedItems()
        {
            _gridControl.CopyToClipboard();

            // The event lists the grid's SelectedItems as a snapshot, matching what
            // CopyToClipboard copied.
            SelectedItemsCopied?.Invoke(this, new CopyEventArgs(_gridControl.SelectedItems.Cast<object>().ToImmutableList()));
        }



        #region Property Backings

        public static bool GetIsActive(GridControl obj)
        {
            return (bool)obj.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(GridControl obj, bool value)
        {
            obj.SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Zur Sicherheit, damit die Behavior nicht mehrfach ausgeführt wird
            if ((bool)e.NewValue && !Interaction.GetBehaviors((GridControl)sender).OfType<CopyToClipboardBehavior>().Any())
            {
                Interaction.GetBehaviors((GridControl)sender).Add(new CopyToClipboardBehavior());
            }
            else if (!(bool)e.NewValue)
            {
                // On false only the first CopyToClipboardBehavior found is removed; the true
                // branch keeps more than one from being added.
                var behavior = Interaction.GetBehaviors((GridControl)sender).OfType<CopyToClipboardBehavior>().FirstOrDefault();
                if (behavior != null)
                {
                    Interaction.GetBehaviors((GridControl)sender).Remove(behavior);
                }
            }
        }

        public static bool GetShowListFunctionInContextMenu(GridControl obj)
        {
            return (bool)obj.GetValue(ShowListFunctionInContextMenuProperty);
        }

        public static void SetShowListFunctionInContextMenu(GridControl obj, bool value)
        {
            obj.SetValue(ShowListFunctionInContextMenuProperty, value);
        }


        public static string GetCopySelectedText(GridControl obj)
        {
            return (string)obj.GetValue(CopySelectedTextProperty);
        }

        public static void SetCopySelectedText(GridControl obj, string value)
        {
            obj.SetValue(CopySelectedTextProperty, value);
        }


        public static bool GetCanCopy(GridControl obj)
        {
            return (bool)obj.GetValue(CanCopyProperty);
        }

        public static void SetCanCopy(GridControl obj, bool value)
        {
            obj.SetValue(CanCopyProperty, value);
        }

        /// <summary>
        /// Finds the behavior on the element and re-queries its commands; nothing happens before
        /// setup has created them or when no behavior is attached.
        /// </summary>
        private static void CanCopyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = Interaction.GetBehaviors(d).OfType<CopyToClipboardBehavior>().FirstOrDefault();

            behavior?._copyAllItemsCommand?.RaiseCanExecuteChanged();
            behavior?._copySelectedItemsCommand?.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
