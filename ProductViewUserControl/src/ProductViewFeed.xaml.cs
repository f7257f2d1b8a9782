/*
 * Shows a list of promoted products whose data comes from a feed file kept under the user data
 * folder. When the control loads, a thread-pool worker downloads the RSS feed from the configured
 * URL, rewrites it to the local file and saves each item's image beside it. If that fails, it
 * writes the embedded default images and feed XML wherever they are missing and reads the items
 * from the local file instead. Either way the items collect in _itemList, which is then bound to
 * the list box on the UI thread. Clicking an item's link opens its address only when it is an
 * absolute http or https URI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Xml;
using BralaNex.Diagnostics;
using MIREVEX.CommonClasses;


namespace ProductViewUserControl
{
    /// <summary>
    /// Interaction logic for ProductViewFeed.xaml
    /// </summary>
    public partial class ProductViewFeed : UserControl
    {
        /// <summary>
        /// Set by GetWriteProductUpdateFeed to the folder that holds the feed file, just before
        /// that folder is created if needed.
        /// </summary>
        string _directory = string.Empty;
        /// <summary>
        /// The collection the list box is bound to; CreateImageURLLists fills it on the worker
        /// thread before UpdateList binds it, so it is complete when first shown.
        /// </summary>
        public ObservableCollection<Item> _itemList = new ObservableCollection<Item>();
        private readonly object _feedLock = new object();
        public List<string> _localImagePath = new List<string>();
        public List<string> _linkURL = new List<string>();
        /// <summary>
        /// File names of the images embedded under the DefaultResources resource prefix; they are
        /// copied to disk when the feed can't be downloaded.
        /// </summary>
        public List<string> _defaultProdImages = new List<string>();

        /// <summary>
        /// Name of the image subfolder inside the RSSData folder, shared by the download, offline
        /// and default-image paths so all of them resolve to the same files.
        /// </summary>
        private static readonly string ProductImages = "ProductImages";

        /// Constructor
        public ProductViewFeed ()
        {
            // Skip if we're in design mode.  We can't build a control without inserting this line.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return;

            // Runs before InitializeFeed because that method uses GRID_LayoutRoot, which exists
            // only after the XAML is loaded.
            InitializeComponent();

            InitializeFeed();

            // Filling this list after InitializeFeed is fine, because the list is read only later,
            // by the worker queued from the Loaded event.
            _defaultProdImages.Add("Edge.jpg");
            _defaultProdImages.Add("EVM.jpg");
            _defaultProdImages.Add("NoisePro.jpg");
            _defaultProdImages.Add("DMS_Logo.png");
            _defaultProdImages.Add("SoundPro.jpg");
        }

        /// Get the path of the store specific product feed xml
        public string RSSProductPath
        {
            get
            {
                // For example, a root of C:\Data gives C:\Data\RSSData\RSSProductData.xml; every
                // other path in this class is built from the same RSSData folder.
                return ApplicationAttributes.UserDataRootPath + @"\RSSData\RSSProductData.xml"; 
            }
        }

        
        /// Binds the layout root to an XML data provider that reads the local product feed file.
        private void InitializeFeed()
        {
            if (GRID_LayoutRoot.Dispatcher.CheckAccess() == false)
            {
                // Invoke at Send priority blocks the calling thread until the UI thread has run
                // the call, so the data context is set when the call returns.
                GRID_LayoutRoot.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() => { InitializeFeed(); }));
                return;
            }

            // Reads the feed synchronously from the local file path that RSSProductPath builds.
            XmlDataProvider xdp = new XmlDataProvider();
            xdp.IsAsynchronous = false;
            xdp.Source = new Uri(RSSProductPath);

            GRID_LayoutRoot.DataContext = xdp;
        }

        /// Attempts to load data from RSS while also providing a framework of defaults in the event that the RSS is not accessable.
        private void StartupFeed(object state)
        {
            // If the items are already loaded, a later Loaded event neither downloads again nor
            // adds duplicate items; if the list is empty, another load tries again, one at a time,
            // into a new list so that the one bound to the list box isn't changed off the UI thread.
            lock (_feedLock)
            {
                if (_itemList.Count == 0)
                {
                    _itemList = new ObservableCollection<Item>();
                    GetWriteProductUpdateFeed(null);
                    UpdateList();
                }
            }
        }

        /// Create a directory for default images and xml if no other version has been downloaded
        private void CreateDefaultImageDirectory()
        {
            var checkPath = Path.Combine(Path.GetDirectoryName(RSSProductPath), ProductImages);
            var assembly = Assembly.GetExecutingAssembly();
            var nameSpace = typeof(ProductViewFeed).Namespace;
            if (!Directory.Exists(checkPath))
            {
                Directory.CreateDirectory(checkPath);
                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(checkPath);
                }
                catch
                {
                }
            }
                // A file is written only when it is absent, so images already saved under the same
                // name are never overwritten.
                foreach (var defaultImage in _defaultProdImages)
                {
                    if (!File.Exists(Path.Combine(checkPath, defaultImage)))
                    {
                        // For example, Edge.jpg is read from the resource named
                        // ProductViewUserControl.DefaultResources.Edge.jpg.
                        var imgByteArray = LoadImageResourceFromAssembly(assembly, nameSpace + ".DefaultResources." + defaultImage);
                        
                        var filePath = Path.Combine(checkPath, defaultImage);
                        File.WriteAllBytes(filePath, imgByteArray);
                        try
                        {
                            // Failures to grant access are swallowed, so the file stays usable by
                            // the current user even when the grant fails.
                            DMSFileSecurity.AddFileSecurityAllUsers(filePath);
                        }
                        catch
                        {
                        }
                    }
                }
        }

        /// Creates and xml file as default for promo view
        private void CreateDefaultRSSProductDataXMLFile()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var checkPath = Path.Combine(Path.GetDirectoryName(RSSProductPath), "RSSProductData.xml");
            var nameSpace = typeof(ProductViewFeed).Namespace;
            var xmlString = string.Empty;
            if (!Directory.Exists(checkPath))
            {
                var dir = Path.GetDirectoryName(checkPath);
                Directory.CreateDirectory(dir);
                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(dir);
                }
                catch
                {
                }
            }
            
            // The default feed is written only when no feed file exists, so a feed that was
            // downloaded earlier keeps priority over the embedded one.
            if (!File.Exists(checkPath))
            {
                // Any failure while reading the resource gives an empty string, and that empty
                // text is what gets written to the file.
                xmlString = LoadXMLResourceFromAssembly(assembly, nameSpace + ".DefaultResources.RSSProductData.xml");

                File.WriteAllText(checkPath, xmlString);
                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(checkPath);
                }
                catch
                {
                }
            }
        }

        /// Takes an assembly and resource identifier and returns the image bytes
        private byte[] LoadImageResourceFromAssembly(Assembly assem, string resourceName)
        {
            // Any failure, such as a missing resource that leaves the stream null, returns null
            // instead of throwing.
            try
            {
                var str = assem.GetManifestResourceStream(resourceName);
                var dataLength = (int)str.Length;
                var resourceBytes = new byte[dataLength];
                str.Read(resourceBytes, 0, dataLength);

               return resourceBytes;
            }
            catch
            {
                return null;
            }
            
        }

        /// Takes an assembly and resource identifier and returns the resource text
        private string LoadXMLResourceFromAssembly(Assembly assem, string resourceName)
        {
            try
            {
                var str = assem.GetManifestResourceStream(resourceName);
                var dataLength = (int)str.Length;
                var resourceBytes = new byte[dataLength];
                str.Read(resourceBytes, 0, dataLength);
                // The resource bytes are decoded as UTF-8 text before being written back to disk.
                return System.Text.Encoding.UTF8.GetString(resourceBytes);
            }
            catch
            {
                return string.Empty;
            }

        }

        /// Downloads the product feed and writes it to the local directory, falling back to the default files when that fails
        private void GetWriteProductUpdateFeed(object state)
        {
            // Stays false unless the feed was downloaded and saved and its items were built; it decides below whether
            // the items are built from the local file.
            bool isConnected = false;
            var xmlSettings = new XmlWriterSettings();
            // The downloaded feed is written as indented RSS 2.0 without an XML declaration, with
            // each attribute on its own line.
            xmlSettings.Indent = true;
            xmlSettings.OmitXmlDeclaration = true;
            xmlSettings.NewLineOnAttributes = true;

            try
            {
                var url = MIREVEX.Config.Properties.Settings.Default.DMSProductUpdateFeedURL;
                // Both the download and the parsing happen here; an unreachable URL or a bad feed
                // throws into the catch below, which lays down the defaults.
                XmlReader feedReader = XmlReader.Create(url);
                SyndicationFeed feed = SyndicationFeed.Load(feedReader);
                Rss20FeedFormatter feedFormatter = new Rss20FeedFormatter(feed);

                StringWriter feedString = new StringWriter();
                XmlWriter feedWriter = XmlWriter.Create(feedString, xmlSettings);
                feedFormatter.WriteTo(feedWriter);
                feedWriter.Flush();

                _directory = Path.GetDirectoryName(RSSProductPath);
                if (!Directory.Exists(_directory))
                {
                    Directory.CreateDirectory(_directory);
                    try
                    {
                        DMSFileSecurity.AddDirectorySecurityAllUsers(_directory);
                    }
                    catch
                    {
                    }
                }
                
                // Closing the writer before the buffer is read ensures everything it holds has
                // reached the StringWriter.
                feedWriter.Close();
                feedString.Flush();
                feedString.Close();
                File.WriteAllText(RSSProductPath, feedString.ToString());
                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(RSSProductPath);
                }
                catch
                {
                }

                isConnected = true;

                // Online mode: each item's image is fetched from the web and saved locally while
                // the items are built.
                CreateImageURLLists(RSSProductPath, ProductImages, isConnected);
            }
            catch (Exception ex)
            {
                isConnected = false;

                try
                {
                    // Creates the default images and feed XML only where they are missing, so
                    // files from an earlier successful download are kept.
                    CreateDefaultImageDirectory();
                    CreateDefaultRSSProductDataXMLFile();
                }
                catch (Exception exception)
                {
                    ExTrace.WriteLineIf(true, string.Format("Failed to create default promo feed to {0}: {1}", RSSProductPath, exception.Message));
                }

                ExTrace.ShowException(ex);
            }
            try
            {
                if (!isConnected)
                {
                    // Offline mode: the items are built from whatever feed file exists, with image
                    // paths pointing to local files instead of URLs.
                    _itemList.Clear();
                    CreateImageURLLists(RSSProductPath, ProductImages, isConnected);
                }
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }

        }
        
        /// Builds the item list from the feed's items: the image path from the enclosure, the link and the title.
        private void CreateImageURLLists(string feedPath, string subPath, bool isConnected)
        {
            var xmlDoc = new XmlDocument();
            var nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Binds the a10 prefix to the Atom namespace so the XPath below can find the Atom
            // enclosure element.
            nsmgr.AddNamespace("a10", "http://www.w3.org/2005/Atom");

            // Loads the feed file into xmlDoc and matches item elements by name anywhere in the
            // document.
            var itemNodes = GetElement(feedPath, xmlDoc, subPath, "item");

            var path = string.Empty;
             
            foreach (XmlNode node in itemNodes)
            {
                var item = new Item();
                // The enclosure's text is used as the image URL; an item without this child makes
                // SelectSingleNode return null and throws, which ends the loop, but items added
                // before it stay in the list.
                var href = node.SelectSingleNode("./a10:enclosure", nsmgr).InnerText;
                if (isConnected)
                {
                    // GetImageFromWeb returns a local file path, so in both modes ImagePath is a
                    // disk path that the converter turns into a file URI.
                    item.ImagePath = GetImageFromWeb(subPath, href);
                }
                else
                {
                    item.ImagePath = BuildLocalPath(subPath, href);
                }

                item.ImageLink = node.SelectSingleNode("link").InnerText;
                item.ImageText = node.SelectSingleNode("title").InnerText;

                _itemList.Add(item);
            }

            // For example, three items loaded offline log "Loaded 3 items from local storage".
            ExTrace.WriteLineIf(true, string.Format("Loaded {0} item{1} from {2}", _itemList.Count, _itemList.Count != 1 ? "s" : "", isConnected ? "web" : "local storage"));
        }

        /// Takes the given path and downloaded file name and returns the absolute path to the local storage of the file.
        private string BuildLocalPath(string subPath, string url)
        {
            var path = Path.Combine(ApplicationAttributes.UserDataRootPath, "RSSData");
            path = Path.Combine(path, subPath);
            path = Path.Combine(path, Path.GetFileName(url));
            return path;
        }

        /// Takes image URL, last portion of which to create name and path for image storage on local directory. 
        /// Returns absolute path of image saved
        private string GetImageFromWeb(string subPath, string url)
        {
            var imagePath = string.Empty;

            var webRequest = System.Net.WebRequest.Create(url);
            // A failed request or a bad image throws here, out to GetWriteProductUpdateFeed's
            // catch.
            var webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
            var image = System.Drawing.Image.FromStream(webResponse.GetResponseStream());

            imagePath = Path.Combine(ApplicationAttributes.UserDataRootPath, "RSSData");
            imagePath = Path.Combine(imagePath, subPath);
            // The name comes from the final response address, so after a redirect the file is
            // named after where the image actually came from.
            imagePath = Path.Combine(imagePath, Path.GetFileName(webResponse.ResponseUri.LocalPath));

            var directory = Path.GetDirectoryName(imagePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory); 
                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(directory);
                }
                catch
                {
                }
            }
            try
            {
                // A failed save or access grant is only logged, and the path is still returned
                // even if no file was written there.
                image.Save(imagePath);
                image.Dispose();
                DMSFileSecurity.AddFileSecurityAllUsers(imagePath);
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true, string.Format("Failed to save image to {0}: {1}", imagePath, ex.Message));
            }
            webResponse.Close();
            
            return imagePath;
        }

        /// Loads the xml document and returns its nodes with the given tag.
        private XmlNodeList GetElement(string feedPath, XmlDocument xmlDoc, object locale, string tag)
        {
            // Loads into the caller's document, so the caller's namespace manager, which was built
            // on that document's name table, applies to the returned nodes.
            xmlDoc.Load(feedPath);
            return xmlDoc.GetElementsByTagName(tag);
        }

        /// Returns the nodes of an xml document with the given tag.
        private XmlNodeList GetElement(object locale, string tag, XmlDocument xmlDoc)
        {
            // Queries a document that has already been loaded; it does not read the file.
            return xmlDoc.GetElementsByTagName(tag);
        }

        /// <summary>
        /// User control loaded event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the download on a thread-pool thread so network and disk work don't block the
            // UI thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartupFeed));
        }

        /// Binds the item list to the product list box
        private void UpdateList()
        {
            if (LISTBOX_ProductView.Dispatcher.CheckAccess() == false)
            {
                LISTBOX_ProductView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() => { UpdateList(); }));
                return;
            }

            // Once bound, any further change to _itemList must be made on the UI thread, because
            // its change notifications update the ListBox.
            LISTBOX_ProductView.ItemsSource = _itemList;
        }

        /// <summary>
        /// Initiates the hyperlink/page operation specified in the hyperlink control data binding.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HYPERLINK_Promo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = sender as Hyperlink;
                Uri linkUri;
                if (hyperlink != null
                    && Uri.TryCreate(hyperlink.Tag.ToString(), UriKind.Absolute, out linkUri)
                    && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                    Process.Start(linkUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true, string.Format("Failed to start product link: {0}", ex.Message));
            }
        }
    }

    /// Generic class to encapsulate display image/text
    public class Item
    {
        /// <summary>
        /// Items raise no change notifications, so their values must be set before they are added
        /// to the bound list.
        /// </summary>
        public string ImagePath { get; set; }
        public string ImageText { get; set; }
        public string ImageLink { get; set; }
    }

    /// <summary>
    /// Turns the bound ImagePath string into a BitmapImage for the item template's Image element.
    /// </summary>
    public class UriToBitmapConverter : IValueConverter
    {
        public object Convert(object value, Type type, object x, System.Globalization.CultureInfo culture)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // A local path such as C:\Data\x.jpg parses as an absolute file URI; a null value
            // makes ToString throw.
            image.UriSource = new Uri(value.ToString(), UriKind.Absolute);
            image.EndInit();
            return image;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way, so converting back is never supported.
            throw new NotSupportedException();
        }
    }
}
