/*
 * View objects wrap installer model items for the wizard UI. Each forwards Id, DisplayName and
 * RequestState to its model and raises change notifications. It also keeps UI-only state: action
 * text, tooltip and requirement messages. FeatureVO builds its child tree recursively from the
 * model's features and links each child to its parent, which lets IsEnabled walk up the chain.
 * MsiPackageVO and FeatureVO expose GetAllFeatures to list nested features, and FeatureTree uses
 * it to hook its change handlers.
 */
using VELVAVIK.Framework.WPF;
using System.Collections.ObjectModel;
using System.Linq;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    public class ExePackageVO : InstallableItemVO
    {
        public ExePackageVO(ExePackage model)
            : base(model)
        {
        }
    }

    public class FeatureVO : InstallableItemVO
    {

        public ObservableCollection<FeatureVO> Features { get; private set; } = new ObservableCollection<FeatureVO>();

        public FeatureVO(Feature model) : base(model)
        {
            // The constructor recurses through the model's feature tree. Each child's _parent is
            // set to this feature, so a child is enabled only while this feature is.
            foreach (var f in model.Features.Select(c => new FeatureVO(c) { _parent = this }))
            {
                Features.Add(f);
            }
        }

        public System.Collections.Generic.IEnumerable<FeatureVO> GetAllFeatures()
        {
            // Expands each top-level feature through its Features collection.
            return Features.SelectMany(f => f.Flatten(f1 => f1.Features));
        }
    }

    public abstract class InstallableItemVO : ObservableObject
    {
        protected InstallableItem _model;
        /// <summary>
        /// FeatureVO sets this for the children it creates. Otherwise it stays null, and IsEnabled
        /// skips the parent check.
        /// </summary>
        protected InstallableItemVO _parent;

        private string _actionText;

        private string _tooltip;

        private bool _requirementNotFulfilled;
        private string _requirementNotFulfilledText;

        public string Id
        {
            get { return _model.Id; }
        }

        public string DisplayName
        {
            get { return _model.DisplayName; }
        }

        public VELVAVIKInstallState RequestState
        {
            get { return _model.RequestState; }
            set
            {
                // Writing the state the model already has changes nothing and raises no
                // notification, so FeatureTree's handler does not run.
                if (_model.RequestState != value)
                {
                    _model.RequestState = value;
                    // The action text is updated before the notification, so handlers of the
                    // change already see the new text.
                    RefreshActionText();
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The checks run in order, and the first failing one decides. Example: with two
        /// requirements where only the second fails, the result is false and the second
        /// requirement's message is stored.
        /// </summary>
        public virtual bool IsEnabled
        {
            get
            {
                if (_model.IsAlwaysRequired)
                {
                    return false;
                }

                foreach (var requirement in _model.InstallRequirements)
                {
                    if (!requirement.IsFulfilled())
                    {
                        // Reading the getter records the failed requirement as a side effect. A
                        // binding that reads IsEnabled therefore also updates
                        // RequirementNotFulfilled and its text.
                        this.RequirementNotFulfilledText = requirement.Message;
                        this.RequirementNotFulfilled = true;
                        return false;
                    }
                }

                if (_model.CurrentState == VELVAVIKInstallState.Present)
                {
                    // An installed package that cannot be uninstalled is locked. Models that are
                    // not a Package skip this check.
                    var package = _model as Package;
                    if (package != null && !package.CanUninstall)
                    {
                        return false;
                    }
                }

                // The check is recursive, so a child is disabled when any ancestor is.
                if (_parent != null && !_parent.IsEnabled)
                {
                    return false;
                }

                return true;
            }
        }

        public string ActionText
        {
            get
            {
                return _actionText;
            }
            set
            {
                if (_actionText != value)
                {
                    _actionText = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool RequirementNotFulfilled
        {
            get
            {
                return _requirementNotFulfilled;
            }
            set
            {
                if (_requirementNotFulfilled != value)
                {
                    _requirementNotFulfilled = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string RequirementNotFulfilledText
        {
            get
            {
                return _requirementNotFulfilledText;
            }
            set
            {
                if (_requirementNotFulfilledText != value)
                {
                    _requirementNotFulfilledText = value;
                    RaisePropertyChanged();
                }
            }
        }

        public InstallableItemVO(InstallableItem model)
        {
            _model = model;
        }

        public void RaiseRequestStateChanged()
        {
            RaisePropertyChanged("RequestState");
        }

        public void RefreshActionText()
        {
            ActionText = GetActionText();
        }

        private string GetActionText()
        {
            // Example: an action whose display name is Install yields "(Install)". An empty or
            // missing name yields an empty string.
            var displayName = _model.ExecutionAction.GetDisplayAttributeName();
            if (string.IsNullOrEmpty(displayName))
            {
                return string.Empty;
            }

            return "(" + displayName + ")";
        }
    }

    public class MsiPackageVO : InstallableItemVO
    {

        public ObservableCollection<FeatureVO> Features { get; private set; } = new ObservableCollection<FeatureVO>();

        public MsiPackageVO(MsiPackage model)
            : base(model)
        {
        }

        public System.Collections.Generic.IEnumerable<FeatureVO> GetAllFeatures()
        {
            return Features.SelectMany(f => f.Flatten(f1 => f1.Features));
        }
    }

    public class PackageVO : InstallableItemVO
    {

        /// <summary>
        /// The cast succeeds because the constructor accepts only a Package. An installed package
        /// that cannot be uninstalled is locked before the base checks run.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                var model = (Package)_model;
                if (model.CurrentState == VELVAVIKInstallState.Present && !model.CanUninstall)
                {
                    return false;
                }
                return base.IsEnabled;
            }
        }

        public PackageVO(Package model)
            : base(model)
        {
        }
    }
}
