/*
 * Shows the .mdb files found in MainWindow.ctDBFiles as a table, taking each row's job name and
 * start and stop times from the first job whose identifier equals the file name without extension.
 * RefreshList rebuilds the rows from scratch on load and on every Refresh click, so files added or
 * removed in the meantime are picked up.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using dmslib;
using dct;

namespace dorderex
{
    /// <summary>
    /// Interaction logic for CreatedDatabaseFiles.xaml
    /// </summary>
    public partial class CreatedDatabaseFiles : Window
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor always replaces
        /// this instance with the dictionary passed in.
        /// </summary>
        public LngDictionary dictionary = new LngDictionary(System.Windows.Application.Current.Resources);

        private List<DatabaseType> dbList = new List<DatabaseType>();

        public CreatedDatabaseFiles(List<DatabaseType> dbList, LngDictionary dictionary)
        {
            this.dbList = dbList;
            this.dictionary = dictionary;

            InitializeComponent();

            lblDatabaseFilesPath.Content = MainWindow.ctDBFiles;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        public class DatabaseFilesTableType
        {
            public string JobIdentifier { get; set; }
            public string JobName { get; set; }
            public string DatabaseFilename { get; set; }
            public DateTime StartJob { get; set; }
            public DateTime StopJob { get; set; }
        }
        /// <summary>
        /// Rebuilt by RefreshList and sorted before being copied into the ListView.
        /// </summary>
        private List<DatabaseFilesTableType> dbFilesList = new List<DatabaseFilesTableType>();

        private void RefreshList()
        {
            dbFilesList.Clear();
            
            string[] files = Directory.GetFiles(MainWindow.ctDBFiles);

            foreach (var item in files)
            {
                // Plain string equality, so "a.MDB" is skipped; a file named only ".mdb" has an
                // empty name and is skipped too.
                if (System.IO.Path.GetExtension(item) == ".mdb" && System.IO.Path.GetFileNameWithoutExtension(item).Length > 0)
                {
                    string identifier = System.IO.Path.GetFileNameWithoutExtension(item);

                    DatabaseFilesTableType dbf = new DatabaseFilesTableType()
                    {
                        DatabaseFilename = System.IO.Path.GetFileName(item),
                        JobIdentifier = identifier,
                        JobName = dictionary.Translate("unknown")
                    };

                    // Added before the lookup; the row is a class instance, so fields set below
                    // still show in the list. Without a match the name stays the translated
                    // "unknown" and both times stay DateTime.MinValue.
                    dbFilesList.Add(dbf);

                    foreach (var database in dbList)
                    {
                        // Lists are searched in dbList order, and the break keeps the first match.
                        int index = database.jobList.FindIndex(x => x.identifier == identifier);

                        if (index != -1)
                        {
                            dbf.JobName = database.jobList[index].name;
                            dbf.StartJob = database.jobList[index].startJob;
                            dbf.StopJob = database.jobList[index].stopJob;

                            break;
                        }
                    }
                }
            }

            // Descending by identifier with culture-aware string comparison, so "job9" comes
            // before "job10".
            dbFilesList.Sort(delegate (DatabaseFilesTableType x, DatabaseFilesTableType y) { return y.JobIdentifier.CompareTo(x.JobIdentifier); });


            // Rows are added through Items, so clearing first keeps a refresh from duplicating
            // them.
            lvDatabaseFiles.Items.Clear();
            foreach (var item in dbFilesList) 
            {
                lvDatabaseFiles.Items.Add(item);
            }

        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }
    }
}
