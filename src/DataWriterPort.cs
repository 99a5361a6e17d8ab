/*
 * Copies the records of one job from a dmslib.DB source into a per-job .mdb file on a background
 * thread, and reports progress through events. Start stores the channel list, SenderInit opens the
 * DB and SenderStart launches the worker. Stop and Close only change the shared state field, which
 * the worker loop polls on each pass. The worker reads one line after lastId, maps the enabled
 * coiled-tubing channels into a MedcoDataFormat record and writes it. A live job writes each
 * record at once, while an archived job writes in batches of 1000 and finishes by itself at the
 * highest id. The four events are invoked directly, so handlers must be attached before Start.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace dorderex
{
    public class DataWriterPort
    {
        /// <summary>
        /// Lifecycle of the worker loop: started becomes working on the first pass, done and
        /// stopped each report their status once and move to closed, and closed or programClosed
        /// end the loop.
        /// </summary>
        public enum State
        {
            started,
            working,
            stopped,
            done,
            closed,
            programClosed
        }

        /// <summary>
        /// Raised with true when the worker gives up after a file error or when an archived job
        /// finishes.
        /// </summary>
        public event GeneratingDone generatingDone;
        public delegate void GeneratingDone(bool done);
        dct.LngDictionary dictionary;

        /// <summary>
        /// Carries the text of labelSent each time RefreshLabelSend runs.
        /// </summary>
        public event DataCnt dataCnt;
        public delegate void DataCnt(string cnt);
        /// <summary>
        /// Raised after each record is read from the DB, before it is written to the file.
        /// </summary>
        public event DataSent dataSent;
        public delegate void DataSent();
        public event DataSenderStatus dataSenderStatus;
        public delegate void DataSenderStatus(string status);

        public string JobName { get; set; }
        public string DatabaseFilename { get; set; }
        public string labelSent { get; set; }

        /// <summary>
        /// Mirrors lastId after each successful read and is shown through labelSent.
        /// </summary>
        int sent = 0;
        bool exportModifiedData = false;
        dmslib.JobType job = null;
        dmslib.MainData mainData = null;
        public State state = State.stopped;
        dmslib.CoiledTubingSettings coiledTubingSettings = null;
        Window owner = null;
        dmslib.DB db = null;
        /// <summary>
        /// Id of the last record read; 0 means read from the start, and it is set to -1 after the
        /// source shrank and the file was cleared.
        /// </summary>
        int lastId = 0;
        /// <summary>
        /// Highest id last reported by the DB; lastId is compared against it to choose the sleep
        /// time and, for archived jobs, to detect the end.
        /// </summary>
        int theHighestId = 0;
        List<dmslib.ChannelViewType> channelList = new List<dmslib.ChannelViewType>();
        bool isArchiveJob = false;

        public DataWriterPort(Window owner, dct.LngDictionary dictionary, bool exportModifiedData, dmslib.JobType job, dmslib.MainData mainData, dmslib.CoiledTubingSettings coiledTubingSettings)
        {
            this.owner = owner;
            this.dictionary = dictionary;
            this.exportModifiedData = exportModifiedData;
            this.job = job;
            this.mainData = mainData;
            this.coiledTubingSettings = coiledTubingSettings;

            DatabaseFilename = GetDatabaseFileName();

            // A job with a stop time is treated as complete, so its records are batched and the
            // worker ends on its own after the last one.
            if (job.stopJob != default(DateTime)) isArchiveJob = true;
        }

        public string GetDatabaseFileName()
        {
            // The name is the job identifier plus .mdb inside MainWindow.ctDBFiles, so each job
            // gets its own file.
            return System.IO.Path.Combine(MainWindow.ctDBFiles, job.identifier + ".mdb");
        }

        /// <summary>
        /// Publishes the current count and creates the DB object the worker reads from; it must run
        /// before SenderStart.
        /// </summary>
        public void SenderInit()
        {
            RefreshLabelSend();
            db = new dmslib.DB(mainData);
        }

        public void SenderStart()
        {
            // Set before the thread starts so that the first loop pass sees started and reports
            // working.
            state = State.started;
            
            Thread thread = new Thread(() =>
            {
                string message = "";
                dmslib.DatabaseFileManager dbManager = new dmslib.DatabaseFileManager(DatabaseFilename);
                List<dmslib.DatabaseFileManager.MedcoDataFormat> list = new List<dmslib.DatabaseFileManager.MedcoDataFormat>();

                // On failure the state becomes closed, so the while loop below never runs.
                if (dbManager.CreateDatabaseFile(out message, true, coiledTubingSettings) == false)
                {
                    MessageBox.Show(message);
                    state = State.closed;
                    generatingDone(true);
                }

                dataSenderStatus(dictionary.Translate(state.ToString()));

                // The state is written by Stop and Close on another thread and read here on every
                // pass.
                while (state != State.programClosed && state != State.closed)
                {
                    switch (state)
                    {
                        case State.started:
                            state = State.working;
                            dataSenderStatus(dictionary.Translate(state.ToString()));
                            break;

                        case State.working:
                            // The highest id is queried only once all known records are read, so a
                            // busy copy does not ask for it on every record.
                            if (lastId >= theHighestId)
                            {
                                theHighestId=db.ReadTheHighestId(channelList);
                                // If the source's highest id fell below what was already copied,
                                // the file is cleared and reading restarts from -1.
                                if (theHighestId < lastId)
                                {
                                    lastId = -1;
                                    if (dbManager.ClearDataInDbFile(out message) == false)
                                    {
                                        MessageBox.Show(message);
                                        state = State.closed;
                                        generatingDone(true);
                                    }
                                }
                            }

                            List<float> aRecord;
                            DateTime dt;
                            int newLastId = -1;
                            int tempTheHighestId = 0;
                            int recordIndex = 0;

                            // Reads the next line after lastId for all channels; on success it
                            // returns the values, their timestamp, the new last id and the new
                            // highest id.
                            if (db.ReadDataLineAllChannels(lastId, channelList, exportModifiedData, out aRecord, out dt, out newLastId, out tempTheHighestId))
                            {
                                lastId = newLastId;
                                theHighestId = tempTheHighestId;
                                sent = lastId;
                                dataSent();

                                dmslib.DatabaseFileManager.MedcoDataFormat s = new dmslib.DatabaseFileManager.MedcoDataFormat();
                                s.dateTime = dt;
                                // recordIndex advances only for enabled channels, so values are
                                // taken in order; with only channels 0 and 2 enabled, depth takes
                                // aRecord[0] and wellHeadPressure takes aRecord[1]. Disabled
                                // fields are written as 0.
                                if (coiledTubingSettings.Channels[0].isEnabled)
                                    s.depth = aRecord[recordIndex++];
                                else s.depth = 0;
                                if (coiledTubingSettings.Channels[1].isEnabled)
                                    s.tubePressure= aRecord[recordIndex++];
                                else s.tubePressure = 0;
                                if (coiledTubingSettings.Channels[2].isEnabled)
                                    s.wellHeadPressure = aRecord[recordIndex++];
                                else s.wellHeadPressure = 0;
                                // Channel 3 is heavy weight and channel 4 is light weight. With
                                // both enabled, weight is heavy minus light after any sign
                                // inversion, e.g. heavy 500 and an inverted light of 20 give 500 -
                                // (-20) = 520. Channel 4 is read only when channel 3 is enabled.
                                if (coiledTubingSettings.Channels[3].isEnabled)
                                {
                                    float heavyWeight = aRecord[recordIndex++];
                                    if (coiledTubingSettings.Channels[3].IsInverted)
                                        heavyWeight = -1 * heavyWeight;
                                    if (coiledTubingSettings.Channels[4].isEnabled == false)
                                        s.weight = heavyWeight;
                                    else
                                    {
                                        float lightWeight = aRecord[recordIndex++];
                                        if (coiledTubingSettings.Channels[4].IsInverted)
                                            lightWeight = -1 * lightWeight;
                                        s.weight = heavyWeight - lightWeight;
                                    }
                                }
                                else s.weight = 0;
                                if (coiledTubingSettings.Channels[5].isEnabled)
                                    s.pumpRate = aRecord[recordIndex++];
                                else s.pumpRate = 0;
                                if (coiledTubingSettings.Channels[6].isEnabled)
                                    s.pumpTotal = aRecord[recordIndex++];
                                else s.pumpTotal = 0;
                                if (coiledTubingSettings.Channels[7].isEnabled)
                                    s.n2Rate = aRecord[recordIndex++];
                                else s.n2Rate = 0;
                                if (coiledTubingSettings.Channels[8].isEnabled)
                                    s.n2Total = aRecord[recordIndex++];
                                else s.n2Total = 0;
                                if (coiledTubingSettings.Channels[9].isEnabled)
                                    s.flowbackRate = aRecord[recordIndex++];
                                else s.flowbackRate = 0;
                                if (coiledTubingSettings.Channels[10].isEnabled)
                                    s.speed = aRecord[recordIndex++];
                                else s.speed = 0; 
                                
                                // Archived jobs buffer records and write 1000 at a time, while
                                // live jobs write each record immediately so the file keeps up
                                // with the source.
                                if (isArchiveJob)
                                {
                                    list.Add(s);
                                    if (list.Count >= 1000)
                                    {
                                        if (dbManager.AddRecordToDbFile(list, coiledTubingSettings, out message) == false)
                                        {
                                            MessageBox.Show(message);
                                            state = State.closed;
                                            generatingDone(true);
                                        }

                                        list.Clear();
                                    }
                                }
                                else
                                {
                                    if (dbManager.AddRecordToDbFile(s, coiledTubingSettings, out message) == false)
                                    {
                                        MessageBox.Show(message);
                                        state = State.closed;
                                        generatingDone(true);
                                    }
                                }

                                RefreshLabelSend();
                            }
                            else if (tempTheHighestId < lastId)
                            {
                                lastId = 0;
                                RefreshLabelSend();
                            }

                            if (isArchiveJob)
                            {
                                // Reaching the highest id on an archived job flushes the rest of
                                // the batch, tells the user the file was created and switches to
                                // done.
                                if (lastId == theHighestId)
                                {
                                    if(list.Count>0)
                                    {
                                        if (dbManager.AddRecordToDbFile(list, coiledTubingSettings, out message) == false)
                                        {
                                            MessageBox.Show(message);
                                            state = State.closed;
                                            generatingDone(true);
                                        }
                                        list.Clear();
                                    }

                                    MessageBox.Show(dictionary.Translate("File")+": '"+DatabaseFilename+"' "+dictionary.Translate("hasBeenCreated"));
                                    state = State.done;
                                    generatingDone(true);
                                    
                                }
                            }

                            break;
 
                        // Reports done once and closes the loop; lastId is reset so that
                        // RefreshLabelSend shows 0.
                        case State.done:
                            dataSenderStatus(dictionary.Translate(state.ToString()));
                            state = State.closed;
                            lastId = 0;
                            break;

                        // Stop ends up here: a partly filled batch is still written before
                        // closing, and a write error is only shown, without raising
                        // generatingDone.
                        case State.stopped:
                            if (list.Count > 0)
                            {
                                if (dbManager.AddRecordToDbFile(list, coiledTubingSettings, out message) == false)
                                    MessageBox.Show(message);
                                list.Clear();
                            }
                            dataSenderStatus(dictionary.Translate(state.ToString()));
                            state = State.closed;
                            lastId = 0;
                            break;
                        case State.closed:
                            break;
                    }

                    // Sleeps 200 ms when caught up with the source and 1 ms while records remain,
                    // so a backlog drains fast and idle polling stays light.
                    if (lastId == theHighestId)
                        System.Threading.Thread.Sleep(200);
                    else System.Threading.Thread.Sleep(1);
                }
            });

            // A background thread does not keep the process alive when the program exits.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// channelList must be set before SenderInit and the worker, because both use it.
        /// </summary>
        public void Start(List<dmslib.ChannelViewType> channelList)
        {
            this.channelList = channelList;

            SenderInit();
            SenderStart();
            state = State.started;
            RefreshLabelSend();
        }

        /// <summary>
        /// Only signals the worker; the buffered flush and the status report happen on the worker's
        /// next pass.
        /// </summary>
        public void Stop()
        {
            state = State.stopped;
            RefreshLabelSend();
        }

        /// <summary>
        /// Ends the loop at its next check without reaching the stopped case, so buffered records
        /// are not flushed.
        /// </summary>
        public void Close()
        {
            state = State.programClosed;
        }

        public void RefreshLabelSend()
        {
            // A lastId of 0 means nothing has been copied yet or a reset happened, so the shown
            // count is forced to 0.
            if (lastId == 0) sent = 0;

            labelSent = string.Format("{0}",sent);
            dataCnt(labelSent);
        }
    }
}
