/*
 * Base view model for a wizard. It holds the list of pages and the page currently shown, as plain
 * auto-properties that derived classes may override.
 */
using VELVAVIK.Framework.MVVM;
using System.Collections.ObjectModel;

namespace VELVAVIK.Setup.Bootstrapper.Core.UI
{
    public abstract class WizardViewModelBase : ViewModelBase
    {
        #region Eigenschaften

        public virtual ObservableCollection<WizardPageViewModelBase> Pages { get; protected set; }
        
        public virtual WizardPageViewModelBase SelectedPage { get; set; }

        #endregion
    }
}
