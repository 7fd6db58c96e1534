/*
 * Edit strategy for VELVAVIKComboBoxEdit that asks the editor's OnPreviewSelectedItemChanging
 * before a popup choice, a user change of the edit value or a spin step is applied, and skips the
 * base behavior when the answer is false. The answer is cached until the dispatcher reaches
 * ContextIdle, so hooks reached before then reuse it instead of asking again.
 */
using System.Windows.Controls;
using System;
using System.Windows.Threading;
using DevExpress.Xpf.Editors.EditStrategy;
using DevExpress.Xpf.Grid;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class VELVAVIKComboBoxEditStrategy : ComboBoxEditStrategy
    {
        /// <summary>
        /// Null means no cached answer.
        /// </summary>
        private bool? _previewSelectedItemChangingResult;

        public VELVAVIKComboBoxEditStrategy(VELVAVIKComboBoxEdit editor)
            : base(editor)
        {
        }

        protected VELVAVIKComboBoxEdit Editor
        {
            get { return (VELVAVIKComboBoxEdit)base.Editor; }
        }

        protected override void AcceptPopupValueInternal(object editValue)
        {
            object item = Editor.GetItemByKeyValue(editValue);
            if (CallPreviewSelectedItemChanging(item))
            {
                base.AcceptPopupValueInternal(editValue);
            }
        }

        public override void EditValueChanged(object oldValue, object newValue)
        {
            object item = Editor.GetItemByKeyValue(newValue);
            // When UserEvents.HasUserChanged(Editor) is false, the change is applied without
            // asking.
            if (!UserEvents.HasUserChanged(Editor) || CallPreviewSelectedItemChanging(item))
            {
                base.EditValueChanged(oldValue, newValue);
            }
        }

        protected override bool SpinDown()
        {
            int nextSelectedIndex = Editor.SelectedIndex + 1;
            // Past the last item the base handles the step without asking: with 5 items and index
            // 4 selected, 5 ≥ 5 goes to base.
            if (nextSelectedIndex >= ItemsProvider.GetCount(CurrentDataViewHandle))
            {
                return base.SpinDown();
            }
            else
            {
                object nextItem = ItemsProvider.GetItemByControllerIndex(nextSelectedIndex, ItemsProvider.CurrentDataViewHandle);
                // On a veto it returns true without calling base, so the selection stays.
                return CallPreviewSelectedItemChanging(nextItem) ? base.SpinDown() : true;
            }
        }

        protected override bool SpinUp()
        {
            int previousSelectedIndex = Editor.SelectedIndex - 1;
            // At index 0 (giving -1) or with an empty list the base handles the step without
            // asking.
            if (previousSelectedIndex < 0 || ItemsProvider.GetCount(CurrentDataViewHandle) <= 0)
            {
                return base.SpinUp();
            }
            else
            {
                object previousItem = ItemsProvider.GetItemByControllerIndex(previousSelectedIndex, ItemsProvider.CurrentDataViewHandle);
                return CallPreviewSelectedItemChanging(previousItem) ? base.SpinUp() : true;
            }
        }

        private bool CallPreviewSelectedItemChanging(object newItem)
        {
            // Reuses a cached answer; otherwise asks the editor, caches the result and queues its
            // clearing at ContextIdle.
            bool result = _previewSelectedItemChangingResult.GetValueOrDefault();
            if (!_previewSelectedItemChangingResult.HasValue)
            {
                _previewSelectedItemChangingResult = Editor.OnPreviewSelectedItemChanging(newItem);
                result = _previewSelectedItemChangingResult.Value;
                Editor.Dispatcher.BeginInvoke(new Action(() => _previewSelectedItemChangingResult = null), DispatcherPriority.ContextIdle);
            }

            return result;
        }
    }
}
