using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MIREVEX.BaseDAL;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.Metadata;

namespace SessionFinderControl
{
    /// <summary>
    /// The session finder: finds sessions by folder (BrowseControl) or by age (RecentControl) and shows those found,
    /// one grid per instrument family, with the file commands on the selected rows. What is done with them (analysis,
    /// reports, export, combining) and whether a file or folder is in use is asked of the host through routed events.
    /// </summary>
    public partial class SessionFinder : UserControl
    {
        #region Declarations

        private const string HeaderImage = "pack://application:,,,/SessionFinderControl;component/Images/find.png";

        private static readonly EntryValueConverter EntryValue = new EntryValueConverter();

        #endregion

        public SessionFinder()
        {
            InitializeComponent();
            AddCommandBinding(Commands.AnalyzeFileCommand, (s, e) => RaiseEvent(new AnalyzePrintRequestedEventArgs(SelectedSelections()) { RoutedEvent = AnalyzeRequestedEvent }));
            AddCommandBinding(Commands.ReportFileCommand, (s, e) => RaiseEvent(new AnalyzePrintRequestedEventArgs(SelectedSelections()) { RoutedEvent = PrintRequestedEvent }));
            AddCommandBinding(Commands.ExportDataCommand, (s, e) => RaiseEvent(new ExportRequestedEventArgs(SelectedRows().GroupBy(c => c.FamilyName).ToDictionary(g => g.Key, g => g.ToList())) { RoutedEvent = ExportRequestedEvent }));
            AddCommandBinding(Commands.CopyToNewCombinedSessionCommand, (s, e) => RaiseEvent(new CombineDataEventArgs(SelectedSelections()) { RoutedEvent = CombineDataEvent }));
            AddCommandBinding(Commands.DeleteFileCommand, DeleteFileCommand_Executed);
            CommandBindings.Add(new CommandBinding(Commands.RenameFileCommand, RenameFileCommand_Executed, (s, e) => e.CanExecute = CurrentGrid.SelectedItems.Count == 1 && !SelectedRows()[0].IsStudy));
            AddCommandBinding(Commands.DeselectRowCommand, (s, e) => CurrentGrid.UnselectAll());
        }

        #region Routed Events

        public static readonly RoutedEvent AnalyzeRequestedEvent = EventManager.RegisterRoutedEvent("AnalyzeRequested", RoutingStrategy.Bubble, typeof(AnalyzeRequestedEventHandler), typeof(SessionFinder));
        public static readonly RoutedEvent PrintRequestedEvent = EventManager.RegisterRoutedEvent("PrintRequested", RoutingStrategy.Bubble, typeof(PrintRequestedEventHandler), typeof(SessionFinder));
        public static readonly RoutedEvent ExportRequestedEvent = EventManager.RegisterRoutedEvent("ExportRequested", RoutingStrategy.Bubble, typeof(ExportRequestedEventHandler), typeof(SessionFinder));
        public static readonly RoutedEvent CombineDataEvent = EventManager.RegisterRoutedEvent("CombineData", RoutingStrategy.Bubble, typeof(CombineDataEventHandler), typeof(SessionFinder));
        public static readonly RoutedEvent IsFileInUseRequestedEvent = EventManager.RegisterRoutedEvent("IsFileInUseRequested", RoutingStrategy.Bubble, typeof(IsFileInUseRequestedEventHandler), typeof(SessionFinder));
        public static readonly RoutedEvent IsFolderInUseRequestedEvent = EventManager.RegisterRoutedEvent("IsFolderInUseRequested", RoutingStrategy.Bubble, typeof(IsFolderInUseRequestedEventHandler), typeof(SessionFinder));

        /// <summary>
        /// The selected sessions and studies are to be analyzed.
        /// </summary>
        public event AnalyzeRequestedEventHandler AnalyzeRequested
        {
            add { AddHandler(AnalyzeRequestedEvent, value); }
            remove { RemoveHandler(AnalyzeRequestedEvent, value); }
        }

        /// <summary>
        /// A report of the selected sessions and studies is to be made.
        /// </summary>
        public event PrintRequestedEventHandler PrintRequested
        {
            add { AddHandler(PrintRequestedEvent, value); }
            remove { RemoveHandler(PrintRequestedEvent, value); }
        }

        /// <summary>
        /// The values of the selected rows (by family) are to be exported to a file.
        /// </summary>
        public event ExportRequestedEventHandler ExportRequested
        {
            add { AddHandler(ExportRequestedEvent, value); }
            remove { RemoveHandler(ExportRequestedEvent, value); }
        }

        /// <summary>
        /// The selected sessions are to be combined into one.
        /// </summary>
        public event CombineDataEventHandler CombineData
        {
            add { AddHandler(CombineDataEvent, value); }
            remove { RemoveHandler(CombineDataEvent, value); }
        }

        /// <summary>
        /// Asks the host whether a session file is open (set IsFileInUse).
        /// </summary>
        public event IsFileInUseRequestedEventHandler IsFileInUseRequested
        {
            add { AddHandler(IsFileInUseRequestedEvent, value); }
            remove { RemoveHandler(IsFileInUseRequestedEvent, value); }
        }

        /// <summary>
        /// Asks the host whether a file in a folder (or below it) is open (set IsFolderInUse).
        /// </summary>
        public event IsFolderInUseRequestedEventHandler IsFolderInUseRequested
        {
            add { AddHandler(IsFolderInUseRequestedEvent, value); }
            remove { RemoveHandler(IsFolderInUseRequestedEvent, value); }
        }

        /// <summary>
        /// True when the host says that a file in <paramref name="folder"/> or below it is open.
        /// </summary>
        public bool OnIsFolderInUseRequested(string folder)
        {
            var args = new IsFolderInUseRequestedEventArgs(folder) { RoutedEvent = IsFolderInUseRequestedEvent };
            RaiseEvent(args);
            return args.IsFolderInUse;
        }

        private bool OnIsFileInUseRequested(string file)
        {
            var args = new IsFileInUseRequestedEventArgs(file) { RoutedEvent = IsFileInUseRequestedEvent };
            RaiseEvent(args);
            return args.IsFileInUse;
        }

        #endregion

        #region Found Sessions

        private void ModeTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == ModeTabs && FamilyTabs != null && Browse != null && Recent != null)
                ShowFound(ModeTabs.SelectedIndex == 0 ? Browse.FolderContentItemsByFamily : Recent.RecentResultItemsByFamily);
        }

        private void Browse_SelectionsByFamilyChanged(object sender, RoutedEventArgs e)
        {
            if (ModeTabs.SelectedIndex == 0)
                ShowFound(Browse.FolderContentItemsByFamily);
        }

        private void Recent_SelectionsByFamilyChanged(object sender, RoutedEventArgs e)
        {
            if (ModeTabs.SelectedIndex == 1)
                ShowFound(Recent.RecentResultItemsByFamily);
        }

        /// <summary>
        /// One tab per family, with a grid of its sessions (each followed by its studies): the file type and a column
        /// per roster value, sorted by the session finder's sorter.
        /// </summary>
        private void ShowFound(Dictionary<string, ObservableCollection<FMColumn>> itemsByFamily)
        {
            string shownFamily = FamilyTabs.SelectedItem != null ? (string)((TabItem)FamilyTabs.SelectedItem).Tag : null;
            FamilyTabs.Items.Clear();
            foreach (KeyValuePair<string, ObservableCollection<FMColumn>> family in itemsByFamily)
            {
                var grid = new DataGrid
                {
                    AutoGenerateColumns = false,
                    IsReadOnly = true,
                    CanUserAddRows = false,
                    SelectionMode = DataGridSelectionMode.Extended,
                    ItemsSource = family.Value,
                    RowHeaderWidth = 0,
                    ContextMenu = (ContextMenu)FindResource("RowMenu")
                };
                grid.Columns.Add(new DataGridTemplateColumn
                {
                    Header = new ImageColumnHeaderInfo { HeaderImage = HeaderImage, ToolTipText = MIREVEXLocalizer.TranslateString("File Type") },
                    HeaderTemplate = (DataTemplate)FindResource("ImageHeaderTemplate"),
                    CellTemplate = (DataTemplate)FindResource("FileTypeCellTemplate"),
                    CanUserSort = false
                });
                foreach (string column in family.Value.SelectMany(c => c.Select(entry => entry.FullName)).Distinct())
                {
                    grid.Columns.Add(new DataGridTextColumn
                    {
                        Header = column,
                        SortMemberPath = column,
                        Binding = new Binding { Converter = EntryValue, ConverterParameter = column }
                    });
                }
                grid.InputBindings.Add(new InputBinding(Commands.RenameFileCommand, new KeyGesture(Key.F2)));
                grid.Sorting += Grid_Sorting;
                grid.MouseDoubleClick += (s, e) =>
                {
                    if (grid.SelectedItems.Count > 0)
                        Commands.AnalyzeFileCommand.Execute(null, grid);
                };

                var tab = new TabItem { Header = MIREVEXLocalizer.TranslateString(family.Key), Tag = family.Key, Content = grid };
                FamilyTabs.Items.Add(tab);
                if (family.Key == shownFamily)
                    tab.IsSelected = true;
            }
            if (FamilyTabs.SelectedIndex < 0 && FamilyTabs.Items.Count > 0)
                FamilyTabs.SelectedIndex = 0;
        }

        /// <summary>
        /// Sorts by the column's roster value; a session's studies stay below it.
        /// </summary>
        private static void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            ListSortDirection direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            var grid = (DataGrid)sender;
            foreach (DataGridColumn column in grid.Columns)
                column.SortDirection = null;
            e.Column.SortDirection = direction;
            ((ListCollectionView)CollectionViewSource.GetDefaultView(grid.ItemsSource)).CustomSort = new SessionFinderDataGridSorter(direction, e.Column.SortMemberPath);
        }

        private DataGrid CurrentGrid
        {
            get { return FamilyTabs.SelectedContent as DataGrid ?? new DataGrid(); }
        }

        private List<FMColumn> SelectedRows()
        {
            return CurrentGrid.SelectedItems.OfType<FMColumn>().ToList();
        }

        private List<Selection> SelectedSelections()
        {
            return SelectedRows().Select(c => c.Selection).ToList();
        }

        #endregion

        #region File Commands

        private void AddCommandBinding(RoutedCommand command, ExecutedRoutedEventHandler executed)
        {
            CommandBindings.Add(new CommandBinding(command, executed, (s, e) => e.CanExecute = command == Commands.DeselectRowCommand || CurrentGrid.SelectedItems.Count > 0));
        }

        /// <summary>
        /// Deletes the session files of the selected rows (a study goes with its session's file) that are not open,
        /// then refreshes the metadata of their folders and the lists that show them.
        /// </summary>
        private void DeleteFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string caption = MIREVEXLocalizer.TranslateString("Delete File Error");
            List<string> files = SelectedRows().Select(c => c.FileLocation).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            foreach (string file in files)
            {
                if (OnIsFileInUseRequested(file))
                {
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The file '{0}' cannot be deleted because it is in use. Please close the file first."), file), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                    return;
                }
            }
            if (files.Count == 0 || QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Are you sure you want to delete the file '{0}'?"), String.Join("', '", files)),
                MIREVEXLocalizer.TranslateString("Confirm File Delete"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No) != QMessageBoxResult.Yes)
            {
                return;
            }

            var folders = new StringCollection();
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed to delete the file '{0}': {1}"), file, ex.Message), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                }
                string folder = Path.GetDirectoryName(file);
                if (!folders.Contains(folder))
                {
                    MetadataManager.RefreshDirectoryMetadata(folder, false);
                    folders.Add(folder);
                }
            }
            MessageMediator.Instance.SendMessage(new UpdateSessionFinderFoldersCommand(folders));
        }

        /// <summary>
        /// Asks the new name of the selected session's file in a box over its row, as the folder tree asks a folder's;
        /// a file that is open is refused.
        /// </summary>
        private void RenameFileCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string file = SelectedRows()[0].FileLocation;
            if (OnIsFileInUseRequested(file))
            {
                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The file '{0}' cannot be renamed because it is in use. Please close the file first."), file), MIREVEXLocalizer.TranslateString("Rename File Error"), QMessageBoxButton.OK, QMessageBoxImage.Error);
                return;
            }
            CurrentGrid.ScrollIntoView(CurrentGrid.SelectedItem);
            CurrentGrid.UpdateLayout();
            var textBox = new TextBox { Text = Path.GetFileNameWithoutExtension(file) };
            var popup = new Popup
            {
                Child = textBox,
                Placement = PlacementMode.Relative,
                PlacementTarget = CurrentGrid.ItemContainerGenerator.ContainerFromItem(CurrentGrid.SelectedItem) as DataGridRow,
                StaysOpen = false
            };
            popup.KeyUp += (s, k) =>
            {
                if (k.Key == Key.Return || k.Key == Key.Escape)
                    popup.IsOpen = false;
            };
            popup.Closed += (s, c) => RenameFile(file, textBox.Text);
            popup.IsOpen = true;
            textBox.Focus();
            textBox.SelectAll();
        }

        /// <summary>
        /// Renames the session file (its session takes the new name) unless the name is unchanged, then refreshes the
        /// lists that show its folder; a name that is taken, or that the file-name rule refuses, is refused.
        /// </summary>
        private static void RenameFile(string file, string name)
        {
            if (name == Path.GetFileNameWithoutExtension(file))
                return;
            try
            {
                SessionFiles.Rename(file, name);
            }
            catch (Exception ex)
            {
                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed to rename the file '{0}': {1}"), file, ex.Message), MIREVEXLocalizer.TranslateString("Rename File Error"), QMessageBoxButton.OK, QMessageBoxImage.Error);
                return;
            }
            MessageMediator.Instance.SendMessage(new UpdateSessionFinderFoldersCommand(new StringCollection { Path.GetDirectoryName(file) }));
        }

        #endregion

        /// <summary>
        /// A row's (FMColumn's) value of the roster entry named by the parameter (its full name), as shown.
        /// </summary>
        private class EntryValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var row = value as FMColumn;
                if (row == null)
                    return null;
                var entry = row.FirstOrDefault(e => e.FullName == (string)parameter);
                return entry != null ? entry.DisplayValue : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
    }
}
