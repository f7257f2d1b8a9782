/*
 * Restricts a TextBox to text that parses as an int, or as a finite double when IsInteger is
 * false. Typed characters are checked against the text they would produce. Pasted data is checked
 * as a whole and against the text it would produce, dropped data as a whole, and any value assigned
 * to Text is coerced, so all three entry paths share IsTextValid. IsInteger defaults to true.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MIREVEX.Controls
{
    public class NumericTextBox : TextBox
    {
        public static readonly DependencyProperty IsIntegerProperty;

        static NumericTextBox()
        {
            IsIntegerProperty =
                DependencyProperty.Register("IsInteger",
                typeof(Boolean),
                typeof(NumericTextBox),
                new UIPropertyMetadata(true, (sender, e) =>
                {
                    NumericTextBox tb = (NumericTextBox)sender;
                    tb.IsInteger = (Boolean)e.NewValue;
                }));

            // An invalid paste, or one that would leave invalid text at the caret, is not cancelled
            // but has its data swapped for empty text, so the paste goes ahead and inserts nothing.
            EventManager.RegisterClassHandler(typeof(NumericTextBox),
                DataObject.PastingEvent,
                new DataObjectPastingEventHandler((sender, e) =>
                {
                    NumericTextBox tb = (NumericTextBox)sender;
                    if (!IsDataValid(tb, e.DataObject) ||
                        !IsTextValid(tb.ProposedText((string)e.DataObject.GetData(DataFormats.Text)), tb.IsInteger))
                    {
                        DataObject data = new DataObject();
                        data.SetText(String.Empty);
                        e.DataObject = data;
                        e.Handled = false;
                    }
                }));

            TextBox.TextProperty.OverrideMetadata(
                typeof(NumericTextBox),
                new FrameworkPropertyMetadata(null,
                    new CoerceValueCallback((element, baseValue) =>
                    {
                        // Empty or whitespace-only text is also invalid, so clearing the box or
                        // assigning empty text coerces Text to null.
                        if (!IsTextValid(baseValue as string, ((NumericTextBox)element).IsInteger))
                        {
                            return null;
                        }

                        return baseValue;
                    })));
        }

        public Boolean IsInteger
        {
            get { return (Boolean)GetValue(NumericTextBox.IsIntegerProperty); }
            set { SetValue(NumericTextBox.IsIntegerProperty, value); }
        }

        private static Boolean IsDataValid(NumericTextBox tb, IDataObject data)
        {
            Boolean isValid = false;

            // Null data, or data with no text format (GetData gives no string), counts as invalid.
            if (data != null)
            {
                string text = data.GetData(DataFormats.Text) as string;
                isValid = NumericTextBox.IsTextValid(text, tb.IsInteger);
            }

            return isValid;
        }

        private static Boolean IsTextValid(String text, Boolean treatAsInteger)
        {
            Boolean isValid = false;

            // Parsing uses the current culture. With IsInteger, 42 and -7 pass but 1.5 fails;
            // otherwise 1.5 passes, while the culture's infinity and NaN symbols parse but are
            // rejected below. A lone minus sign fails both parses.
            if (!String.IsNullOrEmpty(text == null ? null : text.Trim()))
            {
                if (treatAsInteger)
                {
                    int number = 0;
                    isValid = int.TryParse(text, out number);
                }
                else
                {
                    double number = double.NaN;

                    if ((double.TryParse(text, out number) && (!double.IsNaN(number))) && (!double.IsInfinity(number)))
                    {
                        isValid = true;
                    }
                }
            }

            return isValid;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // A drop carrying invalid data is marked handled before the base TextBox sees it.
            e.Handled = !NumericTextBox.IsDataValid(this, e.Data);

            base.OnDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (!NumericTextBox.IsDataValid(this, e.Data))
            {
                e.Handled = true;
                // None shows the no-drop cursor while invalid data is dragged over the box.
                e.Effects = DragDropEffects.None;
            }

            base.OnDragOver(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string proposedText = this.ProposedText(e.Text);
            // A keystroke whose resulting text from ProposedText would be invalid is marked
            // handled, so it is not inserted.
            e.Handled = !IsTextValid(proposedText, this.IsInteger);
        }
    }
}
