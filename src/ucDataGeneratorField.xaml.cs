/*
 * User control that shows one DataWriterPort's target file, sent count and status, plus a short
 * bar animation whenever a record is sent. The port raises its events on its worker thread, so
 * label updates are passed through the Dispatcher. dataSent starts a DispatcherTimer that grows
 * the rcStatus rectangle to 60 in steps of 6 and shrinks it back, hiding the status label until
 * the cycle ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace dorderex
{
    /// <summary>
    /// Interaction logic for ucDataGeneratorField.xaml
    /// </summary>
    public partial class ucDataGeneratorField : UserControl
    {
        public DataWriterPort dataWriterPort;
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        bool back = false;
        double rectangleWidth = 0;

        public ucDataGeneratorField(DataWriterPort dataWriterPort)
        {
            InitializeComponent();
            this.dataWriterPort = dataWriterPort;

            this.dataWriterPort.dataSent += new DataWriterPort.DataSent(dataWriterPort_dataSent);
            this.dataWriterPort.dataSenderStatus += new DataWriterPort.DataSenderStatus(dataWriterPort_dataSenderStatus);
            this.dataWriterPort.dataCnt += new DataWriterPort.DataCnt(dataWriterPort_dataCnt);
            this.timer.Tick += new EventHandler(Timer_Tick);
             // With 10 ms ticks, one cycle from width 0 takes about 21 ticks: 10 to grow, 1 to
             // turn, 9 to shrink and 1 to stop.
             this.timer.Interval = TimeSpan.FromSeconds(0.01);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbDatabaseFilename.Text = dataWriterPort.DatabaseFilename;
        }

        void dataWriterPort_dataCnt(string cnt)
        {
            lblCnt.Dispatcher.Invoke(new Action(() =>
            {
                lblCnt.Content = cnt;
            }));
        }

        void dataWriterPort_dataSenderStatus(string status)
        {
            lblStatus.Dispatcher.Invoke(new Action(() =>
            {
                lblStatus.Content = status;
            }));
        }

        void dataWriterPort_dataSent()
        {
            StartAnimation();
        }

        private void StartAnimation()
        {
            // dataSent events that arrive while a cycle is running are ignored.
            if (timer.IsEnabled==false)
            {
                timer.Start();
                // The visibility changes go through the Dispatcher because dataSent is raised on
                // the worker thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                lblStatus.Visibility = System.Windows.Visibility.Collapsed;
                rcStatus.Visibility = System.Windows.Visibility.Visible;
                lblStatus.Content = "";
                }));
            }
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // back holds the direction; turning also moves the rectangle's anchor, so it grows
                // from the left and shrinks toward the right.
                if (back == false)
                {
                    if (rectangleWidth < 60)
                    {
                        rectangleWidth += 6;
                    }
                    else
                    {
                        back = true;
                        rcStatus.HorizontalAlignment = HorizontalAlignment.Right;
                    }
                }
                else
                {
                    if (rectangleWidth > 6)
                    {
                        rectangleWidth -= 6;
                    }
                    else
                    {
                        // At width 6 the cycle ends: the anchor returns to the left, the label
                        // reappears and the timer stops, and the next cycle starts from 6.
                        back = false;
                        rcStatus.HorizontalAlignment = HorizontalAlignment.Left;

                        lblStatus.Visibility = System.Windows.Visibility.Visible;
                        rcStatus.Visibility = System.Windows.Visibility.Hidden;
                        timer.Stop();
                    }
                }

                rcStatus.Width = rectangleWidth;
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException during a tick stops the animation instead of letting it
                // repeat on every tick.
                timer.Stop();
            }
        }
    }
}
