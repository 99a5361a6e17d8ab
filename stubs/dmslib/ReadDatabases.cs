/*
 * Stand-in for dmslib's job chooser (the maker's library can't be had): a modal window that lists
 * the jobs of each server, read from that server's DMS database (see DB).
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using dct;

namespace dmslib
{
    public class ReadDatabases : Window
    {
        public class JobRow
        {
            public string Server { get; set; }
            public string Name { get; set; }
            public string Identifier { get; set; }
            public int DbIndex { get; set; }
            public int JobIndex { get; set; }
        }

        List<ServerIpAndPortType> serverList;
        MainData mainData;
        ListView lvJobs = new ListView();

        /// <summary>
        /// The stand-in reads every server anew, so dbList, the caller's list, is not read.
        /// </summary>
        public ReadDatabases(List<DatabaseType> dbList, List<ServerIpAndPortType> serverList, MainData mainData, LngDictionary dictionary)
        {
            this.serverList = serverList;
            this.mainData = mainData;

            Title = dictionary.Translate("ChooseJob");
            Width = 600;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            GridView view = new GridView();
            foreach (string column in new[] { "Server", "Name", "Identifier" })
                view.Columns.Add(new GridViewColumn { Header = dictionary.Translate(column), DisplayMemberBinding = new Binding(column) });
            lvJobs.View = view;
            lvJobs.SelectionMode = SelectionMode.Single;

            Button btnOK = new Button { Content = dictionary.Translate("OK"), Width = 80, Margin = new Thickness(0, 0, 5, 0), IsDefault = true };
            btnOK.Click += (sender, e) => { if (lvJobs.SelectedItem != null) DialogResult = true; };
            Button btnCancel = new Button { Content = dictionary.Translate("Cancel"), Width = 80, IsCancel = true };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0) };
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            DockPanel panel = new DockPanel { Margin = new Thickness(5) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(lvJobs);
            Content = panel;
        }

        /// <summary>
        /// One DatabaseType a server, and the indexes of the chosen job, or -1 and -1 on Cancel.
        /// </summary>
        public List<DatabaseType> ShowWindow(Window owner, out int dbIndex, out int jobIndex)
        {
            List<DatabaseType> dbList = new List<DatabaseType>();
            foreach (ServerIpAndPortType server in serverList)
            {
                DatabaseType db = new DatabaseType { ip = server.ip, port = server.port };
                try
                {
                    db.jobList = DB.ReadJobs(DB.GetConnectionString(server.ip, mainData));
                }
                catch (Exception ex)
                {
                    // A server whose file can't be read shows no jobs.
                    MyLog.Write(mainData, "ReadDatabases " + server.ip + ": " + ex.Message);
                }

                for (int i = 0; i < db.jobList.Count; i++)
                    lvJobs.Items.Add(new JobRow { Server = server.ip, Name = db.jobList[i].name, Identifier = db.jobList[i].identifier, DbIndex = dbList.Count, JobIndex = i });
                dbList.Add(db);
            }

            Owner = owner;
            dbIndex = -1;
            jobIndex = -1;
            if (ShowDialog() == true)
            {
                JobRow row = (JobRow)lvJobs.SelectedItem;
                dbIndex = row.DbIndex;
                jobIndex = row.JobIndex;
            }
            return dbList;
        }
    }
}
