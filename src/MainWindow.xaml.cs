/*
 * Main window of a data generator that reads a job's units and channels from a SQL-backed database
 * and writes generated data through a DataWriterPort. The constructor collects config, server and
 * connected-server arguments from the command line, and Window_Loaded loads main data, language,
 * the coiled tubing settings file and the local job list, then runs the license check. The current
 * selection is the pair currentDbIndex/currentJobIndex into dbList; when both are set, lvInstances
 * holds exactly one ucDataGeneratorField for that job. Start validates the configured channels
 * against the job before starting that field's port, and Stop, state and the button colours are
 * kept in step with each other.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using dct;
using dmslib;
using System.IO;
using System.Threading.Tasks;

namespace dorderex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Values for state; the shown code only moves it between started and stopped, in
        /// btnStart_Click and Stop.
        /// </summary>
        private enum DataGeneratorStates
        {
            started,
            paused,
            waitingForData,
            stopped
        }

        /// <summary>
        /// Rebuilt from the application resources again after InitializeComponent; Window_Loaded
        /// then swaps Application resources to the language in mainData.
        /// </summary>
        public LngDictionary dictionary = new LngDictionary(System.Windows.Application.Current.Resources);

        public string primaryServer = "";
        public string secondaryServer = "";

        /// <summary>
        /// Left empty unless a config argument names an existing file; Window_Loaded passes it to
        /// SaveLoadMainData.Load either way.
        /// </summary>
        string dmsConfigFilepath = "";
        MainData mainData = null;

        /// <summary>
        /// Set in Window_Loaded to the "FACT Database Files" folder under the main directory, which
        /// is created if absent.
        /// </summary>
        public static string ctDBFiles = "";

        public List<UnitListType> unitList = new List<UnitListType>();

        List<string> serverIpList = new List<string>();

        List<DatabaseType> dbList = new List<DatabaseType>();
        /// <summary>
        /// Together with currentJobIndex this selects dbList[db].jobList[job]; -1 in either means
        /// no job is selected, and every method that touches the job or lvInstances.Items[0] checks
        /// both first.
        /// </summary>
        int currentDbIndex = -1;
        int currentJobIndex = -1;

        /// <summary>
        /// Holds the coiled tubing settings loaded from or saved to ctSettingsFilepath; Settings
        /// edits its coiledTubingSettings and SaveSettings writes the whole object.
        /// </summary>
        LDData lddata = null;

        DataGeneratorStates state = DataGeneratorStates.stopped;

        public string ctSettingsFilepath = "";

        /// <summary>
        /// Filled by Checker.Access in Window_Loaded; btnStart_Click refuses to start unless its
        /// valid flag is set.
        /// </summary>
        Checker.Statuses licStatus = new Checker.Statuses();

        public MainWindow()
        {
            // Each argument is matched by prefix; an argument that equals a prefix exactly is
            // skipped by the length checks, and the rest after the prefix is the value.
            if (Environment.GetCommandLineArgs().Length != 0)
            {
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    if (arg.StartsWith(Constants.DMSCONFIG))
                    {
                        if (arg.Length > Constants.DMSCONFIG.Length)
                        {
                            string conffile = arg.Remove(0, Constants.DMSCONFIG.Length);
                            // A config path that does not exist is dropped, so dmsConfigFilepath
                            // keeps its empty default.
                            if (File.Exists(conffile))
                            {
                                dmsConfigFilepath = conffile;
                            }
                        }
                    }
                    else if (arg.StartsWith(Constants.PRIMARYSERVER))
                    {
                        if (arg.Length > Constants.PRIMARYSERVER.Length)
                        {
                            try
                            {
                                primaryServer = arg.Remove(0, Constants.PRIMARYSERVER.Length);
                            }
                            catch { }
                        }
                    }
                    else if (arg.StartsWith(Constants.SECONDARYSERVER))
                    {
                        if (arg.Length > Constants.SECONDARYSERVER.Length)
                        {
                            try
                            {
                                secondaryServer = arg.Remove(0, Constants.SECONDARYSERVER.Length);
                            }
                            catch { }
                        }
                    }
                    else if (arg.StartsWith(Constants.CONNECTEDSERVER))
                    {
                        if (arg.Length > Constants.CONNECTEDSERVER.Length)
                        {
                            string ips = arg.Remove(0, Constants.CONNECTEDSERVER.Length);
                            // Repeated connected-server arguments are kept once each, because
                            // AddToServerIpList ignores values already in the list.
                            AddToServerIpList(ips);
                        }
                    }
                }
            }

            this.InitializeComponent();

            dictionary = new LngDictionary(Application.Current.Resources);
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SaveLoadMainData sm = new SaveLoadMainData();
            mainData = sm.Load(dmsConfigFilepath);

            // mainData must be loaded before anything else here, since language, paths, SQL names
            // and the license file all come from it.
            Application.Current.Resources = dictionary.SetLanguage(mainData.language);
            MyLog.Write(mainData, "Program start");

            ctSettingsFilepath = Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, "cts.cfg");
            ctDBFiles = Path.Combine(mainData.mainDirectoryPath, "FACT Database Files");
            if (!Directory.Exists(ctDBFiles)) Directory.CreateDirectory(ctDBFiles);
            // On first run a settings object with an empty FACT path is written so later loads
            // find a file.
            if (!File.Exists(ctSettingsFilepath))
            {
                lddata = new LDData();
                lddata.coiledTubingSettings = new CoiledTubingSettings();
                lddata.coiledTubingSettings.FACTFilepath = "";
                SaveSettings(lddata);
            }
            else
            {
                LoadSettings(out lddata);
                if (lddata.coiledTubingSettings != null)
                {
                    if (lddata.coiledTubingSettings.Channels != null)
                    {
                        // Loaded settings whose channel list has exactly five entries are replaced
                        // by a fresh CoiledTubingSettings object; that replacement is not saved
                        // here.
                        if (lddata.coiledTubingSettings.Channels.Count == 5)
                        {
                            lddata.coiledTubingSettings = new CoiledTubingSettings();
                        }
                    }
                }
            }


            DB db = new DB(mainData);

            // The first database entry is this machine, with the SQL server name from mainData
            // stored in its port field.
            DatabaseType server = new DatabaseType();
            server.ip = Environment.MachineName;
            server.port = mainData.SQLServerName;
            dbList.Add(server);

            dbList[0].jobList = db.ReadJobList();
            // With at least one job the first one is selected and its units and channels are read
            // before the generator field is built; with none the job chooser opens.
            if (dbList[0].jobList.Count > 0)
            {
                currentDbIndex = 0;
                currentJobIndex = 0;
                ucJobName.Text = dbList[currentDbIndex].jobList[currentJobIndex].name;
                ReadUnitAndChannelList();

                AddOrUpdateDataGenField();
            }
            else ChooseJob();


            string licFilepath = System.IO.Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, mainData.licenseFilename);
            bool ok = false;
            ok = Checker.Access(mainData, licFilepath, Checker.Options.checkExpDateInLic | Checker.Options.checkExpDateFromDC | Checker.Options.warning, out licStatus);
            if (ok)
            {
                // Colour shows how serious the expiry warning is: red when warning2 is set, orange
                // when only warning1 is, with the expiry date in the label.
                if (licStatus.warning1 || licStatus.warning2)
                {
                    if (licStatus.warning2) lblDemo.Foreground = System.Windows.Media.Brushes.Red;
                    else lblDemo.Foreground = System.Windows.Media.Brushes.Orange;
                    lblDemo.Content = dictionary.Translate("LicenseExpirationDate") + ": " + licStatus.expDate.ToShortDateString();
                    gdDemo.Visibility = Visibility.Visible;
                }
                else
                {
                    gdDemo.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // When access fails the window still runs, but shows the demo banner.
                lblDemo.Foreground = System.Windows.Media.Brushes.Red;

                lblDemo.Content = dictionary.Translate("DemoMode");
                gdDemo.Visibility = Visibility.Visible;
            }
        }

        private void AddOrUpdateDataGenField()
        {
            // The list is rebuilt from scratch, so it never holds more than one generator field;
            // Stop and btnStart_Click read it as Items[0].
            lvInstances.Items.Clear();

            if (currentDbIndex != -1 && currentJobIndex != -1)
            {
                // The port is created with the current modified-data checkbox value, which is why
                // toggling that box rebuilds the field.
                DataWriterPort dwp = new DataWriterPort(this, dictionary, cbShowModifiedData.IsChecked.Value, dbList[currentDbIndex].jobList[currentJobIndex], mainData, lddata.coiledTubingSettings);
                dwp.generatingDone += Dwp_generatingDone;
                ucDataGeneratorField dataGeneratorField = new ucDataGeneratorField(dwp);

                lvInstances.Items.Add(dataGeneratorField);
            }
        }

        private void Dwp_generatingDone(bool done)
        {
            // Stop touches buttons, so it is run through the Dispatcher to reach the UI thread
            // whichever thread raises generatingDone.
            this.Dispatcher.Invoke(new Action(() => {
                Stop();
            }));
        }

        public void SaveSettings(LDData lddata)
        {
            Serialization.SerializeObject(ctSettingsFilepath, lddata);
        }

        /// <summary>
        /// Returns false with lddata set to null when the settings file is missing; Window_Loaded
        /// calls it only after checking that the file exists.
        /// </summary>
        private bool LoadSettings(out LDData lddata)
        {
            if (File.Exists(ctSettingsFilepath))
            {
                lddata = Serialization.DeserializeObject<LDData>(ctSettingsFilepath);
                return true;
            }
            else
            {
                lddata = null;
                return false;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ucJobName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ChooseJob();
        }

        private void ChooseJob()
        {
            // The running generation belongs to the job that is replaced here.
            Stop();
            // Any failure in reading servers or databases is only logged; the selection indexes
            // then decide below whether a job is shown.
            try
            {
                List<ServerIpAndPortType> serverList = DB.GetServerList(Environment.MachineName, primaryServer, secondaryServer, serverIpList, mainData.SQLServerName);
                ReadDatabases readDatabases = new ReadDatabases(dbList, serverList, mainData, dictionary);
                // The dialog returns the possibly updated database list and the chosen indexes,
                // replacing the previous selection entirely.
                dbList = readDatabases.ShowWindow(this, out currentDbIndex, out currentJobIndex);
            }
            catch (Exception ex)
            {
                MyLog.Write(mainData, "ReadDatabases error: " + ex.Message);
            }

            if (currentDbIndex != -1 && currentJobIndex != -1)
            {
                ucJobName.Text = dbList[currentDbIndex].jobList[currentJobIndex].name;
                AddOrUpdateDataGenField();

                // Here the generator field is built before units and channels are read; CheckData
                // uses the job's unitList, so a read must happen before Start.
                ReadUnitAndChannelList();
            }
            else
            {
                // With no job chosen the name and generator field are cleared, so later Start and
                // Stop calls return early on the -1 indexes.
                ucJobName.Text = "";
                lvInstances.Items.Clear();
            }
        }

        private void ReadUnitAndChannelList()
        {
            if (currentDbIndex != -1 && currentJobIndex != -1)
            {
                DB db = new DB(mainData);
                // Units are read by job identifier, then each unit's channels by its connection,
                // filling the lists that CheckData searches.
                dbList[currentDbIndex].jobList[currentJobIndex].unitList = db.ReadUnitList(dbList[currentDbIndex].jobList[currentJobIndex].identifier, dictionary);

                foreach (UnitType unitType in dbList[currentDbIndex].jobList[currentJobIndex].unitList)
                    unitType.channelList = db.ReadChannelList(dbList[currentDbIndex].jobList[currentJobIndex].identifier, unitType.connection, dictionary);
            }
        }

        private void AddToServerIpList(string ip)
        {
            try
            {
                bool find = false;
                // Linear scan for an equal string; the IP is added only if none matches.
                foreach (string ip2 in serverIpList)
                {
                    if (ip == ip2) find = true;
                }
                if (!find)
                {
                    serverIpList.Add(ip);
                }
            }
            catch (Exception ex)
            {
                MyLog.Write(mainData, "dorderex.AddToServerIpList: " + ex.Message);
            }
        }

        /// <summary>
        /// Both checkbox handlers stop any generation and rebuild the field so the new port picks
        /// up the checkbox value.
        /// </summary>
        private void cbShowModifiedData_Checked(object sender, RoutedEventArgs e)
        {
            Stop();
            AddOrUpdateDataGenField();
        }

        private void cbShowModifiedData_Unchecked(object sender, RoutedEventArgs e)
        {
            Stop();
            AddOrUpdateDataGenField();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Order of guards: license, job selection, settings present, then at least one enabled
            // channel; missing or disabled channels send the user to Settings instead of starting.
            if (!licStatus.valid)
            {
                MessageBox.Show(dictionary.Translate("NotAvailableInDemoMode!"), dictionary.Translate("DemoMode"));
                return;
            }

            if (currentDbIndex == -1 || currentJobIndex == -1) return;

            if (lddata.coiledTubingSettings == null) return;

            if (lddata.coiledTubingSettings.Channels == null)
            {
                GoToSettings();
                return;
            }
            else if (!lddata.coiledTubingSettings.Channels.Exists(x => x.isEnabled))
            {
                GoToSettings();
                return;
            }

            List<ChannelViewType> channelList = null;
            ucDataGeneratorField dataGeneratorField = lvInstances.Items[0] as ucDataGeneratorField;

            // An existing database file for this job is overwritten only after the user confirms;
            // declining cancels the start.
            if (File.Exists(dataGeneratorField.dataWriterPort.DatabaseFilename))
            {
                if (!MyMessageBox.ShowWindow(this, dictionary.Translate("DatabaseFileForThisJobAlreadyExists!") + Environment.NewLine + dictionary.Translate("DoYouWantToOverwriteThatFile?"), dictionary.Translate("Warning")))
                {
                    return;
                }
            }

            if (CheckData(out channelList))
            {
                // Starting is skipped when already started, so a second click does not start the
                // port twice.
                if (state != DataGeneratorStates.started)
                {
                    state = DataGeneratorStates.started;
                    dataGeneratorField.dataWriterPort.Start(channelList);
                    btnStart.Background = System.Windows.Media.Brushes.Green;
                    btnStart.Opacity = 1;
                    btnStop.Background = System.Windows.Media.Brushes.LightGray;
                    btnStop.Opacity = 1;
                    btnSettings.IsEnabled = false;
                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void Stop()
        {
            if (currentDbIndex == -1 || currentJobIndex == -1) return;

            ucDataGeneratorField dataGeneratorField = lvInstances.Items[0] as ucDataGeneratorField;

            // Only a started generator is stopped, so calling Stop repeatedly, or when nothing
            // runs, changes nothing.
            if (state == DataGeneratorStates.started)
            {
                state = DataGeneratorStates.stopped;
                dataGeneratorField.dataWriterPort.Stop();
                btnStart.Background = System.Windows.Media.Brushes.LightGray;
                btnStart.Opacity = 1;
                btnStop.Background = System.Windows.Media.Brushes.Red;
                btnStop.Opacity = 1;
                btnSettings.IsEnabled = true;
            }
        }

        private bool CheckData(out List<ChannelViewType> channelList)
        {
            channelList = new List<ChannelViewType>();

            if (lddata.coiledTubingSettings == null) return false;
            if (lddata.coiledTubingSettings.Channels == null) return false;
            if (lddata.coiledTubingSettings.Channels.Count==0) return false;

            if (lvInstances.Items.Count == 0)
                return false;

            if (currentDbIndex == -1 || currentJobIndex == -1) return false;

            // Only the first eleven channel slots are checked and resolved.
            int n = 11;

            JobType job = dbList[currentDbIndex].jobList[currentJobIndex];
            bool allOk = true;
            string missedChannels = "";
            for (int i = 0; i < n; i++)
            {
                ChannelViewType channel = lddata.coiledTubingSettings.Channels[i].ChannelData;
                // Empty slots are skipped; a set slot must match a unit by connection and then a
                // channel by name in the current job.
                if (channel != null)
                {
                    int unitIndex = job.unitList.FindIndex(x => x.connection == channel.unitConnection);
                    if (unitIndex == -1)
                    {
                        allOk = false;
                        // Misses are joined with a comma and a newline, e.g. two misses give "P
                        // [bar],\nT [C]" in the message.
                        if (missedChannels != "") missedChannels += "," + Environment.NewLine;
                        missedChannels += channel.channelNameUser + " [" + channel.channelUnitNameUser + "]";
                    }
                    else
                    {
                        int channelIndex = job.unitList[unitIndex].channelList.FindIndex(x => x.name == channel.channelName);
                        if (channelIndex == -1)
                        {
                            allOk = false;
                            if (missedChannels != "") missedChannels += "," + Environment.NewLine;
                            missedChannels += channel.channelNameUser + " [" + channel.channelUnitNameUser + "]";
                        }
                        else
                        {
                            // Server, job, unit and channel names come from the job's data, while
                            // the unit names and coefficients A0, B0, A1 and B1 come from the
                            // settings slot.
                            channelList.Add(new ChannelViewType
                            {
                                serverIp = dbList[currentDbIndex].ip,
                                serverPort = dbList[currentDbIndex].port,
                                identifier = dbList[currentDbIndex].jobList[currentJobIndex].identifier,
                                unitConnection = dbList[currentDbIndex].jobList[currentJobIndex].unitList[unitIndex].connection,
                                unitName = dbList[currentDbIndex].jobList[currentJobIndex].unitList[unitIndex].nameUser,
                                channelName = dbList[currentDbIndex].jobList[currentJobIndex].unitList[unitIndex].channelList[channelIndex].name,
                                channelNameUser = dbList[currentDbIndex].jobList[currentJobIndex].unitList[unitIndex].channelList[channelIndex].nameUser,
                                channelUnitName = channel.channelUnitName,
                                channelUnitNameUser = channel.channelUnitNameUser,

                                A0 = channel.A0,
                                B0 = channel.B0,
                                A1 = channel.A1,
                                B1 = channel.B1
                            });
                        }
                    }
                }
            }

            if (!allOk)
            {
                // One missing channel fails the whole check: the list is reported, Settings opens
                // and false is returned even though channelList holds the channels that did
                // resolve.
                MessageBox.Show(dictionary.Translate("CannotFindChannelsInCurrentJob:") + Environment.NewLine + missedChannels, dictionary.Translate("Error!"));
                GoToSettings();
                return false;
            }
            else return true;
        }

        private void btnGeneratedFiles_Click(object sender, RoutedEventArgs e)
        {
            CreatedDatabaseFiles createdDatabaseFiles = new CreatedDatabaseFiles(dbList, dictionary);
            createdDatabaseFiles.Owner = this;
            createdDatabaseFiles.Show();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            GoToSettings();
        }

        private void GoToSettings()
        {
            if (currentDbIndex == -1 || currentJobIndex == -1) return;
            // The unit converter connects to the currently selected database server using the SQL
            // database name from mainData.
            string connectionString = DB.GetConnectionString(dbList[currentDbIndex].ip, mainData);
            UnitConverter unitConverter = new UnitConverter(connectionString, mainData.SQLDatabaseName, "UnitConverter");
            Settings settings = new Settings(lddata.coiledTubingSettings, dbList, currentDbIndex, currentJobIndex, dictionary, unitConverter);
            settings.Owner = this;
            // Settings are written to disk only when the dialog reports success.
            if (settings.ShowWindow()) SaveSettings(lddata);
        }

        private void btnStartFact_Click(object sender, RoutedEventArgs e)
        {
            // When the stored FACT path no longer exists the user picks an executable, and the
            // choice is saved at once.
            if (!File.Exists(lddata.coiledTubingSettings.FACTFilepath))
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                // Filter files by extension
                dlg.Filter = "Executable files (.exe)|*.exe;*.EXE";
                if (dlg.ShowDialog() == true)
                {
                    string filepath = dlg.FileName;
                    lddata.coiledTubingSettings.FACTFilepath = filepath;
                    SaveSettings(lddata);
                }
            }

            if (File.Exists(lddata.coiledTubingSettings.FACTFilepath))
            {

                System.Diagnostics.Process FACT = new System.Diagnostics.Process();
                FACT.StartInfo.FileName = lddata.coiledTubingSettings.FACTFilepath;
                // The working directory is set to the executable's folder.
                FACT.StartInfo.WorkingDirectory = Path.GetDirectoryName(lddata.coiledTubingSettings.FACTFilepath);
                FACT.EnableRaisingEvents = true;
                FACT.Start();
                btnStartFact.IsEnabled = false;

                // After two seconds the process is checked on the UI thread: an exited process
                // means an error message, otherwise this window closes unless generation is
                // running; the button is re-enabled and the Process disposed in both cases.
                Task factChecker = new Task(() =>
                {
                    System.Threading.Thread.Sleep(2000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (FACT.HasExited)
                        {
                            MessageBox.Show(dictionary.Translate("FACTStoppedWorking.CheckLicenseOrDongle!"), dictionary.Translate("Error!"));
                        }
                        else
                        {
                            if (state == DataGeneratorStates.stopped)
                                Close();
                        }
                        btnStartFact.IsEnabled = true;
                        FACT.Dispose();
                    }));
                });
                factChecker.Start();
            }
        }
    }
}
