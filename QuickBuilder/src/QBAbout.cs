/*
 * Builds a fixed-size modal About box in code, showing the product name and the running assembly's
 * version with a single OK button.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuickBuilder
{
    /// <summary>
    /// Help - About: the program's name and version.
    /// </summary>
    public class QBAbout : Form
    {
        public QBAbout()
        {
            Text = "About QuickBuilder";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 100);
            Label label = new Label();
            label.SetBounds(10, 10, 280, 45);
            // The version is read from the executing assembly's name, so the label follows
            // whatever version the build stamps.
            label.Text = "QuickBuilder\nVersion " + Assembly.GetExecutingAssembly().GetName().Version;
            Button ok = new Button();
            ok.SetBounds(215, 65, 75, 25);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // OK is both the accept and the cancel button, so Enter and Esc both close the dialog
            // with DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
            Controls.AddRange(new Control[] { label, ok });
        }
    }
}
