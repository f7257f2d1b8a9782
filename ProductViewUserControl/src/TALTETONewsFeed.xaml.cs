/*
 * Loads the news feed on a thread-pool worker once the control is loaded, then hands the result to
 * the UI thread. On success, the parsed document becomes the grid's data context, so the list's
 * XPath binding shows its rss/channel/item entries. Any exception instead shows the translated
 * error text and hides the list.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Xml;
using BralaNex.Diagnostics;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;

namespace ProductViewUserControl
{
    /// <summary>
    /// Interaction logic for TALTETONewsFeed.xaml
    /// </summary>
    public partial class TALTETONewsFeed
    {
        public TALTETONewsFeed()
        {
            InitializeComponent();
        }

        private void StartupFeed(object state)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external resources such as a DTD
                // that the feed refers to.
                doc.XmlResolver = null;
                doc.Load(Settings.Default.NewsFeedUrl);

                XmlNodeList list = doc.GetElementsByTagName("item");

                // The count is used only in this log line, for example "Loaded 1 item" against
                // "Loaded 3 items".
                ExTrace.WriteLineIf(true, string.Format("Loaded {0} item{1} from web", list.Count, list.Count != 1 ? "s" : ""));

                UpdateGridLayoutSafe(doc);
            }
            catch (Exception ex)
            {
                UpdateFailedRssInfo(ex.Message);
            }
        }

        private void UpdateGridLayoutSafe(XmlDocument doc)
        {
            // This runs on the worker thread, so the method queues itself on the dispatcher and
            // runs again on the UI thread, where this check passes; Invoke blocks the worker until
            // that call finishes.
            if (!GRID_LayoutRoot.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => UpdateGridLayoutSafe(doc)));
                return;
            }
            GRID_LayoutRoot.DataContext = doc;
            TEXTBLOCK_NoConnection.Visibility = Visibility.Collapsed;
            LISTBOX_ProductView.Visibility = Visibility.Visible;
            ANIMATION_TALTETOFeed.Visibility = Visibility.Collapsed;
        }

        private void UpdateFailedRssInfo(string message)
        {
            if (!LISTBOX_ProductView.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => UpdateFailedRssInfo(message)));
                return;
            }
            TEXTBLOCK_NoConnection.Visibility = Visibility.Visible;
            LISTBOX_ProductView.Visibility = Visibility.Collapsed;
            TEXTBLOCK_NoConnection.Text = MIREVEXLocalizer.TranslateString("Unable to Load - Check Connection") + ": " + message;

            ExTrace.WriteLineIf(true, TEXTBLOCK_NoConnection.Text);

            ANIMATION_TALTETOFeed.Visibility = Visibility.Collapsed;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            if (hyperlink != null)
            {
                Uri link;
                // Tag holds the item's bound link element; its text is trimmed, and only absolute
                // http or https addresses are opened.
                if (Uri.TryCreate(((XmlElement) hyperlink.Tag).InnerText.Trim(), UriKind.Absolute, out link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(link.AbsoluteUri);
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Every Loaded event queues a fresh load, keeping the network call off the UI thread.
            ThreadPool.QueueUserWorkItem(StartupFeed);
        }
    }
}
