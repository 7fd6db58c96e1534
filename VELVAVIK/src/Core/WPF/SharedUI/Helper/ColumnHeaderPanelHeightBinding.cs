/*
 * Supplies a XAML value that follows the actual height of the column header panel in the
 * DevExpress TableView hosting the target element. ProvideValue creates a private DependencyObject
 * for the target and returns a one-way binding to its Height. Once the target has loaded, that
 * object finds the enclosing GridControl's TableView and its first ColumnHeaderPanel, and binds
 * its Height to the panel's ActualHeight. The target therefore resizes whenever the header panel
 * does.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using VELVAVIK.Framework.WPF;

namespace VELVAVIK.Core.WPF.SharedUI.Helper {
    /// <summary>
    /// Markup extension that is used to bind <code>columnheader</code> <code>datatemplate</code> to a <code>tableview</code> height.
    /// </summary>
    [MarkupExtensionReturnType(typeof(double))]
    public class ColumnHeaderPanelHeightBinding : MarkupExtension {
        private ColumnHeaderPanelHeightBindingObject _columnHeaderPanelHeightBindingObject;

        public ColumnHeaderPanelHeightBinding() { }

        public override object ProvideValue(IServiceProvider provider) {
            var pvt = (IProvideValueTarget)provider.GetService(typeof(IProvideValueTarget));
            if(pvt != null) {
                // Inside templates and styles the target is a shared placeholder, not a real
                // element, so the extension returns itself and is evaluated again when the
                // template is applied.
                if(pvt.TargetObject.GetType().FullName == "System.Windows.SharedDp") {
                    return this;
                }
                var control = pvt.TargetObject as FrameworkElement;

                _columnHeaderPanelHeightBindingObject = new ColumnHeaderPanelHeightBindingObject(control);
                return new Binding {
                    Source = _columnHeaderPanelHeightBindingObject,
                    Path = new PropertyPath(ColumnHeaderPanelHeightBindingObject.HeightProperty),
                    Mode = BindingMode.OneWay,
                    TargetNullValue = 20d
                }.ProvideValue(provider);
            }
            // Without a value-target service there is no element to track, so a fixed height of
            // zero is returned.
            return 0d;
        }

        private class ColumnHeaderPanelHeightBindingObject : DependencyObject {
            public static readonly DependencyProperty HeightProperty =
                DependencyProperty.Register("Height", typeof(double), typeof(ColumnHeaderPanelHeightBindingObject));

            public ColumnHeaderPanelHeightBindingObject(FrameworkElement control) {
                // Lookup waits for Loaded because the visual tree, and with it the grid and header
                // panel, exists only then; if neither is found, Height stays zero.
                control.DoWhenLoaded(() => {
                    var tableView = control.GetParentElement<GridControl>()?.View as TableView;

                    if(tableView != null) {
                        var columnPanel = tableView
                            .GetControlsInVisualTree<ColumnHeaderPanel>()
                            .FirstOrDefault();

                        if(columnPanel != null) {
                            // sync datatemplate height with column header panel actualheight
                            Binding heightBinding = new Binding {
                                Source = columnPanel,
                                Path = new PropertyPath(FrameworkElement.ActualHeightProperty),
                                Mode = BindingMode.OneWay
                            };
                            BindingOperations.SetBinding(this, HeightProperty, heightBinding);
                        }
                    }
                });
            }

            public double Height {
                get { return (double)GetValue(HeightProperty); }
                set { SetValue(HeightProperty, value); }
            }
        }
    }
}
