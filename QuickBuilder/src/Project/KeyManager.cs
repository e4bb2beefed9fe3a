/*
 * Builds the key manager dialog and runs its controller work through a WorkQueue. Opening the form
 * queues a state check, and Change queues a key change that is followed by another check. The work
 * items report back through enableUI and setStatusText. Both methods call Invoke when they are
 * called off the UI thread, so they can be used from queued work.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using CTCThreadLib.Threading;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.Project
{
    /// <summary>
    /// Sets, changes or removes the decryption key of a controller. The telnet work runs in
    /// "work" (KMUpdateTelnetInfo on opening, KMChangeKeys on Change); the window cannot close
    /// while work is queued.
    /// </summary>
    public class KeyManager : Form
    {
        public ControllerResource node;
        public string controllerAddress;
        public string controllerPassword;
        /// <summary>
        /// Holds the queued telnet work items; its Count is what OnFormClosing checks.
        /// </summary>
        public WorkQueue work = new WorkQueue();
        /// <summary>
        /// Set by KMUpdateTelnetInfo; enables the old key field.
        /// </summary>
        public bool isKeyed;
        /// <summary>
        /// Set by KMUpdateTelnetInfo; enables the new key fields and both buttons.
        /// </summary>
        public bool didConnect;
        /// <summary>
        /// Public so KMUpdateTelnetInfo can read its Visible state when building the status text.
        /// </summary>
        public Button genkeyButton = new Button();
        private readonly Label status = new Label();
        private readonly TextBox oldKey = new TextBox();
        private readonly TextBox newKey = new TextBox();
        private readonly TextBox newKey2 = new TextBox();
        private readonly Button changeButton = new Button();

        public KeyManager(ControllerResource node, string name, string address, string password)
        {
            this.node = node;
            controllerAddress = address;
            controllerPassword = password;
            Text = "Key Manager - " + name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 250);
            status.SetBounds(10, 10, 380, 120);
            Controls.Add(status);
            addRow("Old key:", oldKey, 135);
            addRow("New key:", newKey, 165);
            addRow("New key again:", newKey2, 195);
            genkeyButton.SetBounds(10, 220, 90, 25);
            genkeyButton.Text = "Generate...";
            genkeyButton.Click += genkeyButton_Click;
            changeButton.SetBounds(315, 220, 75, 25);
            changeButton.Text = "Change";
            changeButton.Click += changeButton_Click;
            Controls.Add(genkeyButton);
            Controls.Add(changeButton);
            // Inputs stay disabled until the first state check reports back.
            enableUI(false);
        }

        private void addRow(string caption, TextBox box, int y)
        {
            Label l = new Label();
            // Each caption is placed 3 pixels lower than its box so the text lines up.
            l.SetBounds(10, y + 3, 110, 20);
            l.Text = caption;
            box.SetBounds(120, y, 270, 20);
            Controls.Add(l);
            Controls.Add(box);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The state check is queued only once the form loads, so status updates have a window
            // to draw on.
            work.Add(new KMUpdateTelnetInfo(this));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancels closing while any work item is still queued.
            if (work.Count > 0)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        public void enableUI(bool on)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { enableUI(on); }));
                return;
            }
            // Both flags are false until a check succeeds, so enableUI(true) alone enables
            // nothing.
            oldKey.Enabled = on && isKeyed;
            newKey.Enabled = newKey2.Enabled = genkeyButton.Enabled = changeButton.Enabled = on && didConnect;
        }

        public void setStatusText(string text)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate { setStatusText(text); }));
                return;
            }
            status.Text = text;
        }

        private void changeButton_Click(object sender, EventArgs e)
        {
            // Two empty new keys count as equal, which is how the user asks to unkey the
            // controller.
            if (!newKey.Text.Equals(newKey2.Text))
            {
                setStatusText("The two new keys differ.");
                return;
            }
            // The old key text is passed even when its field is disabled; an empty value makes
            // KMChangeKeys send only the new key.
            work.Add(new KMChangeKeys(this, oldKey.Text, newKey.Text));
        }

        /// <summary>
        /// Fills both new key fields with 16 random bytes in hex.
        /// </summary>
        private void genkeyButton_Click(object sender, EventArgs e)
        {
            byte[] b = new byte[16];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                rng.GetBytes(b);
            // BitConverter writes the bytes as pairs joined by dashes; for example the bytes 0x0A,
            // 0xFF become "0A-FF" and then "0AFF". Sixteen bytes therefore give 32 hex characters.
            newKey.Text = newKey2.Text = BitConverter.ToString(b).Replace("-", "");
        }
    }
}
