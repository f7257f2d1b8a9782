/*
 * Lets the user pick an image. On construction it scans the user's Pictures folder for jpg, png,
 * gif and bmp files and exposes them as bitmaps in ImageList. Browsing for another file copies it
 * into InitialDirectory and appends it to that list. Choosing an item in the list box writes that
 * image's local file path into Uri. The browse handler relies on LoadImages having already set
 * InitialDirectory, which the constructor ensures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using MIREVEX.Localizer;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Interaction logic for AddImageDialog.xaml
    /// </summary>
    public partial class AddImageDialog : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(AddImageDialog));
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public static readonly DependencyProperty AltTextProperty = DependencyProperty.Register("AltText", typeof(string), typeof(AddImageDialog));
        public string AltText
        {
            get { return (string)GetValue(AltTextProperty); }
            set { SetValue(AltTextProperty, value); }
        }

        public static readonly DependencyProperty ImageListProperty = DependencyProperty.Register("ImageList", typeof(ObservableCollection<BitmapImage>), typeof(AddImageDialog));
        public ObservableCollection<BitmapImage> ImageList
        {
            get { return (ObservableCollection<BitmapImage>)GetValue(ImageListProperty); }
            set { SetValue(ImageListProperty, value); }
        }

        /// <summary>
        /// Destination folder for browsed images; LoadImages overwrites it with the Pictures folder
        /// path each time it runs.
        /// </summary>
        public string InitialDirectory
        { get; set; }

        public AddImageDialog()
        {
            InitializeComponent();
            // Besides filling the list, this sets InitialDirectory as a side effect, see
            // LoadImages.
            ImageList = LoadImages();
             
        }

        private void btnBrowseImages_Click(object sender, RoutedEventArgs e)
        {
            FileOpen fileopen = new FileOpen();

            fileopen.Title = MIREVEXLocalizer.TranslateString("Select Image File");
            fileopen.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            fileopen.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|GIF (*.gif)|*.gif|BMP (*.bmp)|*.bmp";


            // A null or empty result means no file was chosen, and the handler returns without
            // changes.
            string filename = fileopen.OpenFile();

            if (string.IsNullOrEmpty(filename))
                return;

            

            FileInfo finfo = new FileInfo(filename);
            string initialDirectory = this.InitialDirectory;
            // The target is the chosen file's name placed directly in InitialDirectory, so a
            // chosen file named cat.png is copied to the Pictures folder as cat.png.
            string newFileName = initialDirectory + @"\" + finfo.Name;
            
            

            // When a file of that name is already in the folder, nothing is copied and nothing is
            // added to the list.
            if (!File.Exists(newFileName))
            {
                FileInfo newFinfo = finfo.CopyTo(newFileName, true);
                Uri UriSource = new Uri(newFinfo.FullName);
                ImageList.Add(new BitmapImage(UriSource));
            }

        }

        private void imageListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (imageListBox.SelectedValue == null)
                return;
            // Stores a plain file-system path rather than the URI string; a cleared selection
            // leaves the previous Uri in place.
            Uri = ((BitmapImage)imageListBox.SelectedValue).UriSource.LocalPath;
        }

        public ObservableCollection<BitmapImage> LoadImages()
        {
            ObservableCollection<BitmapImage> images = new ObservableCollection<BitmapImage>();

            FileSearch search = new FileSearch();

            //
            // Search for these file extensions only
            //

            search.SearchExtensions.AddRange(new string[] { ".jpg", ".png", ".gif", ".bmp" });

            // The assignment inside the call both records the Pictures folder as InitialDirectory
            // and passes it to the search, which is why browsed files land beside the listed ones.
            List<FileInfo> fileInfoList = search.Search(this.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

            foreach (FileInfo finfo in fileInfoList)
            {
                
                // Each found file becomes a BitmapImage built from its absolute file URI.
                var imageUri = new Uri(finfo.FullName);
                images.Add(new BitmapImage(imageUri));
               
            }
            return images;
        }
    }
}
