/*
 * Keeps a view model value in step with the selected tab of a DevExpress LayoutGroup and with the
 * active panel of a DockLayoutManager, in both directions, through attached properties. Setting an
 * IsAttached flag to true subscribes to the control's selection or activation event. When that
 * event fires, the DataContext of the newly chosen element is pushed into the two-way attached
 * property. When the bound value changes from the other side, the change callback finds the child
 * whose DataContext is the same object and selects or activates it. Two static sets mark the
 * controls whose event handler is writing right now, so its own write is not fed back into
 * selection.
 */
using System.Windows;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using System.Linq;
using System.Collections.Generic;
using DevExpress.Xpf.Docking.Base;

namespace VELVAVIK.Framework.WPF
{
    public static class DockingExtension
    {
        #region LayoutGroup

        /// <summary>
        /// Holds the groups whose SelectedItemChanged handler is writing LayoutGroupSelectedItem at
        /// this moment. OnLayoutGroupSelectedItemChanged skips any group in this set, so a change
        /// that came from the UI does not set SelectedTabIndex again. The set is static and shared
        /// by all groups, and each entry lives only for the duration of one write.
        /// </summary>
        private static HashSet<LayoutGroup> _preventLayoutGroupSelectedItemChangedHandling = new HashSet<LayoutGroup>();

        /// <summary>
        /// Must be set to true before selection changes in the UI reach LayoutGroupSelectedItem.
        /// With the default false, no handler is added.
        /// </summary>
        public static readonly DependencyProperty LayoutGroupIsAttachedProperty = DependencyProperty.RegisterAttached("LayoutGroupIsAttached", typeof(bool), typeof(DockingExtension), new UIPropertyMetadata(false, OnLayoutGroupIsAttachedChanged));

        public static bool GetLayoutGroupIsAttached(LayoutGroup layoutGroup)
        {
            return (bool)layoutGroup.GetValue(LayoutGroupIsAttachedProperty);
        }

        public static void SetLayoutGroupIsAttached(LayoutGroup layoutGroup, bool value)
        {
            layoutGroup.SetValue(LayoutGroupIsAttachedProperty, value);
        }

        /// <summary>
        /// Binds two-way by default, so a plain binding in XAML also carries tab changes made in
        /// the UI back to its source.
        /// </summary>
        public static readonly DependencyProperty LayoutGroupSelectedItemProperty = DependencyProperty.RegisterAttached("LayoutGroupSelectedItem", typeof(object), typeof(DockingExtension), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLayoutGroupSelectedItemChanged));

        public static object GetLayoutGroupSelectedItem(LayoutGroup layoutGroup)
        {
            return layoutGroup.GetValue(LayoutGroupSelectedItemProperty);
        }

        public static void SetLayoutGroupSelectedItem(LayoutGroup layoutGroup, object item)
        {
            layoutGroup.SetValue(LayoutGroupSelectedItemProperty, item);
        }

        static void OnLayoutGroupIsAttachedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutGroup = (LayoutGroup)d;

            // WeakEventManager holds the group only weakly, so this static subscription does not
            // keep a group alive after it leaves the UI. Setting the flag back to false removes
            // the handler.
            if ((bool)e.NewValue)
            {
               WeakEventManager<LayoutGroup, SelectedItemChangedEventArgs>.AddHandler(layoutGroup, "SelectedItemChanged", OnLayoutGroup_SelectedItemChanged);
                return;
            }

            WeakEventManager<LayoutGroup, SelectedItemChangedEventArgs>.RemoveHandler(layoutGroup, "SelectedItemChanged", OnLayoutGroup_SelectedItemChanged);
        }

        static void OnLayoutGroup_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            var layoutGroup = (LayoutGroup)sender;
            //set flag that prevent processing routine CLLU_SelectedItem_Changed
            _preventLayoutGroupSelectedItemChangedHandling.Add(layoutGroup);            
            // SetCurrentValue keeps any binding on the property in place, whereas SetValue would
            // replace it with a local value and cut the link to the view model. A null item writes
            // null.
            layoutGroup.SetCurrentValue(LayoutGroupSelectedItemProperty, ((FrameworkElement)e.Item)?.DataContext);
            //reset flag
            _preventLayoutGroupSelectedItemChangedHandling.Remove(layoutGroup);
        }


        /// <summary>
        /// Runs for every value change, but acts only on changes that did not come from the handler
        /// above. It compares DataContext by reference, because both sides are typed object.
        /// Example: items A (DataContext vm1) and B (DataContext vm2), new value vm2, so
        /// SelectedTabIndex becomes 1. If no item matches, the selection stays as it is.
        /// </summary>
        static void OnLayoutGroupSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutGroup = (LayoutGroup)d;
            //if flag UVM_ActiveItem_Changed is not set
            if (!_preventLayoutGroupSelectedItemChangedHandling.Contains(layoutGroup))
            {                
                //find docking panel with specific data context
                var item = layoutGroup.Items
                    .Where(i => i.DataContext == e.NewValue)
                    .FirstOrDefault();

                if (item != null)
                {
                    //make the found item active
                    layoutGroup.SelectedTabIndex = layoutGroup.Items.IndexOf(item);
                }
            }
        }

        #endregion // LayoutGroup

        #region DockLayoutManager

        /// <summary>
        /// Same guard as for layout groups, but keyed by DockLayoutManager and checked by
        /// OnActiveItemChanged.
        /// </summary>
        private static HashSet<DockLayoutManager> _preventActiveItemChangedHandling = new HashSet<DockLayoutManager>();

        /// <summary>
        /// Must be true before panel activation reaches ActiveItem. It attaches a weak handler to
        /// DockItemActivated, and false detaches it.
        /// </summary>
        public static readonly DependencyProperty IsAttachedProperty =
            DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(DockingExtension),
                                       new UIPropertyMetadata(false, OnIsAttachedChanged));

        public static bool GetIsAttached(DockLayoutManager dockLayoutManager)
        {
            return (bool)dockLayoutManager.GetValue(IsAttachedProperty);
        }

        public static void SetIsAttached(DockLayoutManager dockLayoutManager, bool value)
        {
            dockLayoutManager.SetValue(IsAttachedProperty, value);
        }

        public static readonly DependencyProperty ActiveItemProperty = DependencyProperty.RegisterAttached("ActiveItem", typeof(object), typeof(DockingExtension), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveItemChanged));

        public static object GetActiveItem(DockLayoutManager dockLayoutManager)
        {
            return dockLayoutManager.GetValue(ActiveItemProperty);
        }

        public static void SetActiveItem(DockLayoutManager dockLayoutManager, object item)
        {
            dockLayoutManager.SetValue(ActiveItemProperty, item);
        }

        static void OnIsAttachedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dockLayoutManager = (DockLayoutManager)d;

            if ((bool)e.NewValue)
            {
                WeakEventManager<DockLayoutManager, DockItemActivatedEventArgs>.AddHandler(dockLayoutManager, "DockItemActivated", OnDockLayoutManager_DockItemActivated);
                return;
            }

            WeakEventManager<DockLayoutManager, DockItemActivatedEventArgs>.RemoveHandler(dockLayoutManager, "DockItemActivated", OnDockLayoutManager_DockItemActivated);
        }

        static void OnDockLayoutManager_DockItemActivated(object sender, DockItemActivatedEventArgs e)
        {
            //check for DocumentPanel because many other UI elements within DockLayoutManager raise this event
            if (e.Item == null || e.Item is DocumentPanel)
            {
                // A null item means nothing is active, so ActiveItem becomes null. Any other
                // non-DocumentPanel item leaves ActiveItem untouched.
                var dockLayoutManager = (DockLayoutManager)sender;
                //set flag that prevent processing routine UVM_ActiveItem_Changed
                _preventActiveItemChangedHandling.Add(dockLayoutManager);
                // SetCurrentValue is used for the same reason as in the layout group handler, so
                // the ActiveItem binding survives.
                dockLayoutManager.SetCurrentValue(ActiveItemProperty, ((FrameworkElement)e.Item)?.DataContext);
                //reset flag
                _preventActiveItemChangedHandling.Remove(dockLayoutManager);
            }
        }

        /// <summary>
        /// Searches the manager's items from GetItems for the first one whose DataContext is the
        /// same object as the new value. Activation goes through the DockController viewed as
        /// IActiveItemOwner. If nothing matches, the active panel does not change.
        /// </summary>
        static void OnActiveItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dockLayoutManager = (DockLayoutManager)d;
            //if flag UVM_ActiveItem_Changed is not set
            if (!_preventActiveItemChangedHandling.Contains(dockLayoutManager))
            {                
                //find docking panel with specific data context
                var item = dockLayoutManager.GetItems()
                    .Where(i => i.DataContext == e.NewValue)
                    .FirstOrDefault();

                if (item != null)
                {
                    //make the found item active
                    (dockLayoutManager.DockController as IActiveItemOwner).Activate(item);
                }
            }
        }

        #endregion // DockLayoutManager
    }
}
