using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// A piece of code held by a resource property (an XVar's read and write filters); saved as its
	/// plain text.
	/// </summary>
	public class UICodeEditorCode
	{
		public string Code;

		public UICodeEditorCode(string code)
		{
			Code = code;
		}

		public override string ToString()
		{
			return Code;
		}
	}

	/// <summary>
	/// Edits a UICodeEditorCode in a resizable multi-line text window opened from the property grid.
	/// </summary>
	public class UICodeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
				return value;
			Form f = new Form();
			f.Text = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : "Code";
			f.ClientSize = new Size(480, 320);
			f.StartPosition = FormStartPosition.CenterParent;
			TextBox text = new TextBox();
			text.Multiline = true;
			text.AcceptsReturn = true;
			text.AcceptsTab = true;
			text.ScrollBars = ScrollBars.Both;
			text.WordWrap = false;
			text.Font = new Font(FontFamily.GenericMonospace, 9);
			text.Dock = DockStyle.Fill;
			text.Text = value is UICodeEditorCode ? ((UICodeEditorCode)value).Code : "";
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Dock = DockStyle.Bottom;
			f.Controls.Add(text);
			f.Controls.Add(ok);
			if (service.ShowDialog(f) != DialogResult.OK)
				return value;
			return new UICodeEditorCode(text.Text);
		}
	}

	/// <summary>
	/// Shows the code on one line in the grid; the text itself is changed only through UICodeEditor.
	/// </summary>
	public class UICodeEditorConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is UICodeEditorCode)
				return ((UICodeEditorCode)value).Code.Replace("\r\n", " ").Replace('\n', ' ');
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
