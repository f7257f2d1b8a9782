/*
 * Backs a WPF report customization panel where the user edits and stores cover pages, header and
 * footer text, image justification, watermark, logo and header/footer images, and finds the images
 * and hyperlinks inside a rich-text editor. On construction it fills combo boxes and editors from
 * Properties.Settings.Default, where cover pages are kept as "name;document" strings and turned
 * into a name-to-XAML dictionary. When the control loads, it walks the editor's FlowDocument to
 * index tagged images and hyperlinks, and the editor's added events extend those indexes
 * afterwards. Choosing an indexed entry walks the document again to scroll its paragraph into
 * view. On unload, the cover pages and header/footer choices are written back and the settings are
 * saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Security;
using MIREVEX.Localizer;
using MIREVEX.Controls;
using MIREVEX.CommonClasses;

// Diagnostics Namespace
using BralaNex.Diagnostics;

namespace MIREVEX.ReportManager
{
  public partial class ReportCustomizationsDialog : System.Windows.Controls.UserControl
  {
    private static readonly ExTraceSwitch trace = new ExTraceSwitch("ReportManagerTraceSwitch", "MIREVEX.ReportManager Traces.");

    /// <summary>
    /// FontSizes, ReportImages, ReportUri and DateFormat are dependency properties, so XAML can
    /// bind to them. They are registered without metadata, so each reads null until code sets it;
    /// ReportImages, ReportUri and DateFormat are first set in UserControl_Loaded.
    /// </summary>
    public static readonly DependencyProperty FontSizesProperty =
      DependencyProperty.Register("FontSizes", typeof(List<string>), typeof(ReportCustomizationsDialog));

    public static readonly DependencyProperty ReportImagesProperty =
      DependencyProperty.Register("ReportImages", typeof(Dictionary<string, string>), typeof(ReportCustomizationsDialog));

    public static readonly DependencyProperty ReportUriProperty =
      DependencyProperty.Register("ReportUri", typeof(Dictionary<string, string>), typeof(ReportCustomizationsDialog));

    public static readonly DependencyProperty DateFormatProperty =
      DependencyProperty.Register("DateFormat", typeof(Dictionary<string, string>), typeof(ReportCustomizationsDialog));

    /// <summary>
    /// A standard file dialog filter: description and pattern pairs separated by '|', giving four
    /// image types with one extension each.
    /// </summary>
    private const string IMG_FILTER = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|GIF (*.gif)|*.gif|BMP (*.bmp)|*.bmp";

    public ReportCustomizationsDialog()
    {
      InitializeComponent();
      // Initialize runs after InitializeComponent because it writes to named controls such as
      // cbSavedCoverPages, tbHeader and txtEditor, which exist only once the XAML has been loaded.
      Initialize();
    }

    /// <summary>
    /// Maps each cover page name to its FlowDocument XAML and is the ItemsSource of
    /// cbSavedCoverPages. It is a plain property with no change notification, so edits to the
    /// dictionary appear only after Items.Refresh; UnloadCoverPageSettings writes it back to the
    /// settings.
    /// </summary>
    public Dictionary<string, string> CoverPagesSaved
    {
      get;
      set;
    }

    /// <summary>
    /// An id-to-path map in the same "key;value" form as the cover pages; LoadReportMedia builds
    /// such a map and UnloadReportMediaSettings writes one back.
    /// </summary>
    public Dictionary<string, string> ReportMedia
    {
      get;
      set;
    }

    public List<string> FontSizes
    {
      get { return (List<string>)GetValue(FontSizesProperty); }
      set { SetValue(FontSizesProperty, value); }
    }

    public Dictionary<string, string> ReportImages
    {
      get { return (Dictionary<string, string>)GetValue(ReportImagesProperty); }
      set { SetValue(ReportImagesProperty, value); }
    }

    public Dictionary<string, string> ReportUri
    {
      get { return (Dictionary<string, string>)GetValue(ReportUriProperty); }
      set { SetValue(ReportUriProperty, value); }
    }

    public Dictionary<string, string> DateFormat
    {
      get { return (Dictionary<string, string>)GetValue(DateFormatProperty); }
      set { SetValue(DateFormatProperty, value); }
    }

    private void Initialize()
    {
      // Load data to controls
      CoverPagesSaved = LoadCoverPageSettings();
      cbSavedCoverPages.ItemsSource = CoverPagesSaved;
      // The date formats are given to cbDateFormats before the saved cover page index is restored,
      // because changing cbSavedCoverPages' selection runs cbSavedCoverPages_SelectionChanged,
      // whose [Date] replacement reads cbDateFormats.
      cbDateFormats.ItemsSource = LoadDateFormats();
      // Restores the last chosen cover page by index into cbSavedCoverPages' items, converting the
      // stored setting with Convert.ToInt32.
      cbSavedCoverPages.SelectedIndex = Convert.ToInt32(Properties.Settings.Default.LastSelectedCoverPageIndex);

      // GUI refresh
      FontSizes = LoadFontSizes();
      cbFontSize.ItemsSource = FontSizes;

      // Header and footer customization
      tbHeader.EnableTextAlign = false;
      // Alignment, indent, image and hyperlink tools are turned off in the header and footer
      // editors. Header and footer images are picked instead through btnBrowseHeaderImage_Click
      // and btnBrowseFooterImage_Click and placed by the right-justify radio buttons.
      tbHeader.EnableIndent = false;
      tbHeader.EnableImage = false;
      tbHeader.EnableHyperlink = false;

      tbFooter.EnableTextAlign = false;
      tbFooter.EnableIndent = false;
      tbFooter.EnableImage = false;
      tbFooter.EnableHyperlink = false;
      tbHeader.EditorDocument = Properties.Settings.Default.HeaderText;
      tbFooter.EditorDocument = Properties.Settings.Default.FooterText;
      // Only the Right case is set explicitly; any other Justification value leaves the right
      // radio button unchecked, and UserControl_Unloaded maps unchecked back to Left.
      rbHeaderRight.IsChecked = Properties.Settings.Default.HeaderImageJustify == Justification.Right;
      rbFooterRight.IsChecked = Properties.Settings.Default.FooterImageJustify == Justification.Right;

      // Image & URI customization
      txtEditor.ImageAdded += new EventHandler<ReportItemAddedEventArgs>(txtEditor_ImageAdded);
      // These handlers add each new image or hyperlink straight to ReportImages and ReportUri, so
      // the indexes built in UserControl_Loaded stay current without the document being scanned
      // again.
      txtEditor.UriAdded += new EventHandler<ReportItemAddedEventArgs>(txtEditor_UriAdded);
    }

    /// <summary>
    /// Cover Page Customization
    /// </summary>
    private Dictionary<string, string> LoadCoverPageSettings()
    {
      Dictionary<string, string> coverPagesSaved = new Dictionary<string, string>();
      // With no stored list, one localized sample cover page is created in the settings, as
      // "name;FlowDocument XAML" in the same form the loop below parses.
      if (Properties.Settings.Default.CoverPagesSaved == null)
      {
        Properties.Settings.Default.CoverPagesSaved = new System.Collections.Specialized.StringCollection();
        string sampleCoverPage = MIREVEXLocalizer.TranslateString("Cover Page One") + ";<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Paragraph>" + MIREVEXLocalizer.TranslateString("Cover Page One.") + "</Paragraph></FlowDocument>";
        Properties.Settings.Default.CoverPagesSaved.Add(sampleCoverPage);
      }

      foreach (string checkList in Properties.Settings.Default.CoverPagesSaved)
      {
        // Splitting with a count of 2 cuts only at the first ';', so the XAML may contain
        // semicolons but the name may not. Example: "Plain;<FlowDocument>a;b</FlowDocument>" gives
        // key "Plain" and value "<FlowDocument>a;b</FlowDocument>". An entry with no ';' gives a
        // one-element array, and reading index 1 throws.
        String[] arrCoverPage = checkList.Split(new char[] { ';' }, 2);
        // Dictionary.Add throws ArgumentException when two stored entries share a name, so names
        // in the setting must be unique.
        coverPagesSaved.Add(arrCoverPage[0], arrCoverPage[1]);
      }

      return coverPagesSaved;
    }
    /// <summary>
    /// /Report URI Customization
    /// </summary>
    private Dictionary<string, string> LoadReportUri()
    {
      Dictionary<string, string> uriList = new Dictionary<string, string>();
      // Collects tag-to-URI pairs for the tagged hyperlinks in the editor document. The result
      // backs ReportUri, whose keys cbUri_SelectionChanged looks up.
      LocateUris(this.txtEditor.TextEditorDocument.Blocks, ref uriList);
      return uriList;
    }

    /// <summary>
    /// Recursive walk whose shape the other three Locate methods share. Paragraphs are searched for
    /// matching inlines, while sections and every table cell are recursed into; any other block
    /// type, such as a list or BlockUIContainer, is skipped. Only a paragraph's direct inlines are
    /// checked, so a hyperlink nested inside a Span or Bold is not found. The dictionary is filled
    /// in place, and a repeated tag makes Add throw.
    /// </summary>
    private void LocateUris(BlockCollection blocks, ref Dictionary<string, string> uriList)
    {
      foreach (Block blockItem in blocks)
      {
        if (blockItem is Paragraph)
        {
          foreach (Inline item in (blockItem as Paragraph).Inlines)
          {
            if (item is Hyperlink)
            {
              Hyperlink uri = (Hyperlink)item;
              // The key is the hyperlink's Tag as a string and the value is its NavigateUri as an
              // absolute URI string.
              uriList.Add(uri.Tag.ToString(), uri.NavigateUri.AbsoluteUri);
            }
          }
          continue;
        }
        if (blockItem is Section)
        {
          LocateUris(((Section)blockItem).Blocks, ref uriList);
          continue;
        }
        if (blockItem is Table)
        {
          foreach (TableRowGroup rowGroup in ((Table)blockItem).RowGroups)
          {
            foreach (TableRow row in rowGroup.Rows)
            {
              foreach (TableCell cell in row.Cells)
              {
                LocateUris(cell.Blocks, ref uriList);
              }
            }
          }
          continue;
        }
      }
    }

    /// <summary>
    /// Same walk as LocateUris, but it maps each hyperlink tag to the paragraph that holds it, so
    /// cbUri_SelectionChanged can scroll that paragraph into view.
    /// </summary>
    private void LocateUriBlocks(BlockCollection blocks, ref Dictionary<string, Block> uriBlockList)
    {
      foreach (Block blockItem in blocks)
      {
        if (blockItem is Paragraph)
        {
          foreach (Inline item in (blockItem as Paragraph).Inlines)
          {
            if (item is Hyperlink)
            {
              Hyperlink uri = (Hyperlink)item;
              // The key is built the same way as in LocateUris, so a tag taken from ReportUri
              // finds its paragraph here.
              uriBlockList.Add(uri.Tag.ToString(), blockItem);
            }
          }
          continue;
        }
        if (blockItem is Section)
        {
          LocateUriBlocks(((Section)blockItem).Blocks, ref uriBlockList);
          continue;
        }
        if (blockItem is Table)
        {
          foreach (TableRowGroup rowGroup in ((Table)blockItem).RowGroups)
          {
            foreach (TableRow row in rowGroup.Rows)
            {
              foreach (TableCell cell in row.Cells)
              {
                LocateUriBlocks(cell.Blocks, ref uriBlockList);
              }
            }
          }
          continue;
        }
      }
    }

    /// <summary>
    /// Report Images Customization
    /// </summary>
    private Dictionary<string, string> LoadReportImages()
    {
      Dictionary<string, string> imageList = new Dictionary<string, string>();
      // Indexes the tagged images in the editor for ReportImages and cbImages, walking the same
      // block types as LocateUris.
      LocateImages(this.txtEditor.TextEditorDocument.Blocks, ref imageList);
      return imageList;
    }

    private void LocateImages(BlockCollection blocks, ref Dictionary<string, string> imageList)
    {
      foreach (Block blockItem in blocks)
      {
        if (blockItem is Paragraph)
        {
          foreach (Inline item in (blockItem as Paragraph).Inlines)
          {
            // An image is counted only when it sits in an InlineUIContainer directly inside a
            // paragraph and has a non-null Tag; untagged images are left out of the index.
            if (item is InlineUIContainer && ((InlineUIContainer)item).Child is Image && ((Image)((InlineUIContainer)item).Child).Tag != null)
            {
              // The Source is cast to BitmapImage, so images are expected to be built from a URI.
              // AbsolutePath gives the escaped path part; for example, a file URI for C:\img\a
              // b.png yields "/C:/img/a%20b.png".
              BitmapImage bi = (BitmapImage)((Image)((InlineUIContainer)item).Child).Source;
              imageList.Add(((Image)((InlineUIContainer)item).Child).Tag.ToString(), bi.UriSource.AbsolutePath);
            }
          }
          continue;
        }
        if (blockItem is Section)
        {
          LocateImages(((Section)blockItem).Blocks, ref imageList);
          continue;
        }
        if (blockItem is Table)
        {
          foreach (TableRowGroup rowGroup in ((Table)blockItem).RowGroups)
          {
            foreach (TableRow row in rowGroup.Rows)
            {
              foreach (TableCell cell in row.Cells)
              {
                LocateImages(cell.Blocks, ref imageList);
              }
            }
          }
          continue;
        }
      }
    }

    /// <summary>
    /// Uses the same tests as LocateImages, but maps each image tag to its containing paragraph for
    /// cbImages_SelectionChanged.
    /// </summary>
    private void LocateImageBlocks(BlockCollection blocks, ref Dictionary<string, Block> imageBlockList)
    {
      foreach (Block blockItem in blocks)
      {
        if (blockItem is Paragraph)
        {
          foreach (Inline item in (blockItem as Paragraph).Inlines)
          {
            if (item is InlineUIContainer && ((InlineUIContainer)item).Child is Image && ((Image)((InlineUIContainer)item).Child).Tag != null)
            {
              BitmapImage bi = (BitmapImage)((Image)((InlineUIContainer)item).Child).Source;
              imageBlockList.Add(((Image)((InlineUIContainer)item).Child).Tag.ToString(), blockItem);
            }
          }
          continue;
        }
        if (blockItem is Section)
        {
          LocateImageBlocks(((Section)blockItem).Blocks, ref imageBlockList);
          continue;
        }
        if (blockItem is Table)
        {
          foreach (TableRowGroup rowGroup in ((Table)blockItem).RowGroups)
          {
            foreach (TableRow row in rowGroup.Rows)
            {
              foreach (TableCell cell in row.Cells)
              {
                LocateImageBlocks(cell.Blocks, ref imageBlockList);
              }
            }
          }
          continue;
        }
      }
    }

    /// <summary>
    /// Date Format Customization
    /// </summary>
    private Dictionary<string, string> LoadDateFormats()
    {
      Dictionary<string, string> dateFormats = new Dictionary<string, string>();
      // Each key is a standard .NET date format specifier: "m" is month/day, "d" short date, "g"
      // short date and time, "D" long date, "f" full date with short time and "R" RFC1123. Each
      // value is the example text DateFormatChoice gives for that specifier, which
      // ReplaceUserSettingsMarkers inserts for [Date].
      DateFormatChoice ddm = new DateFormatChoice("m");
      DateFormatChoice dsd = new DateFormatChoice("d");
      DateFormatChoice dsdt = new DateFormatChoice("g");
      DateFormatChoice dld = new DateFormatChoice("D");
      DateFormatChoice dldt = new DateFormatChoice("f");
      DateFormatChoice dldts = new DateFormatChoice("R");

      dateFormats.Add("m", ddm.CurrentDateExample);
      dateFormats.Add("d", dsd.CurrentDateExample);
      dateFormats.Add("g", dsdt.CurrentDateExample);
      dateFormats.Add("D", dld.CurrentDateExample);
      dateFormats.Add("f", dldt.CurrentDateExample);
      dateFormats.Add("R", dldts.CurrentDateExample);

      return dateFormats;
    }

    /// <summary>
    /// Report Media Customization
    /// </summary>
    private Dictionary<string, string> LoadReportMedia()
    {
      // Builds an id-to-path map from the ReportMedia setting, parsing each entry like a cover
      // page: the string is split at its first ';' into key and value.
      Dictionary<string, string> reportMedia = new Dictionary<string, string>();
      if (Properties.Settings.Default.ReportMedia == null)
      {
        Properties.Settings.Default.ReportMedia.Add("id_0001;D:\\Program Files\\NetBeans 6.5\\mobility8\\WTK2.5.2\\wtklib\\media\\startup.mpg");
      }

      foreach (string checkList in Properties.Settings.Default.ReportMedia)
      {
        String[] arrReportMedia = checkList.Split(new char[] { ';' }, 2);
        reportMedia.Add(arrReportMedia[0], arrReportMedia[1]);
      }

      return reportMedia;
    }

    private List<string> LoadFontSizes()
    {
      // The sizes are kept as strings because they feed cbFontSize directly as display items.
      List<string> fontSizes = new List<string>() { "10", "12", "14", "18", "24", "28", "32", "36", "48", "60", "72", "84" };
      return fontSizes;
    }

    /// <summary>
    /// Writes CoverPagesSaved back as "name;XAML" strings, the form LoadCoverPageSettings parses.
    /// The setting is cleared first so deleted pages drop out. Inserting at 0, 1, 2 and so on in
    /// turn keeps the dictionary's enumeration order, the same as appending would.
    /// </summary>
    private void UnloadCoverPageSettings()
    {
      // Remove our Cover Pages from from removable source
      Properties.Settings.Default.CoverPagesSaved.Clear();
      int startIndex = 0;
      string coverPage;
      foreach (KeyValuePair<string, string> item in CoverPagesSaved)
      {
        coverPage = item.Key + ";" + item.Value;
        Properties.Settings.Default.CoverPagesSaved.Insert(startIndex++, coverPage);
      }
    }

    /// <summary>
    /// Same rebuild as UnloadCoverPageSettings, for the ReportUri map. The ReportUri setting
    /// collection must already exist, because Clear is called on it directly.
    /// </summary>
    private void UnloadReportUriSettings()
    {
      // Remove report uri from removable source
      Properties.Settings.Default.ReportUri.Clear();
      int startIndex = 0;
      string reportUri;
      foreach (KeyValuePair<string, string> item in ReportUri)
      {
        reportUri = item.Key + ";" + item.Value;
        Properties.Settings.Default.ReportUri.Insert(startIndex++, reportUri);
      }
    }

    /// <summary>
    /// Same rebuild, for the tag-to-path image map in ReportImages.
    /// </summary>
    private void UnloadReportImagesSettings()
    {
      // Remove report images from removable source
      Properties.Settings.Default.ReportImages.Clear();
      int startIndex = 0;
      string reportImages;
      foreach (KeyValuePair<string, string> item in ReportImages)
      {
        reportImages = item.Key + ";" + item.Value;
        Properties.Settings.Default.ReportImages.Insert(startIndex++, reportImages);
      }
    }

    /// <summary>
    /// Same rebuild, for the media map; LoadReportMedia can parse the stored result.
    /// </summary>
    private void UnloadReportMediaSettings()
    {
      // Remove report media from removable source
      Properties.Settings.Default.ReportMedia.Clear();
      int startIndex = 0;
      string reportMedia;
      foreach (KeyValuePair<string, string> item in ReportMedia)
      {
        reportMedia = item.Key + ";" + item.Value;
        Properties.Settings.Default.ReportMedia.Insert(startIndex++, reportMedia);
      }
    }

    /// <summary>
    /// A picked file is stored in the WatermarkImage setting at once. If nothing was picked,
    /// tbImagePath is set back to the stored setting value.
    /// </summary>
    private void btnBrowseWatermark_Click(object sender, RoutedEventArgs e)
    {
	  string watermarkImage = SelectFile(MIREVEXLocalizer.TranslateString("Select Watermark"), Properties.SettingsExtensions.GetReportTemplatesImagesFolder(Properties.Settings.Default), IMG_FILTER);
      if (string.IsNullOrEmpty(watermarkImage))
      {
        this.tbImagePath.Text = Properties.Settings.Default.WatermarkImage;
        return;
      }
      Properties.Settings.Default.WatermarkImage = watermarkImage;
    }

    /// <summary>
    /// Same pattern as btnBrowseWatermark_Click, using the HeaderImage setting and tbHeaderImage.
    /// </summary>
    private void btnBrowseHeaderImage_Click(object sender, RoutedEventArgs e)
    {
      string headerImage = SelectFile(MIREVEXLocalizer.TranslateString("Select Image"), Properties.SettingsExtensions.GetReportTemplatesImagesFolder(Properties.Settings.Default), IMG_FILTER);
      if (string.IsNullOrEmpty(headerImage))
      {
        this.tbHeaderImage.Text = Properties.Settings.Default.HeaderImage;
        return;
      }
      Properties.Settings.Default.HeaderImage = headerImage;
    }

    /// <summary>
    /// Same pattern as btnBrowseWatermark_Click, using the FooterImage setting and tbFooterImage.
    /// </summary>
    private void btnBrowseFooterImage_Click(object sender, RoutedEventArgs e)
    {
	  string footerImage = SelectFile(MIREVEXLocalizer.TranslateString("Select Image"), Properties.SettingsExtensions.GetReportTemplatesImagesFolder(Properties.Settings.Default), IMG_FILTER);
      if (string.IsNullOrEmpty(footerImage))
      {
        this.tbFooterImage.Text = Properties.Settings.Default.FooterImage;
        return;
      }
      Properties.Settings.Default.FooterImage = footerImage;
    }

    /// <summary>
    /// Same pattern, except that an empty choice changes nothing and no text box is reset.
    /// </summary>
    private void btnBrowseLogo_Click(object sender, RoutedEventArgs e)
    {
      string logo = SelectFile(MIREVEXLocalizer.TranslateString("Select Logo"), Properties.SettingsExtensions.GetReportTemplatesImagesFolder(Properties.Settings.Default), IMG_FILTER);
      if (string.IsNullOrEmpty(logo))
      {
        return;
      }
      Properties.Settings.Default.Logo = logo;
    }

    /// <summary>
    /// Opens a file picker in folderPath with the given title and filter, and returns whatever
    /// FileOpen.OpenFile gives back. Callers treat a null or empty result as no choice.
    /// </summary>
    private String SelectFile(String title, String folderPath, String extFilter)
    {
      FileOpen file = new FileOpen();
      file.Title = title;
      file.InitialDirectory = folderPath;
      file.Filter = extFilter;
      return file.OpenFile();
    }

    private void btnSaveCoverPage_Click(object sender, RoutedEventArgs e)
    {
      // Ask user for cover page name
      IModalDialogHost dialoghost = new SaveCoverPageDialogHost();
      // The name dialog is prefilled from cbSavedCoverPages' SelectedValue, the same value used as
      // the dictionary key when deleting, so saving under the unchanged name overwrites that
      // entry.
      dialoghost.Title = MIREVEXLocalizer.TranslateString("Save Cover Page");
      dialoghost.HostedContent = new SaveCoverPageDialog();
      ((SaveCoverPageDialog)dialoghost.HostedContent).CoverPageName = cbSavedCoverPages.SelectedValue == null ? string.Empty : cbSavedCoverPages.SelectedValue.ToString();
      dialoghost.Show(SaveCoverPageDialogClosedHandler);

      // The save goes ahead unless DialogResult is false. SaveCoverPageDialogClosedHandler does
      // nothing, so the result is read here once Show returns.
      if (dialoghost.DialogResult == false)
        return;

      // Perform save operation
      string coverPageName = ((SaveCoverPageDialog)dialoghost.HostedContent).CoverPageName;
      string coverPageDocument = coverPageEditor.EditorDocument;
      // An existing name has its document replaced and a new name is added. The editor was filled
      // through ReplaceUserSettingsMarkers, so the stored document holds the substituted values,
      // not the bracketed markers, unless the user typed markers again.
      if (CoverPagesSaved.ContainsKey(coverPageName))
      {
        CoverPagesSaved[coverPageName] = coverPageDocument;
      }
      else
      {
        CoverPagesSaved.Add(coverPageName, coverPageDocument);
      }
      cbSavedCoverPages.SelectedValue = coverPageName;
      // CoverPagesSaved is a plain Dictionary that raises no change notification, so the combo box
      // view is refreshed by hand to show an added name.
      cbSavedCoverPages.Items.Refresh();
    }

    private void btnDeleteCoverPage_Click(object sender, RoutedEventArgs e)
    {
      if (cbSavedCoverPages.SelectedValue == null)
        return;

      // Disable removing default cover pages
      string caption = MIREVEXLocalizer.TranslateString("System Cover Page");
      string errorMessage = MIREVEXLocalizer.TranslateString("You cannot remove this cover page.");
      // Built-in cover page names are refused before the confirmation prompt. The check compares
      // against these literal, unlocalized names.
      if (cbSavedCoverPages.SelectedValue.Equals("Conservative") || cbSavedCoverPages.SelectedValue.Equals("Contemporary") || cbSavedCoverPages.SelectedValue.Equals("3M"))
      {
        QMessageBox.Show(errorMessage, caption, QMessageBoxButton.OK, QMessageBoxImage.Information);
        return;
      }

      // Warn user for removing cover page
      if (QMessageBox.Show(string.Format(MIREVEXLocalizer.TranslateString("Remove {0}?"), cbSavedCoverPages.SelectedValue), MIREVEXLocalizer.TranslateString("Remove Cover Page"), QMessageBoxButton.OKCancel) == QMessageBoxResult.Cancel)
      {
        return;
      }

      // After the removal, the first remaining page is selected, or -1 is set when the list is
      // empty; the refresh then rebuilds the view from the changed dictionary.
      if (cbSavedCoverPages.SelectedIndex != -1)
      {
        CoverPagesSaved.Remove(cbSavedCoverPages.SelectedValue.ToString());
        cbSavedCoverPages.SelectedIndex = cbSavedCoverPages.Items.Count == 0 ? -1 : 0;
        cbSavedCoverPages.Items.Refresh();
      }
    }

    private void cbSavedCoverPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // coverPageEditor can still be null if this event fires while InitializeComponent is
      // building the XAML, before the editor field is assigned.
      if (this.coverPageEditor != null)
      {
        if (cbSavedCoverPages.SelectedIndex != -1)
        {
          // The selected item is a KeyValuePair from CoverPagesSaved, and its XAML passes through
          // marker replacement before the editor shows it.
          this.coverPageEditor.EditorDocument = ReplaceUserSettingsMarkers(((KeyValuePair<string, string>)this.cbSavedCoverPages.SelectedItem).Value);
        }
      }
    }

    /// <summary>
    /// Replaces each bracketed marker in the cover page XAML with a settings value, matching
    /// case-sensitively and replacing every occurrence. Profile values pass through
    /// SecurityElement.Escape so XML characters cannot break the markup; for example, "A &amp; B"
    /// becomes "A &amp;amp; B".
    /// </summary>
    private string ReplaceUserSettingsMarkers(string coverPageText)
    {
      // Replace Profile Placeholders
      coverPageText = coverPageText.Replace("[Company Name]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyName));
      coverPageText = coverPageText.Replace("[Company Address]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyAddress1));
      coverPageText = coverPageText.Replace("[Company City]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyCity));
      coverPageText = coverPageText.Replace("[Company State]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyState));
      coverPageText = coverPageText.Replace("[Company Zip]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyZip));
      coverPageText = coverPageText.Replace("[Company Phone]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyPhone));
      coverPageText = coverPageText.Replace("[Company Fax]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyFax));
      coverPageText = coverPageText.Replace("[Company Email]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CustomerEmail));
      coverPageText = coverPageText.Replace("[Company Url]", SecurityElement.Escape(MIREVEX.Config.Properties.Settings.Default.CompanyURL));

      // Replace Report Manager Placeholders
      coverPageText = coverPageText.Replace("[Author]", SecurityElement.Escape(MIREVEX.ReportManager.Properties.Settings.Default.Author));
      // The date text is the example string for the format selected in cbDateFormats and is
      // inserted without escaping. [Year] becomes the four-digit year of DateTime.Now.
      coverPageText = coverPageText.Replace("[Date]", ((KeyValuePair<string, string>)this.cbDateFormats.SelectedItem).Value);
      coverPageText = coverPageText.Replace("[Year]", DateTime.Now.Year.ToString());

      return coverPageText;
    }

    private void SaveCoverPageDialogClosedHandler(IModalDialogHost dialogHost)
    {
    }

    /// <summary>
    /// ReportImages, ReportUri and DateFormat are first set here, from a scan of the editor's
    /// document at load time. Later additions arrive through txtEditor_ImageAdded and
    /// txtEditor_UriAdded.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Load data to controls
      ReportImages = LoadReportImages();
      ReportUri = LoadReportUri();
      DateFormat = LoadDateFormats();
    }

    /// <summary>
    /// Persists the cover pages, the header and footer documents and the image justification. Save
    /// writes the whole of Properties.Settings.Default, including the paths the browse buttons
    /// stored earlier.
    /// </summary>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      // Unload Settings and Save
      UnloadCoverPageSettings();
      Properties.Settings.Default.HeaderText = tbHeader.EditorDocument;
      Properties.Settings.Default.FooterText = tbFooter.EditorDocument;
      // IsChecked is a nullable bool, so both unchecked and indeterminate map to Left.
      Properties.Settings.Default.HeaderImageJustify = rbHeaderRight.IsChecked == true ? Justification.Right : Justification.Left;
      Properties.Settings.Default.FooterImageJustify = rbFooterRight.IsChecked == true ? Justification.Right : Justification.Left;
      Properties.Settings.Default.Save();
    }

    private void cbUri_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Finds the selected hyperlink's paragraph by walking the document afresh each time, so the
      // lookup reflects edits made since load. A tag that is no longer present leaves uriBlock
      // null, and nothing scrolls.
      if (this.txtEditor != null && cbUri.SelectedIndex != -1)
      {
        string uriTag = ((KeyValuePair<string, string>)cbUri.SelectedItem).Key;
        Dictionary<string, Block> uriBlockList = new Dictionary<string,Block>();
        LocateUriBlocks(this.txtEditor.TextEditorDocument.Blocks, ref uriBlockList);
        Block uriBlock;
        uriBlockList.TryGetValue(uriTag, out uriBlock);

        if (uriBlock != null)
        {
          uriBlock.BringIntoView();
        }
      }
    }

    private void cbImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Same lookup as cbUri_SelectionChanged, applied to tagged images through LocateImageBlocks.
      if (this.txtEditor != null && cbImages.SelectedIndex != -1)
      {
        string imageTag = ((KeyValuePair<string, string>)cbImages.SelectedItem).Key;
        Dictionary<string, Block> imageBlockList = new Dictionary<string,Block>();
        LocateImageBlocks(this.txtEditor.TextEditorDocument.Blocks, ref imageBlockList);
        Block imageBlock;
        imageBlockList.TryGetValue(imageTag, out imageBlock);

        if (imageBlock != null)
        {
          imageBlock.BringIntoView();
        }
      }
    }

    private void txtEditor_ImageAdded(object sender, ReportItemAddedEventArgs e)
    {
        // The key and path are built exactly as in LocateImages, so the entry matches what a
        // rescan would produce. The event content must be an Image with a BitmapImage source, and
        // a tag already in ReportImages makes Add throw.
        ReportImages.Add(((Image)e.Content).Tag.ToString(), ((BitmapImage)((Image)e.Content).Source).UriSource.AbsolutePath);
    }

    private void txtEditor_UriAdded(object sender, ReportItemAddedEventArgs e)
    {
      // Adds the new hyperlink's tag and absolute URI, built the same way as in LocateUris, so
      // cbUri can locate it later.
      ReportUri.Add(((Hyperlink)e.Content).Tag.ToString(), ((Hyperlink)e.Content).NavigateUri.AbsoluteUri);
    }
  }
}
