using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Microsoft.Win32;

namespace QuickBuilder.Util
{
    /// <summary>
    /// The recent projects, newest first, shown in a menu list and kept in the registry under
    /// &lt;key&gt;\MRU as values "0".."7", with "Date": the latest UTC time (ticks) a project was
    /// added, which the licence check reads as the last save date.
    /// </summary>
    public class MRUManager
    {
        private const int Max = 8;
        private readonly string regKey;
        private readonly List<string> files = new List<string>();
        private ListTool list;

        public MRUManager(string regKey)
        {
            this.regKey = regKey + @"\MRU";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(this.regKey);
            if (key == null)
                return;
            for (int i = 0; i < Max; i++)
            {
                string f = key.GetValue(i.ToString()) as string;
                if (!string.IsNullOrEmpty(f))
                    files.Add(f);
            }
            key.Close();
        }

        public DateTime GetDate()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(regKey);
            string ticks = key == null ? null : key.GetValue("Date") as string;
            if (key != null)
                key.Close();
            return ticks == null ? DateTime.MinValue : new DateTime(long.Parse(ticks), DateTimeKind.Utc);
        }

        public void SetDate(DateTime date)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(regKey);
            key.SetValue("Date", date.Ticks.ToString());
            key.Close();
        }

        /// <summary>
        /// Shows the list in the given menu tool from now on.
        /// </summary>
        public void Initialize(Form owner, ListTool list)
        {
            this.list = list;
            update();
        }

        public void Add(string file)
        {
            files.Remove(file);
            files.Insert(0, file);
            if (files.Count > Max)
                files.RemoveAt(Max);
            if (DateTime.UtcNow > GetDate())
                SetDate(DateTime.UtcNow);
            update();
        }

        public void Remove(string file)
        {
            files.Remove(file);
            update();
        }

        private void update()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(regKey);
            for (int i = 0; i < Max; i++)
                key.SetValue(i.ToString(), i < files.Count ? files[i] : "");
            key.Close();
            if (list == null)
                return;
            list.ListToolItems.Clear();
            foreach (string f in files)
                list.ListToolItems.Add(f).Text = f;
        }
    }
}
