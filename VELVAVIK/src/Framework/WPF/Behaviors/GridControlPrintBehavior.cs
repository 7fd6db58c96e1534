/*
 * Gives a DevExpress GridControl a print command, which can also appear as an item in the row cell
 * context menu. Running the command raises CollectPrintInfo so subscribers can supply a list name
 * and identifiers. It then hands the printable control and those values to the static
 * DefaultShowPrintDialogMethod, which must be assigned before the command can run. IsEnabled,
 * ShowInContextMenu and PrintCommand are attached properties read from the grid, and a
 * PrintCommand set on the grid replaces the behavior's own command in the menu item.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    /// <summary>
    /// Filled in by CollectPrintInfo handlers through SetInfos; if none calls it, ListName and
    /// Identifiers stay null and are passed on as null.
    /// </summary>
    public class GridControlPrintInfoArgs : EventArgs
    {
        public GridControl GridControl { get; }
        public string ListName { get; private set; }
        public IEnumerable<object> Identifiers { get; private set; }

        public GridControlPrintInfoArgs(GridControl gridControl)
        {
            this.GridControl = gridControl;
        }

        public void SetInfos(string listName, IEnumerable<object> identifiers)
        {
            this.ListName = listName;
            // Copies the identifiers into an immutable list, so later changes to the caller's
            // sequence don't reach the print dialog; a null sequence throws ArgumentNullException,
            // and a second call replaces both values.
            this.Identifiers = identifiers.ToImmutableList();
        }
    }

    public class GridControlPrintBehavior : Behavior<GridControl>
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GridControlPrintBehavior), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowInContextMenuProperty = DependencyProperty.RegisterAttached("ShowInContextMenu", typeof(bool), typeof(GridControlPrintBehavior), new UIPropertyMetadata(false));
        public static readonly DependencyProperty PrintCommandProperty = DependencyProperty.RegisterAttached("PrintCommand", typeof(DelegateCommand<IPrintableControl>), typeof(GridControlPrintBehavior));

        public DelegateCommand<IPrintableControl> PrintCommand { get; private set; }

        public event EventHandler<GridControlPrintInfoArgs> CollectPrintInfo;

        private GridControl _gridControl;
        private DataViewBase _tableView;
        /// <summary>
        /// Ensures the menu item is added at most once if the load callback runs again.
        /// </summary>
        private bool _menuIsInitialized = false;

        public GridControlPrintBehavior()
        {
            this.PrintCommand = new DelegateCommand<IPrintableControl>(PrintCommandHandler, CanExecutePrintCommand);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this._gridControl = base.AssociatedObject;

            // IsEnabled is read only at attach time: false means no view is captured and no menu
            // item is added, and CanExecutePrintCommand also reports false.
            if (GetIsEnabled(this._gridControl))
            {
                ControlInitializationHelper.DoWhenLoaded(_gridControl, () =>
                {
                    _tableView = _gridControl.View;
                    if (!_menuIsInitialized)
                    {
                        InitializeMenu();
                    }
                });
            }
        }

        private void InitializeMenu()
        {
            // Set before the ShowInContextMenu check, so that value is read once; turning it on
            // later adds no item.
            _menuIsInitialized = true;

            if (GetShowInContextMenu(_gridControl))
            {
                BarButtonItem printMenuItem = new BarButtonItem
                {
                    Command = GetPrintCommand(_gridControl) ?? PrintCommand,
                    CommandParameter = _tableView,
                    Content = "Liste drucken",
                    Glyph = (ImageSource)Application.Current.FindResource("DruckenKleinDrawingImage"),
                };

                // The view is the command parameter, so PrintCommandHandler receives it as the
                // IPrintableControl to print.
                _tableView.RowCellMenuCustomizations.Add(printMenuItem);
            }
        }

        private void PrintCommandHandler(IPrintableControl printableControl)
        {
            if (DefaultShowPrintDialogMethod == null)
            {
                throw new NotSupportedException("Es wurde keine DefaultShowPrintDialogMethod definiert!");
            }

            GridControlPrintInfoArgs gridControlPrintInfoArgs = new GridControlPrintInfoArgs(this._gridControl);
            // Handlers run synchronously before the dialog method, so whatever they pass to
            // SetInfos is what the dialog receives.
            this.CollectPrintInfo?.Invoke(this, gridControlPrintInfoArgs);

            DefaultShowPrintDialogMethod.Invoke(printableControl, (gridControlPrintInfoArgs.ListName, gridControlPrintInfoArgs.Identifiers));
        }

        private bool CanExecutePrintCommand(IPrintableControl printableControl)
        {
            return DefaultShowPrintDialogMethod != null && GetIsEnabled(_gridControl);
        }

        /// <summary>
        /// Shared by all instances; while it is null the command cannot execute, and a direct call
        /// to the handler throws NotSupportedException.
        /// </summary>
        public static Action<IPrintableControl, (string, IEnumerable<object>)> DefaultShowPrintDialogMethod { get; set; }

        public static bool GetIsEnabled(GridControl obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(GridControl obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public static bool GetShowInContextMenu(GridControl obj)
        {
            return (bool)obj.GetValue(ShowInContextMenuProperty);
        }

        public static void SetShowInContextMenu(GridControl obj, bool value)
        {
            obj.SetValue(ShowInContextMenuProperty, value);
        }

        public static DelegateCommand<IPrintableControl> GetPrintCommand(DependencyObject obj)
        {
            return (DelegateCommand<IPrintableControl>)obj.GetValue(PrintCommandProperty);
        }

        public static void SetPrintCommand(DependencyObject obj, DelegateCommand<IPrintableControl> value)
        {
            obj.SetValue(PrintCommandProperty, value);
        }
    }
}
