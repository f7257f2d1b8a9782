/*
 * Fills a rotating promo banner from an RSS feed, keeping a local copy of the feed and its images
 * under the user data root. On load, a thread-pool thread runs StartupFeed, which downloads the
 * feed, rewrites it as RSS 2.0 to disk and saves each enclosure image. If any of that fails, it
 * writes bundled default banners and a default feed from embedded resources, then builds image
 * paths from the local files instead. The parallel lists _localImagePath and _linkURL, filled one
 * entry per feed item, are shared with the UI-thread timer and the click handler through
 * _currentImageIndex, so a click opens the link of the banner currently shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using BralaNex.Diagnostics;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;

namespace ProductViewUserControl
{
    /// <summary>
    /// This user control is responsible for display a list of image links and urls
    /// in the product view control.
    /// </summary>
    public partial class PromoViewFeed : UserControl
    {
        /// <summary>
        /// Folder name under the RSSData directory, which holds both downloaded and default banner
        /// images.
        /// </summary>
        private static readonly string PromoImagesSubPath = "PromoImages";

        /// <summary>
        /// Shared by the timer, which advances it, and the click handler, which reads it to choose
        /// the matching link.
        /// </summary>
        private int _currentImageIndex;
        /// <summary>
        /// Parallel to _linkURL: entry i of each list comes from the same feed item, so one index
        /// selects both an image and its link.
        /// </summary>
        List<string> _localImagePath = new List<string>();
        List<string> _linkURL = new List<string>();
        /// <summary>
        /// Created by the field initializer on the constructing UI thread, so its Tick handlers run
        /// on that thread's dispatcher.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();
        List<string> _defaultBanners = new List<string>();
        /// <summary>
        /// Keyed by local file path so each image file is decoded at most once and reused on later
        /// rotations.
        /// </summary>
        Dictionary<String, BitmapImage> _bitmapImages = new Dictionary<String, BitmapImage>();

        public PromoViewFeed()
        {
            // The following 3 lines of code added to avoid exception in visual studio designer.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                return;
            }

            this.InitializeComponent();

            // Names must match the embedded resource suffixes under DefaultResources, since
            // CreateDefaultImageDirectory builds resource names from them.
            _defaultBanners.Add("DefaultBanner_1.png");
            _defaultBanners.Add("DefaultBanner_2.png");
            _defaultBanners.Add("DefaultBanner_3.png");
        }


        /// <summary>
        /// The path to the file to be loaded (in local mode) into this user control.
        /// </summary>
        public String RSSPromoPath
        {
            // The PromoImages folder is a sibling of this file, inside the same RSSData directory.
            get { return ApplicationAttributes.UserDataRootPath + @"\RSSData\RSSPromoData.xml"; }
        }

        /// <summary>
        /// Thread startup code to get RSS feed xml data and populate promo banner info
        /// and trigger the RSS feed data display timer.
        /// </summary>
        private void StartupFeed(object state)
        {
            // The lists are filled only once; a repeated Loaded event skips the download and
            // reuses what is already loaded.
            lock (_localImagePath)
            {
                if (_localImagePath.Count == 0)
                {
                    GetWritePromoFeed(null);
                }
                // The IsEnabled check keeps a repeated Loaded event from attaching dTimer_Tick a
                // second time, which would make each tick advance the index twice.
                if ((_localImagePath.Count > 0) && (!_timer.IsEnabled))
                {
                    // Called directly so the first banner appears at once instead of after the first
                    // ten-second interval; dTimer_Tick marshals itself onto the UI thread.
                    dTimer_Tick(this, null);
                
                    //now setup timer to handle showing of feed data
                    _timer.Tick += new EventHandler(dTimer_Tick);
                    _timer.Interval = new TimeSpan(0, 0, 10);
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// To create the default banner images directory if it do not exist
        /// and write any missing default banner images into it.
        /// </summary>
        private void CreateDefaultImageDirectory()
        {
            // For example, this resolves to UserDataRootPath\RSSData\PromoImages.
            string rssPromoDirectory = Path.Combine(Path.GetDirectoryName(RSSPromoPath), PromoImagesSubPath);

            // Create banner images directory if it doesn't exists.
            if (!Directory.Exists(rssPromoDirectory))
            {
                // The permission call sits inside this block, so permissions are only set when the
                // directory is newly created.
                Directory.CreateDirectory(rssPromoDirectory);

            // Setting all users full control permissions to directory.
            try
            {
                DMSFileSecurity.AddDirectorySecurityAllUsers(rssPromoDirectory);
            }
            catch { }
            }

            // Write each missing default banner from the embedded resources.
            foreach (string defaultBanner in _defaultBanners)
            {
                // Existing files are left untouched, so a banner already on disk is never
                // overwritten.
                if (!File.Exists(Path.Combine(rssPromoDirectory, defaultBanner)))
                {
                    // The resource name is the namespace of ProductViewFeed plus
                    // ".DefaultResources." plus the banner file name, e.g. ending in
                    // ".DefaultResources.DefaultBanner_1.png".
                    byte[] bannerBytes = LoadImageResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(ProductViewFeed).Namespace + ".DefaultResources." + defaultBanner);
                    string bannerPath = Path.Combine(rssPromoDirectory, defaultBanner);
                    File.WriteAllBytes(bannerPath, bannerBytes);

                    // Setting all users full control permissions to the file.
                    try
                    {
                        DMSFileSecurity.AddFileSecurityAllUsers(bannerPath);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// To create Promo feed xml file
        /// </summary>
        private void CreateDefaultRSSPromoDataXMLFile()
        {

            // Despite its name, this variable holds the full path of RSSPromoData.xml, not a
            // directory.
            string rssPromoDirectory = Path.Combine(Path.GetDirectoryName(RSSPromoPath), "RSSPromoData.xml");

            // Create RSS data directory if it doesn't exists.
            if (!Directory.Exists(rssPromoDirectory))
            {
                // The parent of the XML path, i.e. the RSSData folder, is what gets created and
                // given permissions.
                string rssPromoDir = Path.GetDirectoryName(rssPromoDirectory);

                Directory.CreateDirectory(rssPromoDir);

                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(rssPromoDir);
                }
                catch { }

            }

            // An existing feed file, such as one saved from the web earlier, is kept so local mode
            // can reuse it.
            if (!File.Exists(rssPromoDirectory))
            {
                String PromoXMLContent = LoadXMLResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(ProductViewFeed).Namespace + ".DefaultResources.RSSPromoData.xml");
                File.WriteAllText(rssPromoDirectory, PromoXMLContent);

                // Setting all users full control permissions to directory.
                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(rssPromoDirectory);
                }
                catch { }

            }

        }

        /// <summary>
        /// To read a default banner image from the embedded resources
        /// </summary>
        /// <param name="assem"></param>
        /// <param name="resourceName"></param>
        private byte[] LoadImageResourceFromAssembly(Assembly assem, String resourceName)
        {
            // Returns null if the resource is missing (the null stream then throws) or reading
            // fails.
            try
            {
                Stream fileStream = assem.GetManifestResourceStream(resourceName);
                int numBytes = (int)fileStream.Length;
                byte[] buffer = new byte[numBytes];
                fileStream.Read(buffer, 0, numBytes);

                return buffer;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a text resource as UTF-8; returns an empty string on any failure.
        /// </summary>
        private string LoadXMLResourceFromAssembly(Assembly assem, String resourceName)
        {
            try
            {
                Stream fileStream = assem.GetManifestResourceStream(resourceName);
                int numBytes = (int)fileStream.Length;
                byte[] buffer = new byte[numBytes];
                fileStream.Read(buffer, 0, numBytes);

                var xDoc = Encoding.UTF8.GetString(buffer);

                return xDoc;

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Event is invoked when the display timer ticks.
        /// </summary>
        void dTimer_Tick(object sender, EventArgs e)
        {
            // Ensure execution on UI thread since BitmapImage is not available from background threads.
            if (!IMAGE_MarqueeItem.Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the thread-pool caller in StartupFeed waits until the
                // image is set.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => dTimer_Tick(sender, e)));
                return;
            }

            try
            {
                // The index advances before use: with three images and a start of 0, the order
                // shown is 1, 2, 0, 1 and so on; with one image it stays at 0.
                _currentImageIndex++;
                _currentImageIndex %= _localImagePath.Count;

                BitmapImage bitmapImage = null;

                string promoImagePath = _localImagePath[_currentImageIndex];

                //if the image has already been used then re-use the existing image
                _bitmapImages.TryGetValue(promoImagePath, out bitmapImage);

                //reload if necessary
                if (bitmapImage == null)
                {
                    // Only absolute paths are expected here, whether downloaded or built by
                    // BuildLocalPath.
                    bitmapImage = new BitmapImage(new Uri(promoImagePath, UriKind.Absolute));
                    _bitmapImages.Add(promoImagePath, bitmapImage);
                }
                IMAGE_MarqueeItem.Source = bitmapImage;

            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
        }

        private void HYPERLINK_Promo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hyperlink = sender as Hyperlink;

                if ((hyperlink != null) && (_linkURL.Count > 0))
                {
                    // The modulo keeps the index within the link list; since both lists grow
                    // together, it normally picks the link paired with the displayed image.
                    string link = _linkURL.ElementAt(_currentImageIndex % _linkURL.Count);
                    Uri linkUri;
                    // Only http and https addresses are passed to Process.Start; anything else is
                    // logged and ignored.
                    if (Uri.TryCreate(link, UriKind.Absolute, out linkUri) &&
                        (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(linkUri.AbsoluteUri);
                    }
                    else
                    {
                        ExTrace.WriteLineIf(true, string.Format("Promo link is not a web address: {0}", link));
                    }
                }

            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true, string.Format("Failed to start promo link: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Event is invoked when the user control is loaded; add a queue node to a thread pool
        /// to load the rss feed info.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //use thread-pool thread to get a Promo feed and setup the timer
            ThreadPool.QueueUserWorkItem(StartupFeed);
        }

        /// <summary>
        /// Web path first; on any failure it writes the defaults, then loads the lists from the
        /// local files.
        /// </summary>
        private void GetWritePromoFeed(object state)
        {
            bool isWebConnected = false;

            // These writer settings only affect the layout of the saved XML: indented, with no
            // declaration and each attribute on its own line.
            XmlWriterSettings consoleWriterSettings = new XmlWriterSettings();
            consoleWriterSettings.Indent = true;
            consoleWriterSettings.OmitXmlDeclaration = true;
            consoleWriterSettings.NewLineOnAttributes = true;

            try
            {
                // Pull in data from a web provider...currently SOLRIFEN.
                String promoFeedPath = Settings.Default.SOLRIFENPromoFeedURL;

                SyndicationFeed feed;
                using (XmlReader reader = XmlReader.Create(promoFeedPath))
                {
                    // Create RSS feed formatter.
                    feed = SyndicationFeed.Load(reader);
                }
                // Whatever format the source feed used, it is written back out as RSS 2.0.
                Rss20FeedFormatter formatter = new Rss20FeedFormatter(feed);

                // Retrieve RSS data.
                StringWriter sw = new StringWriter();
                XmlWriter tw = XmlWriter.Create(sw, consoleWriterSettings);
                
                formatter.WriteTo(tw);
                tw.Flush();

                //ensure directory exists
                string rssPromoDir = Path.GetDirectoryName(RSSPromoPath);

                // Create RSS data directory if it doesn't exists.
                if (!Directory.Exists(rssPromoDir))
                {
                    Directory.CreateDirectory(rssPromoDir);

                // Setting all users full control permissions to directory.
                try
                {
                    DMSFileSecurity.AddDirectorySecurityAllUsers(rssPromoDir);
                }
                catch { }
                }

                // The XmlWriter must be closed before sw.ToString() so all buffered output reaches
                // the StringWriter.
                tw.Close();
                sw.Flush();
                sw.Close();
                
                File.WriteAllText(RSSPromoPath, sw.ToString());

                // Setting all users full control permissions to the file.
                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(RSSPromoPath);
                }
                catch { }

                // Set only after the feed file is written, so the local fallback below runs
                // whenever the download or write fails.
                isWebConnected = true;

                CreateImageURLLists(RSSPromoPath, PromoImagesSubPath, isWebConnected);
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
                isWebConnected = false;

                try
                {
                    // Both steps only add missing files, so a feed saved earlier from the web
                    // still wins over the bundled default.
                    CreateDefaultImageDirectory();
                    CreateDefaultRSSPromoDataXMLFile();
                }
                catch (Exception exDS)
                {
                    ExTrace.WriteLineIf(true, string.Format("Failed to create default promo feed to {0}: {1}", RSSPromoPath, exDS.Message));
                }
            }
            //else try to load feed data from local persistence
            try
            {
                if (!isWebConnected)
                {
                    _localImagePath.Clear();
                    _linkURL.Clear();
                    CreateImageURLLists(RSSPromoPath, PromoImagesSubPath, isWebConnected);
                }
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }

        }

        /// <summary>
        /// Reads every item element of the saved feed and adds one image path and one link per item
        /// to the shared lists.
        /// </summary>
        private void CreateImageURLLists(String feedPath, String subPath, Boolean isConnected)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // Enclosures are looked up as Atom-namespace elements under the a10 prefix, and the
            // image URL is their text content.
            nsmgr.AddNamespace("a10", "http://www.w3.org/2005/Atom");

            XmlNodeList itemNodes = GetElement(feedPath, xmlDoc, null, "item");
            foreach (XmlNode item in itemNodes)
            {
                String PromoImageLink = item.SelectSingleNode("./a10:enclosure", nsmgr).InnerText;
                if (isConnected)
                {
                    // Connected: each image is downloaded and saved, and the saved file's path is
                    // stored.
                    _localImagePath.Add(GetImageFromWeb(subPath, PromoImageLink));
                }
                else
                {
                    // Offline: only the file name of the URL is kept, so the image must already
                    // exist in PromoImages under that name.
                    _localImagePath.Add(BuildLocalPath(subPath, PromoImageLink));
                }

                var linkText = item.SelectSingleNode("link").InnerText;
                _linkURL.Add(linkText);
            }

            // For example, two items from the web log "Loaded 2 items from web", and one item logs
            // "item".
            ExTrace.WriteLineIf(true, string.Format("Loaded {0} item{1} from {2}", _localImagePath.Count, (_localImagePath.Count != 1) ? "s" : "", (isConnected) ? "web" : "local storage"));
        }

        /// <summary>
        /// For a URL ending in /img/banner1.png this returns
        /// UserDataRootPath\RSSData\PromoImages\banner1.png.
        /// </summary>
        private String BuildLocalPath(String subPath, string url)
        {
            String localPath = Path.Combine(ApplicationAttributes.UserDataRootPath, "RSSData");

            //subpath
            localPath = Path.Combine(localPath, subPath);

            localPath = Path.Combine(localPath, Path.GetFileName(url));

            return localPath;
        }

        private String GetImageFromWeb(string subPath, String url)
        {
            WebRequest webRequest = WebRequest.Create(url);
            using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
            {
            // The image is decoded with System.Drawing before saving.
            System.Drawing.Image img = System.Drawing.Image.FromStream(webResponse.GetResponseStream());
            
            String imgPath = Path.Combine(ApplicationAttributes.UserDataRootPath, "RSSData");

            //subpath
            imgPath = Path.Combine(imgPath, subPath);

            // The file name comes from the response URI, which reflects any redirect, so it can
            // differ from the name in the requested URL.
            imgPath = Path.Combine(imgPath, Path.GetFileName(webResponse.ResponseUri.LocalPath));

            // imgPath is a file path here, so in practice this usually creates the PromoImages
            // parent folder and sets its permissions.
            if (!Directory.Exists(imgPath))
            {
                string sDir = Path.GetDirectoryName(imgPath);

                //ensure directory exists
                Directory.CreateDirectory(sDir);

            // Setting all users full control permissions to directory.
            try
            {
                DMSFileSecurity.AddDirectorySecurityAllUsers(sDir);
            }
            catch { }
            }

            //try saving the image
            try
            {
                // Save errors are only logged; the path is still returned.
                img.Save(imgPath);
                img.Dispose();

            // Setting all users full control permissions to the file.
            try
            {
                DMSFileSecurity.AddFileSecurityAllUsers(imgPath);
            }
            catch { }
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true, string.Format("Failed to save image to {0}: {1}", imgPath, ex.Message));
            }

            return imgPath;
            }
        }

        /// <summary>
        /// Loads the document from disk into xmlDoc, then returns all elements with the given tag
        /// name.
        /// </summary>
        private XmlNodeList GetElement(String feedPath, XmlDocument xmlDoc, object locale, string tag)
        {
            xmlDoc.Load(feedPath);
            return xmlDoc.GetElementsByTagName(tag);
        }

        /// <summary>
        /// Same lookup as the other overload, but on a document that has already been loaded.
        /// </summary>
        private XmlNodeList GetElement(object locale, string tag, XmlDocument xmlDoc)
        {
            return xmlDoc.GetElementsByTagName(tag);
        }
    }
}
