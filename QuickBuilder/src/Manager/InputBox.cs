using System.Windows.Forms;

namespace QuickBuilder.Manager
{
    public class InputBoxResult
    {
        public DialogResult ReturnCode;
        public string Text;
    }

    /// <summary>
    /// Asks for one line of text (LorsaLia.InputForm) and tells whether it was given.
    /// </summary>
    public static class InputBox
    {
        public static InputBoxResult Show(string prompt, string title)
        {
            InputBoxResult r = new InputBoxResult();
            r.Text = LorsaLia.InputForm.InputBox(prompt, title, "") as string;
            r.ReturnCode = r.Text == null ? DialogResult.Cancel : DialogResult.OK;
            return r;
        }
    }
}
