/*
 * Shows a tree of installable items and their nested features, and turns a RequestState change on
 * any of them into one refresh of every row and one run of RequestedStateChangedCommand. When
 * ItemsSource is replaced, OnPropertyChanged removes PropertyChanged handlers from the old
 * collection's items and features, then hooks the new ones and refreshes their action texts. The
 * handler reacts only to RequestState notifications. It re-raises RequestState and refreshes the
 * action text on every item and feature. While those notifications are raised, a flag makes the
 * handler ignore them, so the refresh never re-enters itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    /// <summary>
    /// Interaction logic for FeatureTree.xaml
    /// </summary>
    public partial class FeatureTree : UserControl
    {

        #region Dependency-Properties

        /// <summary>
        /// This is registered without a change callback, so changes reach the tree only through the
        /// OnPropertyChanged override.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ObservableCollection<InstallableItemVO>), typeof(FeatureTree));

        /// <summary>
        /// Runs with a null parameter after each handled RequestState change. It may stay unset,
        /// because the call is null-conditional.
        /// </summary>
        public static readonly DependencyProperty RequestedStateChangedCommandProperty =
              DependencyProperty.Register("RequestedStateChangedCommand", typeof(ICommand), typeof(FeatureTree));

        /// <summary>
        /// This is registered without metadata, so its default is false until the constructor
        /// changes it.
        /// </summary>
        public static readonly DependencyProperty IsActionTextVisibleProperty =
            DependencyProperty.Register("IsActionTextVisible", typeof(bool), typeof(FeatureTree));

        #endregion
        #region Felder

        /// <summary>
        /// RefreshAllRequestStates clears this while it re-raises RequestState on hooked rows.
        /// Those notifications would otherwise come back into HandleRequestedStateChanged.
        /// </summary>
        private bool _handleRequestedStateChanged = true;

        #endregion
        #region Konstruktor 

        public FeatureTree()
        {
            this.InitializeComponent();
            // Overrides the registered default of false, so the action text shows unless it is
            // turned off.
            this.IsActionTextVisible = true;
        }

        #endregion
        #region Eigenschaften
        
        /// <summary>
        /// Liefert oder setzt die Datenquelle
        /// </summary>
        public ObservableCollection<InstallableItemVO> ItemsSource
        {
            get
            {
                return (ObservableCollection<InstallableItemVO>)GetValue(ItemsSourceProperty);
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Liefert oder setzt den Befehl, der bei Änderung des angeforderten Status ausgeführt wird.
        /// </summary>
        public ICommand RequestedStateChangedCommand
        {
            get
            {
                return (ICommand)GetValue(RequestedStateChangedCommandProperty);
            }
            set
            {
                this.SetValue(RequestedStateChangedCommandProperty, value);
            }
        }

        /// <summary>
        /// Gibt an oder legt fest, ob der Aktionstext angezeigt wird.
        /// </summary>
        public bool IsActionTextVisible
        {
            get
            {
                return (bool)GetValue(IsActionTextVisibleProperty);
            }
            set
            {
                SetValue(IsActionTextVisibleProperty, value);
            }
        }

        #endregion
        #region Methoden

        /// <summary>
        /// Old handlers are removed before new ones are added, so an item that appears in both the
        /// old and the new source ends up hooked once.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Handlers on the items of a replaced source are detached, so they no longer call into
            // this tree.
            if (e.Property == FeatureTree.ItemsSourceProperty && e.OldValue != null)
            {
                foreach (var item in (ObservableCollection<InstallableItemVO>)e.OldValue)
                {
                    item.PropertyChanged -= this.HandleRequestedStateChanged;

                    // Items that are neither MSI packages nor features yield null here, which the
                    // next loop replaces with an empty array.
                    var features = item is MsiPackageVO ? ((MsiPackageVO)item).GetAllFeatures() : (item as FeatureVO)?.GetAllFeatures();
                    foreach (var feature in features ?? new FeatureVO[0])
                    {
                        feature.PropertyChanged -= this.HandleRequestedStateChanged;
                    }
                }
            }

            if (e.Property == FeatureTree.ItemsSourceProperty && e.NewValue != null)
            {
                foreach (var item in (ObservableCollection<InstallableItemVO>)e.NewValue)
                {
                    item.PropertyChanged += this.HandleRequestedStateChanged;
                    // Action texts are computed when an item enters the tree, because otherwise
                    // the RequestState setter is the only place that sets them.
                    item.RefreshActionText();

                    System.Collections.Generic.IEnumerable<FeatureVO> features = null;

                    // Other items, such as exe packages, leave features null, so only the item
                    // itself gets hooked.
                    if (item is MsiPackageVO)
                    {
                        features = ((MsiPackageVO)item).GetAllFeatures();
                    }
                    else if (item is FeatureVO)
                    {
                        features = ((FeatureVO)item).GetAllFeatures();
                    }

                    if (features != null)
                    {
                        // Every feature that GetAllFeatures returns gets its own handler, so
                        // changes on nested levels also reach the tree.
                        foreach (var feature in features)
                        {
                            feature.RefreshActionText();
                            feature.PropertyChanged += this.HandleRequestedStateChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: ticking a nested feature sets its RequestState, and that notification arrives
        /// here. Every row then re-reads its state, and the command runs once.
        /// </summary>
        private void HandleRequestedStateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RequestState" && _handleRequestedStateChanged)
            {
                // Every row is refreshed, not just the sender, so rows whose state depends on the
                // changed one are shown anew.
                this.RefreshAllRequestStates();
                this.RequestedStateChangedCommand?.Execute(null);
            }
        }

        /// <summary>
        /// This is only reached through handlers on items of the current source, so ItemsSource is
        /// not null here.
        /// </summary>
        private void RefreshAllRequestStates()
        {
            _handleRequestedStateChanged = false;
            

            foreach (var item in this.ItemsSource)
            {
                item.RaiseRequestStateChanged();
                item.RefreshActionText();

                System.Collections.Generic.IEnumerable<InstallableItemVO> features = null;

                if (item is MsiPackageVO)
                {
                    features = (item as MsiPackageVO).GetAllFeatures();
                }
                else if (item is FeatureVO)
                {
                    features = (item as FeatureVO).GetAllFeatures();
                }

                if (features != null)
                {
                    foreach (var feature in features)
                    {
                        feature.RaiseRequestStateChanged();
                        feature.RefreshActionText();
                    }
                }
            }

            // Restored after the loop, so the next user change is handled again.
            _handleRequestedStateChanged = true;
        }

        #endregion
    }
}
