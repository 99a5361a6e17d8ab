/*
 * Edits one coiled-tubing channel's settings through a row of controls tied to a CTFChannelData
 * passed in by the caller. The constructor picks the unit list by channel kind and fills the unit,
 * invert and enable controls. The first Loaded then fills the device list from the job and
 * selects the device and channel recorded in ChannelData. The enable flag and unit key are written
 * straight into the shared CTFChannelData. Device, channel, invert and enable changes raise
 * SettingsChanged, with the changed control as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using dct;
using dmslib;
using static dmslib.CoiledTubingSettings;

namespace dorderex
{
    /// <summary>
    /// Interaction logic for UCSettingsField.xaml
    /// </summary>
    public partial class ucSettingsField : UserControl
    {
        public delegate void SettingsChangedEvent(object sender);
        public event SettingsChangedEvent? SettingsChanged;

        LngDictionary? dictionary = null;

        /// <summary>
        /// Shared with the caller, so isEnabled and SelectedUnit changes made here are visible to
        /// it without reading the controls.
        /// </summary>
        CoiledTubingSettings.CTFChannelData ctfChannelData = null;

        JobType? job = null;

        UnitConverter? unitConverter = null;
        /// <summary>
        /// Each entry holds a unit key at [0], which is what SelectedUnit stores, and a second
        /// string at [1] used with it for the display text. Entries are in the same order as the
        /// items of cbChannelUnit.
        /// </summary>
        public List<string[]>? units = null;

        public ucSettingsField(JobType job, CoiledTubingSettings.CTFChannelData ctfChannelData, LngDictionary dictionary, UnitConverter unitConverter)
        {
            this.unitConverter = unitConverter;
            this.dictionary = dictionary;
            this.ctfChannelData = ctfChannelData;
            this.job = job;
            InitializeComponent();

            if (!ctfChannelData.CanInvert) cbInvert.Visibility = Visibility.Collapsed; else cbInvert.IsChecked = ctfChannelData.IsInverted;

            if (ctfChannelData.Channel == CoiledTubingChannels.depth) units = unitConverter.GetUnitNames("length");
            else if (ctfChannelData.Channel == CoiledTubingChannels.pressurePipe
                || ctfChannelData.Channel == CoiledTubingChannels.pressureReel) units = unitConverter.GetUnitNames("pressure");
            else if (ctfChannelData.Channel == CoiledTubingChannels.weightPipe
                || ctfChannelData.Channel == CoiledTubingChannels.weightStuff) units = unitConverter.GetUnitNames("weight and mass");
            else if (ctfChannelData.Channel == CoiledTubingChannels.fluidFlowIn
                || ctfChannelData.Channel == CoiledTubingChannels.fluidFlowOut) units = unitConverter.GetUnitNames("volume flow rate");
            else if (ctfChannelData.Channel == CoiledTubingChannels.fluidVolumeIn) units = unitConverter.GetUnitNames("volume");
            else if (ctfChannelData.Channel == CoiledTubingChannels.specificFluidFlowIn) units = unitConverter.GetUnitNames("specific volume flow rate");
            else if (ctfChannelData.Channel == CoiledTubingChannels.specificFluidVolumeIn) units = unitConverter.GetUnitNames("specific volume");
            else if (ctfChannelData.Channel == CoiledTubingChannels.time) units = unitConverter.GetUnitNames("speed");

            for (int i = 0; i < units.Count; i++)
            {
                cbChannelUnit.Items.Add(dictionary.ExcludeTranslation(units[i][1], units[i][0]));
                // Selects the row whose key equals the stored unit; if none matches, SelectedIndex
                // stays -1 and no unit is shown.
                if (units[i][0] == ctfChannelData.SelectedUnit) cbChannelUnit.SelectedIndex = i;
            }

            cbChannel.IsChecked = ctfChannelData.isEnabled;

            cbChannel.Content = dictionary.Translate(ctfChannelData.Channel.ToString());

            SettingsChanged += UCSettingsField_SettingsChanged;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again each time the row is put back into the list, so the devices are
            // filled once.
            Loaded -= UserControl_Loaded;

            // Devices are added in unitList order, so a combo index is also an index into
            // job.unitList, which cbUnitName_SelectionChanged relies on.
            for (int i = 0; i < job!.unitList.Count; i++)
            {
                UnitType unit = job.unitList[i];
                cbUnitName.Items.Add($"{unit.nameUser}  (" + unit.connection + ")");

                if (ctfChannelData.ChannelData != null)
                {
                    if (unit.connection == ctfChannelData.ChannelData.unitConnection)
                    {
                        // Setting SelectedIndex raises cbUnitName_SelectionChanged at once, which
                        // refills the channel list and raises SettingsChanged. The list is then
                        // cleared and rebuilt here so the stored channel can be selected as it is
                        // added.
                        cbUnitName.SelectedIndex = i;

                        cbChannelName.Items.Clear();
                        for (int l = 0; l < job.unitList[i].channelList.Count; l++)
                        {
                            ChannelType channel = job.unitList[i].channelList[l];
                            cbChannelName.Items.Add($"{channel.nameUser}  [{channel.unitUser}]");

                            // Matched on the internal name, not the nameUser shown in the list.
                            if (channel.name == ctfChannelData.ChannelData.channelName)
                            {
                                cbChannelName.SelectedIndex = l;
                            }
                        }
                    }
                }
            }

            // Falls back to the first device when ChannelData is null or no connection matched;
            // its channels are listed but none is selected.
            if (cbUnitName.SelectedIndex == -1 && cbUnitName.Items.Count > 0)
            {
                cbUnitName.SelectedIndex = 0;
                cbChannelName.Items.Clear();
                foreach (var channel in job.unitList[cbUnitName.SelectedIndex].channelList) cbChannelName.Items.Add($"{channel.nameUser}  [{channel.unitUser}]");
            }

            // Raised once after setup so listeners see the initial state.
            SettingsChanged?.Invoke(sender);
        }

        private void cbUnitName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first so the previous device's channels never remain; with no device
            // selected the list stays empty.
            cbChannelName.Items.Clear();

            if (cbUnitName.SelectedIndex != -1)
            {
                foreach (var channel in job!.unitList[cbUnitName.SelectedIndex].channelList)
                {
                    cbChannelName.Items.Add($"{channel.nameUser}  [{channel.unitUser}]");
                }
            }


            SettingsChanged?.Invoke(sender);
        }

        private void cbChannelName_DropDownClosed(object sender, EventArgs e)
        {
            SettingsChanged?.Invoke(sender);
        }

        private void cbInvert_Click(object sender, RoutedEventArgs e)
        {
            SettingsChanged?.Invoke(sender);
        }

        private void cbChannel_Click(object sender, RoutedEventArgs e)
        {
            // The check box is two-state and starts from a bool, so IsChecked is not null here.
            ctfChannelData.isEnabled = (bool)cbChannel.IsChecked!;
            SettingsChanged?.Invoke(sender);
        }

        private void UCSettingsField_SettingsChanged(object sender)
        {

        }

        private void cbChannelUnit_DropDownClosed(object sender, EventArgs e)
        {
            // The index maps into units because both were filled in the same order; the key is
            // stored, not the shown text.
            if (cbChannelUnit.SelectedIndex != -1) ctfChannelData.SelectedUnit = units![cbChannelUnit.SelectedIndex][0];
        }
    }
}
