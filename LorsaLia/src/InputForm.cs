/*
 * Shows a modal dialog with a prompt, one text box and OK/Cancel buttons. InputBox and
 * PasswordInputBox both build it through ask, which shows it centred on its parent and returns the
 * typed text as an object on OK, or null otherwise. Enter and Escape act as the OK and Cancel
 * buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorsaLia
{
	/// <summary>
	/// Asks for one line of text.
	/// </summary>
	public class InputForm : Form
	{
		private TextBox input = new TextBox();

		private InputForm(string prompt, string title, string value, bool password)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 100);
			Label label = new Label();
			label.SetBounds(10, 10, 340, 20);
			label.Text = prompt;
			input.SetBounds(10, 34, 340, 20);
			input.Text = value;
			// When password is set, the text is masked with the system password character.
			input.UseSystemPasswordChar = password;
			Button ok = new Button();
			ok.SetBounds(190, 66, 75, 25);
			ok.Text = "OK";
			// Setting DialogResult on the buttons closes the dialog on click without any handler.
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.SetBounds(275, 66, 75, 25);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { label, input, ok, cancel });
		}

		private static object ask(string prompt, string title, string value, bool password)
		{
			using (InputForm f = new InputForm(prompt, title, value, password))
			{
				// The text is read inside the using block, before the form is disposed. Closing
				// the dialog from its title bar also yields null.
				return f.ShowDialog() == DialogResult.OK ? f.input.Text : null;
			}
		}

		/// <summary>
		/// The text entered, or null when cancelled.
		/// </summary>
		public static object InputBox(string prompt, string title, string value)
		{
			return ask(prompt, title, value, false);
		}

		/// <summary>
		/// As InputBox, with the text hidden while typed.
		/// </summary>
		public static object PasswordInputBox(string prompt, string title, string value)
		{
			return ask(prompt, title, value, true);
		}
	}
}
