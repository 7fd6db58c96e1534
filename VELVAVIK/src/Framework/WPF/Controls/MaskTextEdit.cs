/*
 * Adjusts typing in masked TextEdit controls: Backspace and Delete at the edges of the mask, caret
 * placement after deletions, refusing a date or time separator typed into a segment that is still
 * empty, and putting the caret at the start when an empty editor is clicked. Each caller runs
 * HandlePreviewKeyDownBefore, then its base key handling, then HandlePreviewKeyDownAfter, passing
 * the two out values of the first call into the third. MaskTextEdit and MaskDateEdit both follow
 * that order. Separators are recognised by comparing display characters with the first character
 * of the mask culture's date and time separators.
 */
using DevExpress.Xpf.Editors;
using VELVAVIK.Framework.WPF.Helper;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace VELVAVIK.Framework.WPF.Controls
{
    public class MaskTextEdit : TextEdit
    {
        /// <summary>
        /// Defaults to false; when true, the after-step refuses a separator typed into an empty
        /// segment.
        /// </summary>
        public static readonly DependencyProperty DateTimeLiteralBehaviorProperty =
            DependencyProperty.Register("DateTimeLiteralBehavior",
                                        typeof(bool),
                                        typeof(MaskTextEdit),
                                        new PropertyMetadata(false));

        public MaskTextEdit()
        {
        }

        public bool DateTimeLiteralBehavior
        {
            get { return (bool)GetValue(DateTimeLiteralBehaviorProperty); }
            set { SetValue(DateTimeLiteralBehaviorProperty, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!MaskTextEditHelper.HandlePreviewKeyDownBefore(e.Key, this,
                                                                    out bool increaseCaretIndex,
                                                                    out int? newCaretIndex))
            {
                // False skips both base preview handling and the after-step for this key.
                return;
            }

            base.OnPreviewKeyDown(e);

            if (!MaskTextEditHelper.HandlePreviewKeyDownAfter(e.Key, this,
                                                                   dateTimeLiteralBehavior: DateTimeLiteralBehavior,
                                                                   increaseCaretIndex: increaseCaretIndex,
                                                                   newCaretIndex: newCaretIndex))
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            MaskTextEditHelper.HandlePreviewMouseDown(this);
        }
    }

    public static class MaskTextEditHelper
    {
        /// <summary>
        /// With no selection, Delete at caret 0 selects the first character and asks for caret 1,
        /// Delete at the end returns false, Backspace at 0 returns false, Backspace at 1 asks for
        /// caret 0, and Backspace further in asks to move the caret right after base runs. Any
        /// other key, or any selection, returns true with no request.
        /// </summary>
        public static bool HandlePreviewKeyDownBefore(Key key, TextEdit textEdit,
                                                      out bool increaseCaretIndex,
                                                      out int? newCaretIndex)
        {
            increaseCaretIndex = false;
            newCaretIndex = null;

            if (key == Key.Back || key == Key.Delete)
            {
                if (textEdit.SelectionLength == 0)
                {
                    if (key == Key.Delete)
                    {
                        if (textEdit.CaretIndex == 0)
                        {
                            //erasing first mask char is not allowed in DevExpress
                            textEdit.SelectionLength = 1;
                            newCaretIndex = 1;
                        }
                        else if (textEdit.DisplayText.Length == textEdit.CaretIndex)
                        {
                            // Delete at the end has nothing after the caret to remove, so the key
                            // is dropped.
                            return false;
                        }
                    }
                    else
                    {
                        if (textEdit.CaretIndex == 0)
                        {
                            return false;
                        }
                        else if (textEdit.CaretIndex == 1)
                        {
                            newCaretIndex = 0;
                        }
                        else
                        {
                            // If base then leaves a selection, the after-step moves the caret one
                            // place right and clears that selection.
                            increaseCaretIndex = true;
                        }
                    }
                }
            }

            return true;
        }

        public static bool HandlePreviewKeyDownAfter(Key key, TextEdit textEdit,
                                                     bool dateTimeLiteralBehavior,
                                                     bool increaseCaretIndex,
                                                     int? newCaretIndex)
        {
            // Without a mask there are no literals or placeholders to protect, so the key is
            // always accepted.
            if (string.IsNullOrEmpty(textEdit.Mask))
            {
                return true;
            }

            // Caret corrections apply only when base left a selection; otherwise the caret stays
            // where base put it.
            if ((newCaretIndex != null || increaseCaretIndex) && textEdit.SelectionLength > 0)
            {
                if (newCaretIndex != null)
                {
                    textEdit.CaretIndex = newCaretIndex.Value;
                }
                else if (increaseCaretIndex)
                {
                    textEdit.CaretIndex++;
                    textEdit.SelectionLength = 0;
                }
            }

            if (dateTimeLiteralBehavior)
            {
                //a date/time separator typed into a segment that is still empty is rejected
                var keyChar = KeyHelper.GetCharFromKey(key);
                // The forward search starts one past the caret and the backward search starts at
                // the caret, which together mark the segment containing the caret. Example with
                // mask "99/99/9999", culture separator '/', placeholder '_' and display
                // "__/__/____": caret 0, '/' typed; the forward search finds '/' at 2, the
                // backward search finds none so start is 0, "__" is all placeholder, and false is
                // returned.
                var literal = GetNextLiteral(textEdit, textEdit.CaretIndex + 1, forward: true, literalIndex: out int? literalIndex);
                if (literal != null && literal == keyChar)
                {
                    GetNextLiteral(textEdit, textEdit.CaretIndex, forward: false, literalIndex: out int? previousLiteralIndex);
                    var start = previousLiteralIndex != null ? previousLiteralIndex.Value + 1 : 0;
                    if (textEdit.DisplayText.Substring(start, literalIndex.Value - start).All(c => c == textEdit.MaskPlaceHolder))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static void HandlePreviewMouseDown(TextEdit textEdit)
        {
            if (string.IsNullOrEmpty(textEdit.Mask))
            {
                return;
            }

            if (string.IsNullOrEmpty(textEdit.Text))
            {
                // Deferred through the dispatcher so it runs after the current click has been
                // processed, leaving the caret at 0 instead of where the user clicked.
                textEdit.Dispatcher.BeginInvoke((System.Action)(() => { textEdit.SelectionStart = 0; }));
            }
        }

        /// <summary>
        /// Scans the display text from index in the given direction for the first date or time
        /// separator and returns it with its position, or null and a null position. Forward checks
        /// up to the last character; backward checks down to position 1, never position 0.
        /// </summary>
        private static char? GetNextLiteral(TextEdit textEdit, int index, bool forward, out int? literalIndex)
        {
            // With no MaskCulture set, the current culture's separators are used.
            var mc = textEdit.MaskCulture ?? System.Globalization.CultureInfo.CurrentCulture;
            var text = textEdit.DisplayText;
            while ((forward && index < text.Length) || (!forward && index > 0))
            {
                var ch = text[index];
                if (ch == mc.DateTimeFormat.DateSeparator.First() ||
                    ch == mc.DateTimeFormat.TimeSeparator.First())
                {
                    literalIndex = index;
                    return ch;
                }

                if (forward)
                {
                    index++;
                }
                else
                {
                    index--;
                }
            }
            literalIndex = null;
            return null;
        }
    }
}
