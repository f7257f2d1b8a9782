/*
 * A small rich-text editor for report texts: bold, italic, underline, alignment, indentation,
 * images and hyperlinks over a RichTextBox. The document is TextEditorDocument, or as XAML text
 * EditorDocument. The Enable* properties show or hide groups of the tool bar. An image or a
 * hyperlink is chosen in AddImageDialog or AddHyperlinkDialog (in an AddMediaDialogHost), gets a
 * new Tag as its key and is announced through ImageAdded or UriAdded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.Controls
{
    public partial class TextEditor : UserControl
    {
        /// <summary>
        /// Wraps a RichTextBox (_editor) whose document is exposed directly or as XAML text, with
        /// tool bar groups shown or hidden by the Enable properties. Each insert button opens a
        /// modal host holding a dialog. The host's close callback checks the result and the URI,
        /// builds an Image or a Hyperlink, gives it a new GUID string as Tag, inserts it at the
        /// caret and raises ImageAdded or UriAdded with that element. Any other close leaves the
        /// document unchanged and raises nothing.
        /// </summary>
        public event EventHandler<ReportItemAddedEventArgs> ImageAdded;
        public event EventHandler<ReportItemAddedEventArgs> UriAdded;

        public TextEditor()
        {
            InitializeComponent();
        }

        #region Properties

        public FlowDocument TextEditorDocument
        {
            get { return _editor.Document; }
            set { _editor.Document = value; }
        }

        /// <summary>
        /// The document as XAML text (a FlowDocument); an empty text gives an empty document.
        /// </summary>
        public string EditorDocument
        {
            get { return XamlWriter.Save(_editor.Document); }
            // A null or empty value gives a fresh FlowDocument. Otherwise Parse throws on
            // malformed XAML, and the cast throws when the root element is not a FlowDocument.
            set { _editor.Document = String.IsNullOrEmpty(value) ? new FlowDocument() : (FlowDocument)XamlReader.Parse(value); }
        }

        public bool EnableTextAlign
        {
            get { return _textAlignButtons.Visibility == Visibility.Visible; }
            // Collapsed rather than Hidden, so a switched-off group takes no tool bar space. The
            // getter reports true only for Visible.
            set { _textAlignButtons.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool EnableIndent
        {
            get { return _indentButtons.Visibility == Visibility.Visible; }
            set { _indentButtons.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool EnableImage
        {
            get { return _imageButton.Visibility == Visibility.Visible; }
            set { _imageButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool EnableHyperlink
        {
            get { return _hyperlinkButton.Visibility == Visibility.Visible; }
            set { _hyperlinkButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        #region Event Handlers

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            // The host is owned by the window that contains this editor. Show takes a callback
            // that runs when the dialog closes and receives the host.
            IModalDialogHost host = new AddMediaDialogHost(Window.GetWindow(this));
            host.Title = MIREVEXLocalizer.TranslateString("Insert Image");
            host.HostedContent = new AddImageDialog();
            host.Show(closed =>
            {
                var dialog = (AddImageDialog)closed.HostedContent;
                Uri uri;
                // Goes on only when DialogResult is exactly true (not false or null) and the typed
                // text parses as an absolute URI. A relative text such as "a.png" is rejected.
                if (closed.DialogResult != true || !Uri.TryCreate(dialog.Uri, UriKind.Absolute, out uri))
                    return;

                // Stretch.None draws the image at its own pixel size.
                var image = new Image { Source = new BitmapImage(uri), Tag = Guid.NewGuid().ToString(), ToolTip = dialog.AltText, Stretch = System.Windows.Media.Stretch.None };
                // Passing a position makes the container insert itself into the document there, so
                // it needs no variable.
                new InlineUIContainer(image, _editor.CaretPosition.GetInsertionPosition(LogicalDirection.Forward));
                if (ImageAdded != null)
                    ImageAdded(this, new ReportItemAddedEventArgs(image));
            });
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            IModalDialogHost host = new AddMediaDialogHost(Window.GetWindow(this));
            host.Title = MIREVEXLocalizer.TranslateString("Insert Hyperlink");
            // The current selection prefills the link text.
            host.HostedContent = new AddHyperlinkDialog { HyperlinkText = _editor.Selection.Text };
            host.Show(closed =>
            {
                var dialog = (AddHyperlinkDialog)closed.HostedContent;
                Uri uri;
                if (closed.DialogResult != true || !Uri.TryCreate(dialog.Uri, UriKind.Absolute, out uri))
                    return;

                // Emptying the selection first makes the new link replace any selected text, since
                // the link is inserted at the caret.
                _editor.Selection.Text = String.Empty;
                // When the link text is left empty, the URI string as typed is shown instead.
                string text = String.IsNullOrEmpty(dialog.HyperlinkText) ? dialog.Uri : dialog.HyperlinkText;
                var link = new Hyperlink(new Run(text), _editor.CaretPosition.GetInsertionPosition(LogicalDirection.Forward))
                {
                    NavigateUri = uri,
                    ToolTip = dialog.ToolTipText,
                    Tag = Guid.NewGuid().ToString()
                };
                if (UriAdded != null)
                    UriAdded(this, new ReportItemAddedEventArgs(link));
            });
        }

        #endregion
    }
}
