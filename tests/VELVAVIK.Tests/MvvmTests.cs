/*
 * Checks the MVVM framework with xUnit: button identifiers whose variants compare equal to their
 * base button, disposal and extension rules of ViewModelBase, message boxes answered through the
 * showing event, duplicate handling in ViewModelStore, and the saving status that
 * StatusBarContainerExtension writes back. Each test builds its own view models, store or
 * container.
 */
using System;
using System.Threading.Tasks;
using VELVAVIK.Framework.MVVM;
using VELVAVIK.Framework.WPF.Controls;
using Xunit;

namespace VELVAVIK.Tests
{
    public class ButtonIdentifierTests
    {
        [Fact]
        public void Variants_EqualTheirOriginButton()
        {
            // Variants such as Ok_Default compare equal to their base button and, in the next
            // line, hash alike, so a variant and its base find the same dictionary entry.
            Assert.True(ButtonIdentifier.Ok_Default == ButtonIdentifier.Ok);
            Assert.Equal(ButtonIdentifier.Ok.GetHashCode(), ButtonIdentifier.Ok_Default_DefaultCancel.GetHashCode());
            Assert.True(ButtonIdentifier.Yes.WithDisplayText("_Gern") == ButtonIdentifier.Yes);
            Assert.True(ButtonIdentifier.Yes != ButtonIdentifier.No);
            // The cast gives the left side the ButtonIdentifier type, so the comparison goes
            // through that type's == and must cope with null on both sides, and on one side in the
            // next line.
            Assert.True((ButtonIdentifier)null == null);
            Assert.False(ButtonIdentifier.Ok == null);
            // Two buttons created from the same text stay unequal, so equality does not follow the
            // text.
            Assert.NotEqual(ButtonIdentifier.Create("_X"), ButtonIdentifier.Create("_X"));
        }
    }

    public class ViewModelBaseTests
    {
        private class TestViewModel : ViewModelBase
        {
        }

        private class Extension : IViewModelExtension, IDisposable
        {
            public bool IsDisposed { get; private set; }

            public void Dispose()
            {
                IsDisposed = true;
            }
        }

        [Fact]
        public void Dispose_DisposesExtensionsAndStoredViewModels()
        {
            var viewModel = new TestViewModel();
            // The returned extension is kept so that its IsDisposed can be checked after the owner
            // is disposed.
            var extension = ((IViewModelForVMX)viewModel).AddViewModelExtension(new Extension());
            var stored = new TestViewModel();
            viewModel.ViewModelStore.AddViewModel(stored);
            var disposing = false;
            ((IViewModel)viewModel).Disposing += (s, e) => disposing = true;

            viewModel.Dispose();

            Assert.True(disposing);
            Assert.True(extension.IsDisposed);
            Assert.True(stored.IsDisposed);
            Assert.True(viewModel.IsDisposed);
        }

        [Fact]
        public void AddViewModelExtension_RejectsASecondOfTheSameType()
        {
            IViewModelForVMX viewModel = new TestViewModel();
            var first = viewModel.AddViewModelExtension(new Extension());

            Assert.Throws<ArgumentException>(() => viewModel.AddViewModelExtension(new Extension()));
            // With preventAddingToTypeMapping set, a second instance of the same type is accepted
            // without an exception, and the lookup below still yields the first one.
            viewModel.AddViewModelExtension(new Extension(), preventAddingToTypeMapping: true);

            Assert.Same(first, viewModel.GetViewModelExtension<Extension>());
        }

        [Fact]
        public void ShowMessageBox_ReturnsThePressedButton()
        {
            // The showing handler plays the user's part by pressing No on the message box view
            // model, so ShowMessageBox gets its answer without a window.
            var owner = new TestViewModel();
            ((IViewModel)owner).DialogOrWindowShowing += args =>
                ((DefaultMessageBoxViewModel)args.ViewModel).ButtonCommand.Execute(ButtonIdentifier.No);

            var result = owner.ShowMessageBox<DefaultMessageBoxViewModel>("Weiter?", "Frage", ButtonIdentifier.Yes_Default, ButtonIdentifier.No);

            Assert.Equal(ButtonIdentifier.No, result);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MessageBox_ClosedByTheUser_IsCancelledOnlyWithACancelButton(bool withCancelButton)
        {
            var messageBox = new DefaultMessageBoxViewModel();
            messageBox.SetEnvironment("Text", "Titel", null, withCancelButton
                ? new[] { ButtonIdentifier.Ok, ButtonIdentifier.Cancel_DefaultCancel }
                : new[] { ButtonIdentifier.Yes, ButtonIdentifier.No });
            var closing = new ViewClosingEventArgs(null);

            messageBox.UserWindowClosingCommand.Execute(closing);

            // Without a cancel button, closing is refused and no result is set. With one, closing
            // goes ahead and the result equals Cancel, matching the Cancel_DefaultCancel variant
            // that was offered.
            Assert.Equal(!withCancelButton, closing.Cancel);
            Assert.Equal(withCancelButton ? ButtonIdentifier.Cancel : null, messageBox.GetResult());
        }
    }

    public class ViewModelStoreTests
    {
        private class TestViewModel : ViewModelBase
        {
            public string Name { get; set; }
        }

        [Fact]
        public void FindViewModel_FiltersByTypeAndCondition()
        {
            var store = new ViewModelStore();
            var a = new TestViewModel { Name = "a" };
            store.AddViewModel(a);
            // Adding the same view model again leaves a single entry, so the count below is 2, not
            // 3.
            store.AddViewModel(a);
            store.AddViewModel(new TestViewModel { Name = "b" });

            Assert.Equal(2, store.GetAllViewModels<TestViewModel>().Count);
            Assert.Equal(new[] { a }, store.FindViewModel<TestViewModel>(vm => vm.Name == "a"));
        }
    }

    public class StatusBarContainerExtensionTests
    {
        /// <summary>
        /// Plain auto-properties let the test read back what the extension writes, and the
        /// constructor hands the container to its own extension.
        /// </summary>
        private class Container : IStatusBarContainer
        {
            public Container()
            {
                StatusBarContainerExtension = new StatusBarContainerExtension(this);
            }

            public SavingStatusVisualization SavingStatus { get; set; }
            public string SavingStatusValidationMessages { get; set; }
            public bool ShowLoadingVisualization { get; set; }
            public string LoadingVisualizationToolTip { get; set; }
            public bool ShowStatusBar { get; set; }
            public StatusBarContainerExtension StatusBarContainerExtension { get; }
        }

        [Fact]
        public async Task ShowSavingVisualization_SaveStartedWhileSavedIsShown_KeepsSaving()
        {
            var container = new Container();
            var first = new TaskCompletionSource<Tuple<SavingResult, string>>();
            container.StatusBarContainerExtension.ShowSavingVisualization(first);
            first.SetResult(Tuple.Create(SavingResult.Saved, (string)null));

            // The second save is never completed. Even after four seconds, the status is expected
            // still to read Saving, whatever the finished first save set up.
            container.StatusBarContainerExtension.ShowSavingVisualization(new TaskCompletionSource<Tuple<SavingResult, string>>());
            await Task.Delay(4000);

            Assert.Equal(SavingStatusVisualization.Saving, container.SavingStatus);
        }
    }
}
