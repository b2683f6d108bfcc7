/*
 * The window collects pairs of peak list and parameter files in a two-column table and runs a
 * search over them on a background thread. Rows come from three places: Browse adds peak lists
 * without parameter files, a folder load adds index-paired peak list and parameter files, and
 * SelectApar fills the parameter column of the selected rows. Start checks the table, disables the
 * inputs and launches DoWork. DoWork reads control values through the dispatcher, builds parallel
 * file lists and hands them to SearchFileStandalone.Start. Stop and window closing both stop the
 * search and abort the worker thread.
 */
namespace Zenveza
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using BaseLib.Forms.Table;
    using BaseLib.Wpf;
    using Microsoft.Win32;
    using MsLib.Search;
    using Application = System.Windows.Application;
    using MessageBox = System.Windows.MessageBox;
    using DataRow = DataRow2;
    using DataTable = DataTable2;

    public partial class MainWindow
    {
        /// <summary>
        /// Column 0 holds the peak list path and column 1 the parameter file path, which stays
        /// unset until one is assigned.
        /// </summary>
        private readonly DataTable fileTable;
        /// <summary>
        /// Holds the peak list paths already added, so AddMsmFile gives each path only one row even
        /// when it comes from both Browse and a folder load.
        /// </summary>
        private readonly HashSet<string> files = new HashSet<string>();
        /// <summary>
        /// Worker running DoWork; StopButton_OnClick aborts it and sets it back to null.
        /// </summary>
        private Thread workThread;

        /// <summary>
        /// Thread-safe
        /// </summary>
        private SearchFileStandalone search;

        #region Initialize

        public MainWindow()
        {
            InitializeComponent();

            Icon = WpfUtils.LoadBitmap(Properties.Resources.mq64);

            fileTable = new DataTable("FileTable", "");
            fileTable.AddColumn("Source File", 345, ColumnType.ObjectFile, "", Visibility.Visible);
            fileTable.AddColumn("Parameter File", 345, ColumnType.ObjectFile, "", Visibility.Visible);
            Table.TableModel = fileTable;
            Table.ColumnHeaderHeight = 22;
            // These controls start disabled and only FixedFolderCheckBox_OnClick changes their
            // state.
            FixedFolderTextBox.IsEnabled = false;
            SelectFixedFolderButton.IsEnabled = false;

            VersionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        #endregion

        /// <summary>
        /// Overwrites column 1 of every selected row with the same path; with no selection nothing
        /// changes.
        /// </summary>
        private void SetSelectedRows(string file)
        {
            ITableModel model = Table.TableModel;
            foreach (int row in Table.GetSelectedRows())
            {
                model.SetEntry(row, 1, file);
            }
        }

        #region Check parameters

        /// <summary>
        /// Only checks that the table has at least one row; rows without a parameter file are
        /// rejected later by DoWork on the worker thread.
        /// </summary>
        private bool CheckParams()
        {
            if (fileTable.RowCount == 0)
            {
                MessageBox.Show("Please specify some peak list files.");
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Leaves Stop as the only active control during a run; Enable sets the same controls to
        /// the opposite state.
        /// </summary>
        private void Disable()
        {
            ProcessorsGroupBox.IsEnabled = false;
            BrowseButton.IsEnabled = false;
            StartButton.IsEnabled = false;
            SelectAparButton.IsEnabled = false;
            Table.IsEnabled = false;
            LoadFolderButton.IsEnabled = false;
            ProteinSummaryCheckBox.IsEnabled = false;
            MinScoreGroupBox.IsEnabled = false;
            StopButton.IsEnabled = true;
        }

        private void Enable()
        {
            ProcessorsGroupBox.IsEnabled = true;
            BrowseButton.IsEnabled = true;
            StartButton.IsEnabled = true;
            SelectAparButton.IsEnabled = true;
            Table.IsEnabled = true;
            LoadFolderButton.IsEnabled = true;
            ProteinSummaryCheckBox.IsEnabled = true;
            MinScoreGroupBox.IsEnabled = true;
            StopButton.IsEnabled = false;
        }

        #region Logging

        // called on search thread; passes message to wpf dispatcher.
        private void StatusMessage(string message)
        {
            // Invoke is synchronous, so the calling thread waits until the label has been updated.
            Dispatcher.Invoke((Action) (() => { StatusLabel.Text = message; }));
        }

        private void AddMsmFiles(IEnumerable<string> fileNames)
        {
            foreach (string msmName in fileNames)
            {
                // Files added this way never get a parameter file here; DoWork refuses to run
                // until one is assigned through SelectAparButton.
                string parName = null;

                AddMsmFile(msmName, parName);
            }
        }

        private void AddMsmFile(string msmName, string parName)
        {
            // The default string comparer is ordinal and case-sensitive, so paths that differ only
            // in letter case each get their own row.
            if (files.Contains(msmName))
                return;
            files.Add(msmName);

            DataRow row = fileTable.NewRow();
            row[0] = msmName;
            // A null parName leaves column 1 unset, which DoWork treats as a missing parameter
            // file.
            if (parName != null)
            {
                row[1] = parName;
            }
            fileTable.AddRow(row);
        }

        private void FillTableFromFolder(string path)
        {
            string[] parameterFiles, aplFiles;
            ZenvezaAnalysis.GetAparAplFilesOld(path, out parameterFiles, out aplFiles);
            // parameterFiles and aplFiles are paired by index: parameterFiles[i] is the parameter file for aplFiles[i].
            for (int i = 0; i < aplFiles.Length; ++i)
            {
                // Case-insensitive substring test: any path containing the text in any letter case
                // gets no row.
                if (aplFiles[i].ToLower().Contains("secpep"))
                {
                    continue;
                }
                AddMsmFile(aplFiles[i], parameterFiles[i]);
            }
        }

        #endregion

        /// <summary>
        /// Closes the window. Asks if the user really wants to leave.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Answering No cancels the close; Yes stops any running search before the base handler
            // closes the window.
            if (
                System.Windows.Forms.MessageBox.Show("Do you really want to exit?", "Please confirm...",
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
            {
                e.Cancel = true;
                return;
            }

            // Null arguments are fine because the handler uses neither sender nor event args.
            StopButton_OnClick(null, null);
            
            base.OnClosing(e);
        }

        #region Search thread

        private void DoWork()
        {
            int nthreads = 1;
            // Control values can only be read on the UI thread; the synchronous Invoke overwrites
            // the default of 1 before nthreads is used.
            Dispatcher.Invoke(new Action(() => { nthreads = (int) NumThreadsCtrl.Value; }));

            var parFileNames = new List<string>();
            var msmFiles = new List<string>();
            // Builds two lists kept in step by index, so msmFiles[i] pairs with parFileNames[i];
            // one row without a parameter file aborts the whole run before any search is created.
            for (int i = 0; i < fileTable.RowCount; i++)
            {
                DataRow row = fileTable.GetRow(i);
                string msmName = (string) row[0];
                object obj = row[1];
                if (obj == DBNull.Value || obj == null)
                {
                    Dispatcher.Invoke(
                        () => MessageBox.Show(this, "Please specify a parameter file for every peak list file."));
                    Dispatcher.Invoke(new Action(Enable));
                    return;
                }
                string parName = (string) row[1];
                parFileNames.Add(parName);
                msmFiles.Add(msmName);
            }

            bool proteins = false;
            double minScore = 0;
            bool validScore = true;
            string fixedSearchFolder = null;
            Dispatcher.Invoke(() =>
            {
                proteins = ProteinSummaryCheckBox.IsChecked ?? false;
                // The score is parsed only when protein summary is checked; otherwise minScore
                // stays 0 and any text in the box passes. With the box checked, "abc" makes
                // TryParse fail and aborts the run.
                if (proteins)
                {
                    validScore = double.TryParse(MinScoreTextBox.Text, out minScore);
                }
                // Null means no fixed folder; when checked, the text is passed unchanged, even if
                // it is empty.
                fixedSearchFolder = (FixedFolderCheckBox.IsChecked ?? false) ? FixedFolderTextBox.Text : null;
            });
            if (!validScore)
            {
                Dispatcher.Invoke(() => MessageBox.Show(this, "Please enter a numeric minimum score."));
                Dispatcher.Invoke(new Action(Enable));
                return;
            }

            // Kept in the field so StopButton_OnClick can call Stop on the running search.
            search = new SearchFileStandalone();
            // StatusMessage marshals progress text to the label; the second callback shows each
            // message in a box.
            search.Start(nthreads, msmFiles, parFileNames, fixedSearchFolder, proteins, minScore,
                StatusMessage, s => MessageBox.Show(s), true);

            // These run only after Start returns, so the controls stay disabled and Done stays
            // hidden until then.
            Dispatcher.Invoke(new Action(Enable));

            Dispatcher.Invoke(() => MessageBox.Show(this, "Done."));
        }

        #endregion

        #region GUI buttons

        private void StartButton_OnClick(object sender, RoutedEventArgs e)
        {
            //check parameters from dialog
            if (!CheckParams())
                return;

            // Already on the UI thread, so Invoke runs Disable at once, before the worker starts.
            Dispatcher.Invoke(new Action(Disable));
            ProgressBar.Visibility = Visibility.Visible;

            //start
            workThread = new Thread(DoWork);
            // A new thread is made on each click; Start stays disabled during a run, so normally
            // only one worker exists at a time.
            workThread.Start();
        }

        private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                Filter = "Zenveza Peaklist File (*.apl)|*.apl|Mzml File (*.mzml)|*.mzml"
            };
            bool? ok = dialog.ShowDialog();
            if (ok ?? false)
            {
                // Duplicate paths are dropped by AddMsmFile.
                AddMsmFiles(dialog.FileNames);
            }
            // Redraws the table so new rows appear; this also runs when the dialog is cancelled.
            Table.Invalidate(true);
        }

        // Message to search, if search is not finished yet. Does not necessarily kill all threads immediately.
        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Signals the search first, then aborts the worker, then re-enables the controls
            // without waiting for the search to wind down.
            if (search != null)
            {
                search.Stop();
            }
            if (workThread != null)
            {
                workThread.Abort();
                // Clearing the field makes a second Stop, for example from OnClosing after a
                // click, skip the abort.
                workThread = null;
            }
            Enable();
        }

        private void LoadFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Skips files whose name contains the text filtered in FillTableFromFolder and
                    // adds each remaining peak list with its parameter file.
                    FillTableFromFolder(dlg.SelectedPath);
                }
            }
            Table.Invalidate(true);
        }

        private void FixedFolderCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            // An unknown check state counts as unchecked, so both controls are disabled.
            FixedFolderTextBox.IsEnabled = FixedFolderCheckBox.IsChecked ?? false;
            SelectFixedFolderButton.IsEnabled = FixedFolderCheckBox.IsChecked ?? false;
        }

        private void SelectFixedFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    FixedFolderTextBox.Text = dlg.SelectedPath;
                }
            }
        }

        private void SelectAparButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only one parameter file can be picked, and SetSelectedRows assigns that one path to
            // every selected row.
            var dialog = new OpenFileDialog { Multiselect = false, Filter = "Parameter files (*.apar)|*.apar" };
            bool? ok = dialog.ShowDialog();
            if (ok ?? false)
            {
                SetSelectedRows(dialog.FileName);
            }
            Table.Invalidate(true);
        }

        #endregion
    }
}
