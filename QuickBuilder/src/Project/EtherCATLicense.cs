using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using CTCThreadLib;
using CTCThreadLib.Threading;
using QuickBuilder.ProjectResources;
using QuickBuilder.Util;
using QuickBuilder;
using LorsaLia;
using System.IO;

namespace QuickBuilder.Project
{
    public class EtherCATLicense : Form
    {
        public void updateTitle(ControllerResource cnode)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    updateTitle(cnode);
                }));
            }
            else
            {
                this.Text = "EtherCAT License: '" + cnode.FriendlyName + "' (Module #" + activeBoardNumber + ", Slot " + activeSlotNumber + ")";
            }
        }

        private ModuleResource rn;
        private ControllerResource controller;
        private WorkQueue work;
        private bool connected;
        private bool adminMode;

        public string EtherCATDiscovery = "";
        private string update_Response = "";
        private string generatedKey = "";
        private int ain;
        private int aout;
        private int din;
        private int dout;
        private int drives;
        private int options;
        private int activeSlotNumber;
        private int activeBoardNumber;

        private class EcUpdateIOLicense : WorkItem
        {
            private EtherCATLicense ce;

            public EcUpdateIOLicense(EtherCATLicense ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                ScriptingTelnet st = null;

                try
                {
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        string cmd = "set ethercat IO enabled slot " + ce.activeSlotNumber + " " + ce.License_textBox.Text;
                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;

                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("set ethercat") + cmd.Length);

                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);

                        int start;
                        start = ce.EtherCATDiscovery.IndexOf("Drives");

                        if (start == -1) // error on license update, look for ERROR:
                        {
                            start = ce.EtherCATDiscovery.LastIndexOf("ERROR:");

                            if (start >= 0)
                            {
                                ce.update_Response = ce.EtherCATDiscovery.Substring(start);
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  License update failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                        }

                        ce.update_Response = "License update succeeded, reboot required.  Refresh to see new settings.";
                        ce.EtherCATDiscovery = ce.update_Response;
                        st.Disconnect();
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }
                }
                catch (System.Exception ex)
                {
                    ce.update_Response = "ERROR:  " + ex.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                        st.Disconnect();
                }
            }
        }

        private class EcUpdateMACAddress : WorkItem
        {
            private EtherCATLicense ce;

            public EcUpdateMACAddress(EtherCATLicense ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                ScriptingTelnet st = null;

                try
                {
                    if (ce.macid.Length != 17)
                    {
                        MessageBox.Show("Invalid MAC ID length, operation aborted.", "License", MessageBoxButtons.OK);
                        return;
                    }
                    if (ce.macid.Equals("FF.FF.FF.FF.FF.FF") || ce.macid.Equals("00.00.00.00.00.00"))
                    {
                        MessageBox.Show("Invalid MAC Address, operation aborted.", "License", MessageBoxButtons.OK);
                        return;
                    }
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        string cmd = "set ethercat mac address slot " + ce.activeSlotNumber + " " + ce.MAC_textBox.Text;
                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;

                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("set ethercat") + cmd.Length);

                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);

                        int start;
                        start = ce.EtherCATDiscovery.IndexOf("SUCCESS: ");

                        if (start == -1) // error on MAC address update, look for ERROR:
                        {
                            start = ce.EtherCATDiscovery.LastIndexOf("ERROR:");

                            if (start >= 0)
                            {
                                ce.update_Response = ce.EtherCATDiscovery.Substring(start);
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  MAC Address update failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                        }

                        ce.update_Response = "MAC Address update succeeded, reboot required.  Refresh to see new settings.";
                        ce.EtherCATDiscovery = ce.update_Response;
                        st.Disconnect();
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }
                }
                catch (System.Exception ex)
                {
                    ce.update_Response = "ERROR:  " + ex.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                        st.Disconnect();
                }
            }
        }

        private class EcGetIOLicense : WorkItem
        {
            private EtherCATLicense ce;

            public EcGetIOLicense(EtherCATLicense ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                ScriptingTelnet st = null;

                try
                {
                    if (ce.macid.Length != 17)
                    {
                        MessageBox.Show("Invalid MAC ID length, operation aborted.", "License", MessageBoxButtons.OK);
                        return;
                    }
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();
                        string mac = ce.macid.Substring(0, 2) + ce.macid.Substring(3, 2) + ce.macid.Substring(6, 2) +
            ce.macid.Substring(9, 2) + ce.macid.Substring(12, 2) + ce.macid.Substring(15, 2);
                        string settings = " drives " + ce.Drives_textbox.Text + ", din " + ce.DIN_textbox.Text + ", dout " + ce.DOUT_textbox.Text + ", ain "
            + ce.AIN_textbox.Text + ", aout " + ce.AOUT_textbox.Text + ", option " + ce.Option_textBox.Text;

                        string cmd = "gen ethercat lic slot -1 " + mac + settings;

                        ce.generatedKey = "";
                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;

                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf("set ethercat") + cmd.Length);

                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);

                        int start, end;
                        start = ce.EtherCATDiscovery.IndexOf("LICENSE: ");
                        end = ce.EtherCATDiscovery.LastIndexOf("*");
                        if (start == -1)
                        {
                            start = ce.EtherCATDiscovery.LastIndexOf("ERROR:");

                            if (start >= 0)
                            {
                                ce.update_Response = ce.EtherCATDiscovery.Substring(start);
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  License generation failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }

                        }

                        ce.generatedKey = ce.EtherCATDiscovery.Substring(start + 9, end - (start + 9));

                        ce.update_Response = "License generation succeeded.";
                        ce.EtherCATDiscovery = ce.update_Response;
                        st.Disconnect();
                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }
                }
                catch (System.Exception ex)
                {
                    ce.update_Response = "ERROR:  " + ex.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    if (st != null)
                        st.Disconnect();
                }
            }
        }

        private class EcUpdateGetLicenseInfo : WorkItem
        {
            private EtherCATLicense ce;
            private ScriptingTelnet st;

            public EcUpdateGetLicenseInfo(EtherCATLicense ce)
            {
                this.ce = ce;
            }

            public override void Perform()
            {
                try
                {
                    st = new ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);
                    if (st.Connect())
                    {
                        st.WaitForText("Login:  ");
                        st.SendAndWait("admin", "Password:  ");
                        st.SendText(ce.Controller.Password);
                        st.WaitForText(ce.Controller.telnetPrompt());

                        st.ClearSessionLog();

                        // get MAC address first.
                        string cmd = "get ethercat mac address slot " + ce.activeSlotNumber;
                        int offset;
                        if (ce.activeSlotNumber >= 10)
                            offset = 34;
                        else
                            offset = 33;

                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;

                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf(cmd) + offset);

                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);

                        int start;
                        start = ce.EtherCATDiscovery.LastIndexOf("SUCCESS:  MAC Address = ");

                        if (start == -1) // error getting MAC address.
                        {
                            start = ce.EtherCATDiscovery.LastIndexOf("ERROR: Invalid");

                            if (start >= 0)
                            {
                                ce.update_Response = "ERROR:  Firmware needs updating, invalid command.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                            else
                            {
                                ce.update_Response = "ERROR:  MAC Address command request failed.";
                                ce.EtherCATDiscovery = ce.update_Response;
                                st.Disconnect();
                                return;
                            }
                        }

                        ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(start + 24);

                        ce.macid = ce.EtherCATDiscovery.Substring(0, 17);

                        // now get IO Licenses
                        st.ClearSessionLog();

                        cmd = "get ethercat IO enabled slot " + ce.activeSlotNumber;

                        st.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        ce.EtherCATDiscovery = st.SessionLog;

                        if (ce.EtherCATDiscovery.Contains(cmd))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.LastIndexOf(cmd) + offset + 4);

                        if (ce.EtherCATDiscovery.Contains(ce.Controller.telnetPrompt()))
                            ce.EtherCATDiscovery = ce.EtherCATDiscovery.Substring(0, ce.EtherCATDiscovery.Length - 12);
                        // parse string
                        string temp;
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("Drives ") + 7);
                        ce.drives = EtherCATLicense.StringToInt(temp.ToCharArray());
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("DIN ") + 4);
                        ce.din = EtherCATLicense.StringToInt(temp.ToCharArray());
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("DOUT ") + 5);
                        ce.dout = EtherCATLicense.StringToInt(temp.ToCharArray());
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("AIN ") + 4);
                        ce.ain = EtherCATLicense.StringToInt(temp.ToCharArray());
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("AOUT ") + 5);
                        ce.aout = EtherCATLicense.StringToInt(temp.ToCharArray());
                        temp = ce.EtherCATDiscovery.Substring(ce.EtherCATDiscovery.IndexOf("OPTION ") + 7);
                        ce.options = EtherCATLicense.StringToInt(temp.ToCharArray());

                        ce.EtherCATDiscovery = "";
                        ce.update_Response = "IO License information refreshed.";
                        st.Disconnect();

                    }
                    else
                    {
                        ce.update_Response = "ERROR:  No connection.";
                        ce.EtherCATDiscovery = ce.update_Response;
                    }
                }
                catch (System.Exception ex)
                {
                    ce.update_Response = "ERROR:  " + ex.Message;
                    ce.EtherCATDiscovery = ce.update_Response;
                    st.Disconnect();
                }
            }
        }

        public EtherCATLicense(int activeBoardNumber, int activeSlotNumber)
        {
            ain = 0;
            aout = 0;
            din = 0;
            dout = 0;
            drives = 0;
            this.activeSlotNumber = activeSlotNumber;
            this.activeBoardNumber = activeBoardNumber;
            InitializeComponent();
        }

        public ControllerResource Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        public void refresh(ControllerResource _controller)
        {

            Controller = _controller;

            updateTitle(Controller);


            setStatusText("Updating...");


            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateGetLicenseInfo(this));
            work.WaitAll();
            setStatusText(update_Response);
            if (update_Response.StartsWith("ERROR"))
            {
                ain = 0;
                aout = 0;
                din = 0;
                dout = 0;
                drives = 0;
                options = 0;
                chk_API.Checked = false;
                macid = "FF.FF.FF.FF.FF.FF";
            }

            MAC_textBox.Text = macid;
            Drives_textbox.Text = drives.ToString();
            DIN_textbox.Text = din.ToString();
            DOUT_textbox.Text = dout.ToString();
            AIN_textbox.Text = ain.ToString();
            AOUT_textbox.Text = aout.ToString();
            Option_textBox.Text = options.ToString();
            if ((options & OPTION_ENABLE_INCENTIVE_API) == OPTION_ENABLE_INCENTIVE_API)
            {
                chk_API.Checked = true;
            }
            else
            {
                chk_API.Checked = false;
            }

            License_textBox.Text = "";
            disableAdmin(true);
        }

        private static int StringToInt(char[] ch)
        {
            int length = ch.Length;
            int i;
            int j;
            bool isMinus = false;
            int val = 0;
            int temp = 0;
            int temp1 = 0;

            if (ch[0] == '-')
            {
                isMinus = true;
                j = 1;
            }
            else j = 0;   //j skips a leading minus sign


            for (i = j; i < length; i++)
            {
                if (ch[i] == ' ')
                    continue;

                else if ((ch[i] < '0') || (ch[i] > '9'))
                    break;

                else if (i == 0)
                {
                    temp = ch[i] - '0';
                                       //('0'=>48) in AscII
                }

                else if (i > 0)
                {
                    temp1 = ch[i] - '0';
                    temp = temp * 10;
                    temp = temp + temp1;
                }
            }


            if (isMinus == true)
            {
                val = -1 * temp;
            }

            else
            {
                val = temp;
            }

            return val;
        }

        private void getLicenseInfo()
        {

            setStatusText("Retrieving license information...");

            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateGetLicenseInfo(this));
            work.WaitAll();
        }

        private void EtherCATLicense_Load(object sender, EventArgs e)
        {

        }

        private void AXIS_textbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void AIN_textbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void DIN_textbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void DOUT_textbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void AOUT_textbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void EtherCATLicense_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (work.Count > 0)
            {
                e.Cancel = true;
                return;
            }

            Controller.lcWindow = null;
        }

        private void setStatusText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    setStatusText(text);
                }));
            }
            else
            {
                Status_textBox.Text = text;
            }
        }


        private void setLicenseText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    setLicenseText(text);
                }));
            }
            else
            {
                License_textBox.Text = text;
            }
        }


        private void disableAdmin(bool enable)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    disableAdmin(enable);
                }));
            }
            else
            {
                if (enable)
                {
                    adminMode = false;
                    updateMAC_button.Visible = false;
                    updateMAC_button.Enabled = false;
                    chk_API.Enabled = false;
                }
                else
                {
                    adminMode = true;
                    updateMAC_button.Visible = true;
                    updateMAC_button.Enabled = true;
                    chk_API.Enabled = true;
                }
                MAC_textBox.ReadOnly = enable;
                DIN_textbox.ReadOnly = enable;
                DOUT_textbox.ReadOnly = enable;
                AIN_textbox.ReadOnly = enable;
                AOUT_textbox.ReadOnly = enable;
                Drives_textbox.ReadOnly = enable;
                Option_textBox.ReadOnly = enable;

            }
            }

        private string ConvertUint16ToHexString(ushort value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.ToString("X4"));
            
            return sb.ToString();
        }
        


        private void generateLicenseKey()
        {
            string macid2;
            macid2 = MAC_textBox.Text.ToUpper();

            if (macid2.Length != 17)
            {
                MessageBox.Show("Invalid MAC Address.  Use XX.XX.XX.XX.XX.XX format.");
                return;
            }

            Encoding e = Encoding.ASCII;
            byte[] b = e.GetBytes(macid2);

            // create license key using blowfish here
            string searchid = macid2.Substring(0, 2) + macid2.Substring(3, 2) + macid2.Substring(6, 2) +
            macid2.Substring(9, 2) + macid2.Substring(12, 2) + macid2.Substring(15, 2);
            searchid += "120657";
            searchid = searchid.ToUpper();

            string settings = "[TELBEZO-ETHERCAT: drives " + Drives_textbox.Text + ", din " + DIN_textbox.Text + ", dout " + DOUT_textbox.Text +  ", ain " 
            + AIN_textbox.Text + ", aout " + AOUT_textbox.Text + ", option " + Option_textBox.Text + " END";
            
            ushort crc;
            crc = CRC16.CRC(settings);
            settings += ConvertUint16ToHexString(crc) + "]";
            
            string key;
            key = BlowfishECB.encodeStringToHex(searchid, settings, "ecb");
            
            License_textBox.Text = key;

            // write key to local filesystem.

            if (QBProject.Instance.ProjectName != null && QBProject.Instance.ProjectName.Length > 0)
            {
                string licname = null;

                FileInfo mfile = new FileInfo(QBProject.Instance.ProjectName);
                string baseFileName = mfile.FullName.Substring(0, mfile.FullName.Length - mfile.Extension.Length);
                licname = baseFileName + Path.DirectorySeparatorChar + controller.FriendlyName + Path.DirectorySeparatorChar;

                try
                {
                    FileInfo fi = new FileInfo(licname + "_license_" + searchid.Substring(0, searchid.Length - 6) + ".txt");
 
                    fi.Delete();
                }
                catch (Exception)
                {
                    // ignore this exception.
                }

                try
                {
                    TextWriter tw = new StreamWriter(licname + "_license_" + searchid.Substring(0, searchid.Length - 6) + ".txt", false, Encoding.ASCII, 65536);
                    tw.Write(key);
                    tw.Flush();
                    tw.Close();
                }
                catch (Exception)
                {
                    // ignore this exception
                }
            }

            setStatusText("New License key generated.");
        }

 
        private void Refresh_button_Click(object sender, EventArgs e)
        {
            int mask;
            string adminID;

            DateTime dt;
            dt = DateTime.Now;

            mask = dt.Month * DateTime.Now.Day;
            adminID = "TELBEZOEtherCATUnlock" + mask;

            if (!adminMode)
            {
                if (Admin_textBox.Text.Equals(adminID))
                {
                    disableAdmin(false);
                    generateLicenseKey();
                }
                else
                {
                    refresh(Controller);
                }
                return;
            }

            if (Admin_textBox.Text.Equals(adminID))
            {
                generateLicenseKey();
            }
            else
            {
                disableAdmin(true);
                refresh(Controller);
            }


        }


        private void updateLicense()
        {
            setStatusText("Updating controller IO license...");

            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateIOLicense(this));
            work.WaitAll();
            setStatusText(update_Response);
        }

        private void updateMACAddress()
        {
            setStatusText("Updating MAC Address...");

            work = new WorkQueue();
            EtherCATDiscovery = "";
            work.Add(new EcUpdateMACAddress(this));
            work.WaitAll();
            setStatusText(update_Response);
        }

        private void Update_button_Click(object sender, EventArgs e)
        {

            if (License_textBox.Text.Length < 80)
            {
                MessageBox.Show("Invalid license, please enter valid license.", "License", MessageBoxButtons.OK);
                return;
            }

            DialogResult dr = MessageBox.Show("Are you sure you want to update the IO License?\r\nExisting will be overwritten!",
            "Question",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);

            if (dr == DialogResult.Yes)
            {
                updateLicense();
            }


        }
        DialogResult results = DialogResult.Cancel;




        private void MAC_textBox_TextChanged(object sender, EventArgs e)
        {

        }

        public string macid = "FF.FF.FF.FF.FF.FF";

        private void MAC_textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MAC_textBox.Text = MAC_textBox.Text.ToUpper();

            if (MAC_textBox.Text.Length != 17)
            {
                MessageBox.Show("Invalid MAC Address.  Use XX.XX.XX.XX.XX.XX format.");
                e.Cancel = true;
            }
            else
            {
                macid = MAC_textBox.Text;
            }
        }

        private void updateMAC_button_Click(object sender, EventArgs e)
        {
            updateMACAddress();

        }

        int OPTION_ENABLE_INCENTIVE_API = 1;

        private void chk_API_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (chk_API.Checked)
                {
                    Option_textBox.Text = (Convert.ToInt32(Option_textBox.Text) | OPTION_ENABLE_INCENTIVE_API).ToString();

                }
                else
                {
                    Option_textBox.Text = (Convert.ToInt32(Option_textBox.Text) & ~OPTION_ENABLE_INCENTIVE_API).ToString();
                }
            }
            catch(Exception)
            {
                Option_textBox.Text = "0";
            }
        }

        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox DIN_textbox;
        private Label label2;
        private Label label3;
        private TextBox DOUT_textbox;
        private Label label4;
        private TextBox AIN_textbox;
        private Label label5;
        private TextBox AOUT_textbox;
        private Label label6;
        private TextBox Drives_textbox;
        private Button Refresh_button;
        private Label label7;
        private TextBox MAC_textBox;
        private Label label8;
        private TextBox License_textBox;
        private Button Update_button;
        private Label label9;
        private TextBox Option_textBox;
        private TextBox Status_textBox;
        private Label label10;
        private ToolTip treeTT;
        private TextBox Admin_textBox;
        private Button updateMAC_button;
        private CheckBox chk_API;
        private Label label11;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new Label();
            this.DIN_textbox = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.DOUT_textbox = new TextBox();
            this.label4 = new Label();
            this.AIN_textbox = new TextBox();
            this.label5 = new Label();
            this.AOUT_textbox = new TextBox();
            this.label6 = new Label();
            this.Drives_textbox = new TextBox();
            this.label7 = new Label();
            this.MAC_textBox = new TextBox();
            this.label8 = new Label();
            this.License_textBox = new TextBox();
            this.Update_button = new Button();
            this.Refresh_button = new Button();
            this.label9 = new Label();
            this.Option_textBox = new TextBox();
            this.Status_textBox = new TextBox();
            this.label10 = new Label();
            this.treeTT = new ToolTip(this.components);
            this.updateMAC_button = new Button();
            this.Admin_textBox = new TextBox();
            this.chk_API = new CheckBox();
            this.label11 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(26, 62);
            this.label1.Name = "label1";
            this.label1.Size = new Size(160, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Number of IO points on network:";
            // 
            // DIN_textbox
            // 
            this.DIN_textbox.Location = new Point(245, 97);
            this.DIN_textbox.MaxLength = 5;
            this.DIN_textbox.Name = "DIN_textbox";
            this.DIN_textbox.ReadOnly = true;
            this.DIN_textbox.Size = new Size(39, 20);
            this.DIN_textbox.TabIndex = 1;
            this.DIN_textbox.Text = "0";
            this.treeTT.SetToolTip(this.DIN_textbox, "Number of digital inputs licensed.");
            this.DIN_textbox.TextChanged += new EventHandler(this.DIN_textbox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(168, 100);
            this.label2.Name = "label2";
            this.label2.Size = new Size(71, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Digital Inputs:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(303, 100);
            this.label3.Name = "label3";
            this.label3.Size = new Size(79, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Digital Outputs:";
            // 
            // DOUT_textbox
            // 
            this.DOUT_textbox.Location = new Point(387, 97);
            this.DOUT_textbox.MaxLength = 5;
            this.DOUT_textbox.Name = "DOUT_textbox";
            this.DOUT_textbox.ReadOnly = true;
            this.DOUT_textbox.Size = new Size(39, 20);
            this.DOUT_textbox.TabIndex = 3;
            this.DOUT_textbox.Text = "0";
            this.treeTT.SetToolTip(this.DOUT_textbox, "Number of digital outputs licensed.");
            this.DOUT_textbox.TextChanged += new EventHandler(this.DOUT_textbox_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(26, 137);
            this.label4.Name = "label4";
            this.label4.Size = new Size(75, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Analog Inputs:";
            // 
            // AIN_textbox
            // 
            this.AIN_textbox.Location = new Point(103, 134);
            this.AIN_textbox.MaxLength = 5;
            this.AIN_textbox.Name = "AIN_textbox";
            this.AIN_textbox.ReadOnly = true;
            this.AIN_textbox.Size = new Size(39, 20);
            this.AIN_textbox.TabIndex = 5;
            this.AIN_textbox.Text = "0";
            this.treeTT.SetToolTip(this.AIN_textbox, "Number of analog inputs licensed.");
            this.AIN_textbox.TextChanged += new EventHandler(this.AIN_textbox_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(161, 137);
            this.label5.Name = "label5";
            this.label5.Size = new Size(83, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Analog Outputs:";
            // 
            // AOUT_textbox
            // 
            this.AOUT_textbox.Location = new Point(245, 134);
            this.AOUT_textbox.MaxLength = 5;
            this.AOUT_textbox.Name = "AOUT_textbox";
            this.AOUT_textbox.ReadOnly = true;
            this.AOUT_textbox.Size = new Size(39, 20);
            this.AOUT_textbox.TabIndex = 7;
            this.AOUT_textbox.Text = "0";
            this.treeTT.SetToolTip(this.AOUT_textbox, "Number of Analog Outputs licensed.");
            this.AOUT_textbox.TextChanged += new EventHandler(this.AOUT_textbox_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(26, 100);
            this.label6.Name = "label6";
            this.label6.Size = new Size(68, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Drives (Axis):";
            // 
            // Drives_textbox
            // 
            this.Drives_textbox.Location = new Point(103, 97);
            this.Drives_textbox.MaxLength = 5;
            this.Drives_textbox.Name = "Drives_textbox";
            this.Drives_textbox.ReadOnly = true;
            this.Drives_textbox.Size = new Size(39, 20);
            this.Drives_textbox.TabIndex = 9;
            this.Drives_textbox.Text = "0";
            this.treeTT.SetToolTip(this.Drives_textbox, "Number of drives licensed.");
            this.Drives_textbox.TextChanged += new EventHandler(this.AXIS_textbox_TextChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(26, 22);
            this.label7.Name = "label7";
            this.label7.Size = new Size(112, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Module MAC Address:";
            // 
            // MAC_textBox
            // 
            this.MAC_textBox.Location = new Point(144, 19);
            this.MAC_textBox.MaxLength = 17;
            this.MAC_textBox.Name = "MAC_textBox";
            this.MAC_textBox.ReadOnly = true;
            this.MAC_textBox.Size = new Size(116, 20);
            this.MAC_textBox.TabIndex = 14;
            this.MAC_textBox.Text = "FF.FF.FF.FF.FF.FF";
            this.treeTT.SetToolTip(this.MAC_textBox, "Current controller EtherCAT module MAC Address.");
            this.MAC_textBox.TextChanged += new EventHandler(this.MAC_textBox_TextChanged);
            this.MAC_textBox.Validating += new CancelEventHandler(this.MAC_textBox_Validating);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(26, 208);
            this.label8.Name = "label8";
            this.label8.Size = new Size(68, 13);
            this.label8.TabIndex = 15;
            this.label8.Text = "License Key:";
            // 
            // License_textBox
            // 
            this.License_textBox.Location = new Point(103, 205);
            this.License_textBox.MaxLength = 200;
            this.License_textBox.Multiline = true;
            this.License_textBox.Name = "License_textBox";
            this.License_textBox.Size = new Size(323, 85);
            this.License_textBox.TabIndex = 16;
            this.treeTT.SetToolTip(this.License_textBox, "License key entry box (paste license prior to updating).");
            // 
            // Update_button
            // 
            this.Update_button.Location = new Point(281, 395);
            this.Update_button.Name = "Update_button";
            this.Update_button.Size = new Size(75, 41);
            this.Update_button.TabIndex = 17;
            this.Update_button.Text = "Update License";
            this.treeTT.SetToolTip(this.Update_button, "Update EtherCAT IO License information.");
            this.Update_button.UseVisualStyleBackColor = true;
            this.Update_button.Click += new EventHandler(this.Update_button_Click);
            // 
            // Refresh_button
            // 
            this.Refresh_button.Location = new Point(91, 395);
            this.Refresh_button.Name = "Refresh_button";
            this.Refresh_button.Size = new Size(75, 41);
            this.Refresh_button.TabIndex = 11;
            this.Refresh_button.Text = "Refresh";
            this.treeTT.SetToolTip(this.Refresh_button, "Refresh current IO license settings.");
            this.Refresh_button.UseVisualStyleBackColor = true;
            this.Refresh_button.Click += new EventHandler(this.Refresh_button_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(335, 137);
            this.label9.Name = "label9";
            this.label9.Size = new Size(46, 13);
            this.label9.TabIndex = 19;
            this.label9.Text = "Options:";
            // 
            // Option_textBox
            // 
            this.Option_textBox.Location = new Point(387, 137);
            this.Option_textBox.MaxLength = 5;
            this.Option_textBox.Name = "Option_textBox";
            this.Option_textBox.ReadOnly = true;
            this.Option_textBox.Size = new Size(39, 20);
            this.Option_textBox.TabIndex = 18;
            this.Option_textBox.Text = "0";
            this.treeTT.SetToolTip(this.Option_textBox, "Number of options licensed.");
            // 
            // Status_textBox
            // 
            this.Status_textBox.Location = new Point(72, 306);
            this.Status_textBox.MaxLength = 3;
            this.Status_textBox.Multiline = true;
            this.Status_textBox.Name = "Status_textBox";
            this.Status_textBox.ReadOnly = true;
            this.Status_textBox.Size = new Size(354, 56);
            this.Status_textBox.TabIndex = 20;
            this.treeTT.SetToolTip(this.Status_textBox, "Status of last command executed.");
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(26, 327);
            this.label10.Name = "label10";
            this.label10.Size = new Size(40, 13);
            this.label10.TabIndex = 21;
            this.label10.Text = "Status:";
            // 
            // treeTT
            // 
            this.treeTT.IsBalloon = true;
            // 
            // updateMAC_button
            // 
            this.updateMAC_button.Location = new Point(281, 8);
            this.updateMAC_button.Name = "updateMAC_button";
            this.updateMAC_button.Size = new Size(75, 41);
            this.updateMAC_button.TabIndex = 23;
            this.updateMAC_button.Text = "Update MAC";
            this.treeTT.SetToolTip(this.updateMAC_button, "Update MAC Address.");
            this.updateMAC_button.UseVisualStyleBackColor = true;
            this.updateMAC_button.Visible = false;
            this.updateMAC_button.Click += new EventHandler(this.updateMAC_button_Click);
            // 
            // Admin_textBox
            // 
            this.Admin_textBox.BackColor = SystemColors.Control;
            this.Admin_textBox.Location = new Point(72, 368);
            this.Admin_textBox.MaxLength = 50;
            this.Admin_textBox.Name = "Admin_textBox";
            this.Admin_textBox.PasswordChar = '*';
            this.Admin_textBox.Size = new Size(354, 20);
            this.Admin_textBox.TabIndex = 22;
            // 
            // chk_API
            // 
            this.chk_API.AutoSize = true;
            this.chk_API.Enabled = false;
            this.chk_API.Location = new Point(156, 169);
            this.chk_API.Name = "chk_API";
            this.chk_API.Size = new Size(15, 14);
            this.chk_API.TabIndex = 24;
            this.chk_API.UseVisualStyleBackColor = true;
            this.chk_API.CheckedChanged += new EventHandler(this.chk_API_CheckedChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(177, 170);
            this.label11.Name = "label11";
            this.label11.Size = new Size(107, 13);
            this.label11.TabIndex = 25;
            this.label11.Text = "Enable Incentive API";
            // 
            // EtherCATLicense
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(448, 448);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.chk_API);
            this.Controls.Add(this.updateMAC_button);
            this.Controls.Add(this.Admin_textBox);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.Status_textBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.Option_textBox);
            this.Controls.Add(this.Update_button);
            this.Controls.Add(this.License_textBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.MAC_textBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.Refresh_button);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.Drives_textbox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.AOUT_textbox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.AIN_textbox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DOUT_textbox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.DIN_textbox);
            this.Controls.Add(this.label1);
            this.Name = "EtherCATLicense";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "EtherCAT Module License";
            this.Load += new EventHandler(this.EtherCATLicense_Load);
            this.FormClosing += new FormClosingEventHandler(this.EtherCATLicense_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
