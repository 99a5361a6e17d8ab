/*
 * Stand-in for dmslib's data types (the maker's library can't be had): the DMS jobs, devices and
 * channels, and the coiled-tubing channel settings saved as cts.cfg. Only the members src/ uses.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dmslib
{
    /// <summary>
    /// src/ names the type only.
    /// </summary>
    public class UnitListType
    {
    }

    public class ServerIpAndPortType
    {
        public string ip;
        public string port;
    }

    public class DatabaseType
    {
        public string ip;
        public string port;
        public List<JobType> jobList = new List<JobType>();
    }

    /// <summary>
    /// A job without a stop time (default) is a live job.
    /// </summary>
    public class JobType
    {
        public string name;
        public string identifier;
        public DateTime startJob;
        public DateTime stopJob;
        public List<UnitType> unitList = new List<UnitType>();
    }

    /// <summary>
    /// A device of a job.
    /// </summary>
    public class UnitType
    {
        public string connection;
        public string nameUser;
        public List<ChannelType> channelList = new List<ChannelType>();
    }

    /// <summary>
    /// unit is the key of the channel's unit in the unit table.
    /// </summary>
    public class ChannelType
    {
        public string name;
        public string nameUser;
        public string unit;
        public string unitUser;
    }

    /// <summary>
    /// A channel chosen for writing: value in base unit = value × A0 + B0, and the chosen unit's
    /// value = (value in base unit − B1) / A1.
    /// </summary>
    public class ChannelViewType
    {
        public string serverIp;
        public string serverPort;
        public string identifier;
        public string unitConnection;
        public string unitName;
        public string channelName;
        public string channelNameUser;
        public string channelUnitName;
        public string channelUnitNameUser;
        public double A0;
        public double B0;
        public double A1;
        public double B1;
    }

    public class LDData
    {
        public CoiledTubingSettings coiledTubingSettings;
    }

    public class CoiledTubingSettings
    {
        /// <summary>
        /// In the order of Channels, which MainWindow and DataWriterPort read by index.
        /// </summary>
        public enum CoiledTubingChannels
        {
            depth,
            pressurePipe,
            pressureReel,
            weightPipe,
            weightStuff,
            fluidFlowIn,
            fluidVolumeIn,
            specificFluidFlowIn,
            specificFluidVolumeIn,
            fluidFlowOut,
            time
        }

        public class CTFChannelData
        {
            public CoiledTubingChannels Channel;
            public bool isEnabled;
            public bool IsInverted;
            public bool CanInvert;
            public string SelectedUnit;
            public ChannelViewType ChannelData;
        }

        public string FACTFilepath = "";

        [XmlIgnore]
        public List<CTFChannelData> Channels = new List<CTFChannelData>();

        /// <summary>
        /// XmlSerializer adds a list's items to the channels the constructor filled, but sets an
        /// array whole, so the channels are written and read through this array.
        /// </summary>
        [XmlArray("Channels")]
        public CTFChannelData[] ChannelArray
        {
            get { return Channels?.ToArray(); }
            set { Channels = new List<CTFChannelData>(value); }
        }

        public CoiledTubingSettings()
        {
            foreach (CoiledTubingChannels channel in Enum.GetValues(typeof(CoiledTubingChannels)))
            {
                Channels.Add(new CTFChannelData
                {
                    Channel = channel,
                    CanInvert = channel == CoiledTubingChannels.weightPipe || channel == CoiledTubingChannels.weightStuff
                });
            }
        }
    }
}
