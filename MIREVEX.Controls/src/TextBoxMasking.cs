/*
 * Adds a regular-expression check to WPF TextBoxes through attached properties. Setting Mask
 * compiles the pattern into the read-only MaskExpression property and hooks the box's LostFocus
 * event. When focus leaves a non-empty box whose text fails the pattern, a message box shows
 * ErrorMessage under ErrorCaption, each passed through the localizer first. Setting Mask to null
 * clears both values and leaves the handler detached. The Get and Set pairs are the accessors XAML
 * uses for these attached properties, and each one rejects a null TextBox.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.Controls
{
    public static class TextBoxMasking
    {
        /// <summary>Called to fetch the current mask expression for the given TextBox.</summary>
        public static string GetMask(TextBox textBox)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            // The "as" cast yields null while Mask is unset, since the registered default is null.
            return textBox.GetValue(MaskProperty) as string;
        }

        /// <summary>Called to change the mask expression for the given TextBox.</summary>
        public static void SetMask(TextBox textBox, string mask)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            textBox.SetValue(MaskProperty, mask);
        }

        /// <summary>Called to fetch the current mask expression for the given TextBox.</summary>
        public static Regex GetMaskExpression(TextBox textBox)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            // Holds null until a non-null Mask has been set, and again after Mask is cleared.
            return textBox.GetValue(MaskExpressionProperty) as Regex;
        }

        /// <summary>Called to fetch the current error caption for the given TextBox.</summary>
        public static string GetErrorCaption(TextBox textBox)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            return textBox.GetValue(ErrorCaptionProperty) as string;
        }

        /// <summary>Called to change the error message box caption for the given TextBox.</summary>
        public static void SetErrorCaption(TextBox textBox, string errorCaption)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            textBox.SetValue(ErrorCaptionProperty, errorCaption);
        }

        /// <summary>Called to fetch the current error message for the given TextBox.</summary>
        public static string GetErrorMessage(TextBox textBox)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            return textBox.GetValue(ErrorMessageProperty) as string;
        }

        /// <summary>Called to change the error message for the given TextBox.</summary>
        public static void SetErrorMessage(TextBox textBox, string errorCaption)
        {
            if (textBox == null) throw new ArgumentNullException("textBox");

            textBox.SetValue(ErrorMessageProperty, errorCaption);
        }

        /// <summary>
        /// Static fields initialize in textual order, so this key must stay above
        /// MaskExpressionProperty, which reads it; placed below, the key would still be null there
        /// and type initialization would fail. Keeping the key private means only this class can
        /// write MaskExpression.
        /// </summary>
        private static readonly DependencyPropertyKey _maskExpressionPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("MaskExpression", typeof(Regex), typeof(TextBoxMasking), new FrameworkPropertyMetadata());
        /// <summary>
        /// Writes through the private key; the only caller passes the TextBox from OnMaskChanged.
        /// </summary>
        private static void SetMaskExpression(TextBox textBox, Regex regex)
        {
            textBox.SetValue(_maskExpressionPropertyKey, regex);
        }

        #region MaskProperty
        /// <summary>MaskProperty</summary><GroupingName>Mask</GroupingName>
        /// <COMRegister>False</COMRegister>
        /// <HideIntellisense>False</HideIntellisense>
        /// <Summary>MaskProperty is an attached property for TextBoxes.  If specified, MaskProperty defines the masking expression used to control allowed text.</Summary>
        /// <DevNotes>None</DevNotes>
        /// <EditorNotes>None</EditorNotes>
        /// <EditorComponent>RADTextBox</EditorComponent>
        /// <EditorComponentInstance>RADTextBox_MaskProperty</EditorComponentInstance>
        /// <PropDefault>null</PropDefault>
        /// <WriteProtected>False</WriteProtected>
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.RegisterAttached(
            "Mask",
            typeof(string),
            typeof(TextBoxMasking),
            new FrameworkPropertyMetadata(OnMaskChanged));
        private static void OnMaskChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = dependencyObject as TextBox;
            string mask = e.NewValue as string;

            // Removing first keeps at most one LostFocus subscription per box, even when Mask
            // changes many times; removing a handler that was never added does nothing.
            textBox.LostFocus -= new RoutedEventHandler(textBox_LostFocus);

            if (mask == null)
            {
                // A null mask turns validation off: both values go back to unset and the handler
                // removed above is not re-added.
                textBox.ClearValue(MaskProperty);
                textBox.ClearValue(_maskExpressionPropertyKey);
            }
            else
            {
                textBox.SetValue(MaskProperty, mask);
                // An invalid pattern makes the Regex constructor throw here, before the handler is
                // attached. With IgnorePatternWhitespace, unescaped spaces are dropped, so "^\d{3}
                // \d{4}$" accepts "5551234" and rejects "555 1234". IsMatch succeeds on a match
                // anywhere in the text, so an unanchored "\d+" accepts "ab1".
                SetMaskExpression(textBox, new Regex(mask, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace));

                textBox.LostFocus += new RoutedEventHandler(textBox_LostFocus);
            }
        }
        #endregion

        /// <summary>ErrorMessageProperty</summary><GroupingName>Mask</GroupingName>
        /// <COMRegister>False</COMRegister>
        /// <HideIntellisense>False</HideIntellisense>
        /// <Summary>ErrorMessageProperty is an attached property for TextBoxes.  If specified, ErrorMessageProperty defines the message text shown to the user if their input fails the Mask expression.</Summary>
        /// <DevNotes>None</DevNotes>
        /// <EditorNotes>None</EditorNotes>
        /// <EditorComponent>RADTextBox</EditorComponent>
        /// <EditorComponentInstance>RADTextBox_ErrorMessageProperty</EditorComponentInstance>
        /// <PropDefault>null</PropDefault>
        /// <WriteProtected>False</WriteProtected>
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.RegisterAttached(
            "ErrorMessage",
            typeof(string),
            typeof(TextBoxMasking));

        /// <summary>ErrorCaptionProperty</summary><GroupingName>Mask</GroupingName>
        /// <COMRegister>False</COMRegister>
        /// <HideIntellisense>False</HideIntellisense>
        /// <Summary>ErrorCaptionProperty is an attached property for TextBoxes.  If specified, ErrorCaptionProperty defines the message box title for the error message shown to the user if their input fails the Mask expression.</Summary>
        /// <DevNotes>None</DevNotes>
        /// <EditorNotes>None</EditorNotes>
        /// <EditorComponent>RADTextBox</EditorComponent>
        /// <EditorComponentInstance>RADTextBox_ErrorCaptionProperty</EditorComponentInstance>
        /// <PropDefault>null</PropDefault>
        /// <WriteProtected>False</WriteProtected>
        public static readonly DependencyProperty ErrorCaptionProperty =
            DependencyProperty.RegisterAttached(
            "ErrorCaption",
            typeof(string),
            typeof(TextBoxMasking));

        /// <summary>MaskExpressionProperty</summary><GroupingName>Mask</GroupingName>
        /// <COMRegister>False</COMRegister>
        /// <HideIntellisense>False</HideIntellisense>
        /// <Summary>MaskExpressionProperty is a read-only attached property for TextBoxes.  It holds the compiled regular expression built from the Mask property.</Summary>
        /// <DevNotes>None</DevNotes>
        /// <EditorNotes>None</EditorNotes>
        /// <EditorComponent>RADTextBox</EditorComponent>
        /// <EditorComponentInstance>RADTextBox_MaskExpressionProperty</EditorComponentInstance>
        /// <PropDefault>null</PropDefault>
        /// <WriteProtected>True</WriteProtected>
        public static readonly DependencyProperty MaskExpressionProperty = _maskExpressionPropertyKey.DependencyProperty;

        /// <summary>Handles losing focus when mask is defined and input fails match rules</summary>
        private static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            Regex maskRegex = GetMaskExpression(textBox);

            // Empty text is never reported, so a blank box passes every mask.
            if (maskRegex == null || string.IsNullOrEmpty(textBox.Text)) return;

            // Only informs the user: the text is kept and focus is not moved back to the box.
            if (!maskRegex.IsMatch(textBox.Text))
                QMessageBox.Show(MIREVEXLocalizer.TranslateString(GetErrorMessage(textBox)),
                    MIREVEXLocalizer.TranslateString(GetErrorCaption(textBox)), QMessageBoxButton.OK, QMessageBoxImage.Error, null);
        }
    }
}
