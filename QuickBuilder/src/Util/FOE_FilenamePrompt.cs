/*
 * Dialog for a File over EtherCAT upload that asks for a local storage name and the name the slave
 * uses; after it closes, callers read the two public name fields.
 */
using System;
using System.Windows.Forms;


namespace QuickBuilder.Util
{
    public partial class FOE_FilenamePrompt : Form
    {
        public string default_system_name = "driveconfig.xml";
        public string default_slave_name = "driveconfig";

        public FOE_FilenamePrompt()
        {
            InitializeComponent();
        }

        private void done_Button_Click(object sender, EventArgs e)
        {
            // Both names are copied only when the storage name is non-empty; otherwise both keep
            // their earlier values, even an edited slave name.
            if (this.FOE_System_TextBox.Text.Length > 0)
            {
                default_system_name = this.FOE_System_TextBox.Text;
                default_slave_name = this.FOE_Slave_TextBox.Text;
            }
            this.Close();
        }

        private void FOE_FilenamePrompt_Closing(object sender, FormClosingEventArgs e)
        {
        }
    }
}
