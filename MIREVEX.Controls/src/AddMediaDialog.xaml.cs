/*
 * Builds a picker of audio and video files. The constructor calls LoadMedia, which searches the
 * user's music folder through FileSearch, turns each hit into a file Uri and binds the collection
 * to the list. Choosing an entry writes a readable path and the last path segment into Uri and
 * Name. The Browse handler copies a chosen file into InitialDirectory, which only has a value once
 * LoadMedia has run (not when a file of that name, such as the chosen file itself, is there already),
 * and appends a Uri to the same collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Interaction logic for AddMediaDialog.xaml
    /// </summary>
    public partial class AddMediaDialog : UserControl
    {
        /// <summary>
        /// These are dependency properties so the XAML can bind to them by finding the enclosing
        /// UserControl; none is given metadata, so each starts as null.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(AddMediaDialog));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AddMediaDialog));
        public static readonly DependencyProperty AltTextProperty = DependencyProperty.Register("AltText", typeof(string), typeof(AddMediaDialog));
        public static readonly DependencyProperty MediaListProperty = DependencyProperty.Register("MediaList", typeof(ObservableCollection<Uri>), typeof(AddMediaDialog));

        public AddMediaDialog()
        {
            InitializeComponent();
            MediaList = LoadMedia();
        }

        #region Properties

        public String Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public String Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public String AltText
        {
            get { return (string)GetValue(AltTextProperty); }
            set { SetValue(AltTextProperty, value); }
        }

        public ObservableCollection<Uri> MediaList
        {
            get { return (ObservableCollection<Uri>)GetValue(MediaListProperty); }
            set { SetValue(MediaListProperty, value); }
        }

        public string InitialDirectory { get; set; }

        #endregion Properties

        #region Event Handler

        private void btnBrowseImages_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new FileOpen();
            dialog.Title = MIREVEXLocalizer.TranslateString("Select Media File");
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            dialog.Filter = "WMV (*.wmv)|*.wmv|MPEG (*.mpg)|*.mpg|WMA (*.wma)|*.wma|MP3 (*.mp3)|*.mp3|AVI (*.avi)|*.avi|WAV (*.wav)|*.wav|All Files (*.*)|*.*"; 
            string file = dialog.OpenFile();            
            if (string.IsNullOrEmpty(file))
                return;
            var f = new FileInfo(file);
            string copy = InitialDirectory + "\\" + f.Name;
            if (!File.Exists(copy))
                f.CopyTo(copy);
            
            // Adding to the ObservableCollection makes the bound ListBox show the new entry
            // without reloading; the Uri is built from the chosen file's own full path.
            MediaList.Add(new Uri(f.FullName));
        }

        private void mediaListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Ctrl+click on the chosen entry clears the choice, which leaves Uri and Name as they were.
            if (mediaListBox.SelectedValue == null)
                return;
            // The local path has every escaped character turned back; for example a last segment
            // of a%20b.mp3 gives a Name of a b.mp3.
            Uri = ((Uri)mediaListBox.SelectedValue).LocalPath;
            Name = Path.GetFileName(((Uri)mediaListBox.SelectedValue).LocalPath);
        }

        #endregion Event Handler

        #region Methods

        public ObservableCollection<Uri> LoadMedia()
        {
            var tmp = new ObservableCollection<Uri>();

            var search = new FileSearch();
            search.SearchExtensions.AddRange(new[] { ".wmv", ".mpg", ".wma", ".mp3", ".avi", ".wav", "*.*" });
            // The assignment inside the call stores the music folder in InitialDirectory, and the
            // same path is then searched; the Browse handler later copies into it.
            var files = search.Search(InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));

            foreach (var file in files)
            {
                tmp.Add(new Uri(file.FullName));
            }

            return tmp;
        }

        #endregion Methods
    }
}
