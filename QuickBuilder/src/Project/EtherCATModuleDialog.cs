/*
 * Collects five counts, analog and digital inputs and outputs plus axes, into the ModuleResource
 * held by the form. The constructor zeroes all five first; Okay parses the text boxes and closes
 * with OK, while Cancel zeroes them again and closes.
 */
using System;
using System.Windows.Forms;

namespace QuickBuilder.Project
{
    public partial class EtherCATModule : Form
    {
        DialogResult results = DialogResult.Cancel;
        ProjectResources.ModuleResource rn;
        public EtherCATModule(ProjectResources.ModuleResource rn)
        {
            rn.ain = 0;
            rn.aout = 0;
            rn.din = 0;
            rn.dout = 0;
            rn.axes = 0;
            this.rn = rn;
            InitializeComponent();
        }

        private void Okay_button_Click(object sender, EventArgs e)
        {
            // A box that fails to parse leaves the form open; counts parsed before it, in the
            // order below, keep their new values.
            try
            { 
            rn.ain = Convert.ToInt32(AIN_textbox.Text);
            rn.aout = Convert.ToInt32(AOUT_textbox.Text);
            rn.din = Convert.ToInt32(DIN_textbox.Text);
            rn.dout = Convert.ToInt32(DOUT_textbox.Text);
            rn.axes = Convert.ToInt32(AXIS_textbox.Text);
            this.DialogResult = DialogResult.OK;
            this.Close();
            }
            catch (Exception) { }
        }

        private void Cancel_button_Click(object sender, EventArgs e)
        {
            rn.ain = 0;
            rn.aout = 0;
            rn.din = 0;
            rn.dout = 0;
            rn.axes = 0;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }


    }
}
