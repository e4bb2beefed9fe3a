/*
 * Shows one borderless, centred splash window held in a static field. ShowSplashScreen creates it,
 * SetStatus changes the text on its bottom label, and CloseForm closes it and clears the field.
 * SetStatus and CloseForm do nothing before ShowSplashScreen has run or after CloseForm has run.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuickBuilder.Util
{
    /// <summary>
    /// The start-up picture with a status line, shown while the main form is built.
    /// </summary>
    public class SplashScreen : Form
    {
        private static SplashScreen instance;
        private readonly Label status = new Label();

        private SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackgroundImage = Properties.Resources.Splash;
            // Without a resource image the window falls back to 400 by 250.
            ClientSize = BackgroundImage == null ? new Size(400, 250) : BackgroundImage.Size;
            status.Dock = DockStyle.Bottom;
            status.BackColor = Color.Transparent;
            Controls.Add(status);
        }

        public static void ShowSplashScreen()
        {
            instance = new SplashScreen();
            instance.Show();
            // Refresh paints at once, so the window appears while the caller keeps the thread busy
            // building the main form.
            instance.Refresh();
        }

        public static void SetStatus(string text)
        {
            if (instance == null)
                return;
            instance.status.Text = text;
            instance.Refresh();
        }

        public static void CloseForm()
        {
            if (instance == null)
                return;
            instance.Close();
            instance = null;
        }
    }
}
