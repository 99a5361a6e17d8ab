/*
 * Dialog that maps each coiled-tubing channel slot to a unit and channel of the selected database
 * and job, and fills in the conversion factors for each slot. On load, RefreshChannelList builds
 * one ucSettingsField row per slot. Row changes go to ucsf_SettingsChanged, which keeps the heavy
 * and light weight rows consistent and rebuilds the weight formula label. OK runs CheckData and,
 * if it passes, writes every row back into coiledTubingSettings, and ShowWindow returns whether
 * that happened. Row i always corresponds to Channels[i], and rows 3 and 4 are heavy and light
 * weight.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace dorderex
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : Window
    {
        private dmslib.CoiledTubingSettings coiledTubingSettings = null;
        private dct.LngDictionary dictionary = null;
        private List<dmslib.DatabaseType> dbList = null;
        /// <summary>
        /// Must point at existing entries in dbList and its jobList, since every lookup indexes
        /// them directly.
        /// </summary>
        private int currentDbIndex = -1, currentJobIndex = -1;
        /// <summary>
        /// Set only by a successful OK, so closing by Cancel or by the window frame yields false.
        /// </summary>
        private bool done = false;
        private dmslib.UnitConverter unitConverter = null;

        public Settings(dmslib.CoiledTubingSettings coiledTubingSettings, List<dmslib.DatabaseType> dbList, int currentDbIndex, int currentJobIndex, dct.LngDictionary dictionary, dmslib.UnitConverter unitConverter)
        {
            this.coiledTubingSettings = coiledTubingSettings;
            this.dbList = dbList;
            this.currentDbIndex = currentDbIndex;
            this.currentJobIndex = currentJobIndex;
            this.dictionary = dictionary;
            this.unitConverter = unitConverter;
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the dialog closes, then reports whether the settings were saved.
        /// </summary>
        public bool ShowWindow()
        {
            this.ShowDialog();
            return done;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshChannelList();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckData() == true)
            {
                for (int i=0; i< lvChannels.Items.Count; i++)
                {
                    ucSettingsField ucsf = (lvChannels.Items[i] as ucSettingsField);
                    // Row i maps to Channels[i] because RefreshChannelList adds one row per
                    // channel in the same order.
                    coiledTubingSettings.Channels[i].IsInverted = ucsf.cbInvert.IsChecked.Value;

                    // Uses the channel's own isEnabled flag; a disabled channel loses its
                    // ChannelData.
                    if (coiledTubingSettings.Channels[i].isEnabled==false)
                        coiledTubingSettings.Channels[i].ChannelData = null;
                    else
                    {
                        // A new ChannelData is built from the chosen database, job, unit and
                        // channel, using the combo box indexes as list indexes.
                        coiledTubingSettings.Channels[i].ChannelData = new dmslib.ChannelViewType();

                        coiledTubingSettings.Channels[i].ChannelData.serverIp = dbList[currentDbIndex].ip;
                        coiledTubingSettings.Channels[i].ChannelData.serverPort = dbList[currentDbIndex].port;
                        coiledTubingSettings.Channels[i].ChannelData.identifier = dbList[currentDbIndex].jobList[currentJobIndex].identifier;
                        coiledTubingSettings.Channels[i].ChannelData.unitConnection = dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].connection;
                        coiledTubingSettings.Channels[i].ChannelData.unitName = dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].nameUser;
                        coiledTubingSettings.Channels[i].ChannelData.channelName = dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].channelList[ucsf.cbChannelName.SelectedIndex].name;
                        coiledTubingSettings.Channels[i].ChannelData.channelNameUser = dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].channelList[ucsf.cbChannelName.SelectedIndex].nameUser;
                        // Each ucsf.units entry is a string array whose first element is the
                        // stored unit name, while the user name is the combo's shown item.
                        coiledTubingSettings.Channels[i].ChannelData.channelUnitName = ucsf.units[ucsf.cbChannelUnit.SelectedIndex][0];
                        coiledTubingSettings.Channels[i].ChannelData.channelUnitNameUser = (string)ucsf.cbChannelUnit.SelectedItem;

                        // Source parameters come from the channel's own unit and destination
                        // parameters from the chosen unit; their factor and offset are stored as
                        // A0/B0 and A1/B1.
                        dmslib.UnitConverter.unitType srcUt = unitConverter.GetUnitParameters(dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].channelList[ucsf.cbChannelName.SelectedIndex].unit);
                        dmslib.UnitConverter.unitType dstUt = unitConverter.GetUnitParameters(ucsf.units[ucsf.cbChannelUnit.SelectedIndex][0]);
                        
                        coiledTubingSettings.Channels[i].ChannelData.A0 = srcUt.factor;
                        coiledTubingSettings.Channels[i].ChannelData.B0 = srcUt.offset;
                        coiledTubingSettings.Channels[i].ChannelData.A1 = dstUt.factor;
                        coiledTubingSettings.Channels[i].ChannelData.B1 = dstUt.offset;
                    }
                }

                done = true;
                Close();
            }  
        }

        /// <summary>
        /// Stops at the first checked row with a problem, paints the faulty control red and returns
        /// false. Fields that pass are reset to white or black, so a corrected error clears on the
        /// next OK. The checks run in order: unit, channel, unit compatibility, target unit.
        /// </summary>
        private bool CheckData()
        {
            bool isChannelSelected = false;
            for (int i = 0; i < lvChannels.Items.Count; i++)
            {
                ucSettingsField ucsf = (lvChannels.Items[i] as ucSettingsField);
                if (ucsf.cbChannel.IsChecked==true)
                {
                    isChannelSelected = true;

                    if (ucsf.cbUnitName.SelectedIndex == -1)
                    {
                        ucsf.cbUnitName.Background= System.Windows.Media.Brushes.Red;
                        return false;
                    }
                    else ucsf.cbUnitName.Background = System.Windows.Media.Brushes.White;

                    if (ucsf.cbChannelName.SelectedIndex == -1)
                    {
                        ucsf.cbChannelName.Background = System.Windows.Media.Brushes.Red;
                        return false;
                    }
                    else
                    {
                        ucsf.cbChannelName.Background = System.Windows.Media.Brushes.White;
                        bool isOK = false;
                        // The channel's unit must be the first element of some ucsf.units array;
                        // otherwise the channel name text turns red and the check fails.
                        foreach (string[] s in ucsf.units)
                        {
                            if (s[0] == dbList[currentDbIndex].jobList[currentJobIndex].unitList[ucsf.cbUnitName.SelectedIndex].channelList[ucsf.cbChannelName.SelectedIndex].unit)
                            {
                                isOK = true;
                                break;
                            }
                        }
                        
                        if (isOK == false)
                        {
                            ucsf.cbChannelName.Foreground = System.Windows.Media.Brushes.Red;
                            return false;
                        }
                        else ucsf.cbChannelName.Foreground = System.Windows.Media.Brushes.Black;
                    }

                    if (ucsf.cbChannelUnit.SelectedIndex == -1)
                    {
                        ucsf.cbChannelUnit.Background = System.Windows.Media.Brushes.Red;
                        return false;
                    }
                    else ucsf.cbChannelUnit.Background = System.Windows.Media.Brushes.White;
                }
            }

            // Valid rows are not enough; at least one row must be checked.
            if (isChannelSelected == false)
            {
                MessageBox.Show(dictionary.Translate("NoChannelSelected"), dictionary.Translate("Error"));
                return false;
            }

            return true;
        }

        private void RefreshChannelList()
        {
            // Each row is built from the selected job and its own channel slot, and the list is
            // cleared first so that rows are not duplicated.
            dmslib.JobType job = dbList[currentDbIndex].jobList[currentJobIndex];
            lvChannels.Items.Clear();

            for (int i = 0; i < coiledTubingSettings.Channels.Count; i++)
            {
                ucSettingsField ucsf = new ucSettingsField(job, coiledTubingSettings.Channels[i], dictionary, unitConverter);
                ucsf.SettingsChanged += new ucSettingsField.SettingsChangedEvent(ucsf_SettingsChanged);
                ucsf.HorizontalAlignment = HorizontalAlignment.Stretch;

                // Adds extra top space before row 3 to separate the weight rows from the first
                // three.
                if (i == 3)
                {
                    ucsf.Margin = new Thickness(0, 15, 0, 0);
                }

                lvChannels.Items.Add(ucsf);
            }
        }

        /// <summary>
        /// Keeps the weight pair consistent by updating both the checkboxes and the settings flags.
        /// Unchecking heavy weight also unchecks light weight, and checking light weight also
        /// checks heavy weight. This matches DataWriterPort, which reads channel 4 only when
        /// channel 3 is enabled. Any change then refreshes the formula.
        /// </summary>
        private void ucsf_SettingsChanged(object sender)
        {
            if (sender is CheckBox)
            {
                CheckBox checkBox = (sender as CheckBox);
                if (checkBox.Name == "cbChannel")
                {
                    ucSettingsField tHeavyWeight = (lvChannels.Items[3] as ucSettingsField);
                    ucSettingsField tLightWeight = (lvChannels.Items[4] as ucSettingsField);

                    if (tHeavyWeight.cbChannel == checkBox)
                    {
                        if (tHeavyWeight.cbChannel.IsChecked == false)
                        {
                            tLightWeight.cbChannel.IsChecked = false;
                            coiledTubingSettings.Channels[4].isEnabled = false;
                        }
                    }
                    else if (tLightWeight.cbChannel == checkBox)
                    {
                        if (tLightWeight.cbChannel.IsChecked == true)
                        {
                            tHeavyWeight.cbChannel.IsChecked = true;
                            coiledTubingSettings.Channels[3].isEnabled = true;
                        }
                    }
                }
            }

            RefreshFormula();
        }

        /// <summary>
        /// Labels row 3 heavy weight when light weight is checked and plain weight otherwise. The
        /// formula shows only when both rows are checked and have a unit and channel. With both
        /// inverted it reads Weight = - heavy - (-light), using the translated names, which mirrors
        /// the subtraction in DataWriterPort.
        /// </summary>
        private void RefreshFormula()
        {
            // Cleared first so that an early return leaves no outdated formula.
            lblWeightFormula.Content = "";
            ucSettingsField tHeavyWeight = (lvChannels.Items[3] as ucSettingsField);
            ucSettingsField tLightWeight = (lvChannels.Items[4] as ucSettingsField);

            if (tLightWeight.cbChannel.IsChecked == true)
            {
                tHeavyWeight.cbChannel.Content = dictionary.Translate("Channel_HeavyWeight");
            }
            else
            {
                tHeavyWeight.cbChannel.Content = dictionary.Translate("Channel_Weight");
            }

            if (tHeavyWeight.cbChannel.IsChecked == false || tHeavyWeight.cbUnitName.SelectedIndex == -1 || tHeavyWeight.cbChannelName.SelectedIndex == -1)
                return;

            if (tLightWeight.cbChannel.IsChecked == false || tLightWeight.cbUnitName.SelectedIndex == -1 || tLightWeight.cbChannelName.SelectedIndex == -1)
                return;

            string txtHeavyWeight = dictionary.Translate("Channel_HeavyWeight");

            lblWeightFormula.Content = "Weight = ";
            if (tHeavyWeight.cbInvert.IsChecked == true)
                lblWeightFormula.Content += "- ";
            lblWeightFormula.Content += txtHeavyWeight;

            string txtLightWeight = dictionary.Translate("Channel_LightWeight");
            lblWeightFormula.Content += " - ";
            if (tLightWeight.cbInvert.IsChecked == false)
                lblWeightFormula.Content += txtLightWeight;
            else
                lblWeightFormula.Content += "(-" + txtLightWeight + ")";
        }
    }
}
