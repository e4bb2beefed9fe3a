// Stand-in for DevExpress XtraEditors: the form base, the check box and the repository items
// (editor settings) that grid and card views turn into Windows Forms editors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
	}

	public class CheckEdit : CheckBox
	{
		private readonly System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();

		public CheckEdit()
		{
			Properties.Owner = this;
		}

		public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();

		public string ToolTip
		{
			get
			{
				return tip.GetToolTip(this);
			}
			set
			{
				tip.SetToolTip(this, value);
			}
		}
	}

	/// <summary>
	/// The editor a view has open, over the Windows Forms control that does the editing.
	/// </summary>
	public class BaseEdit
	{
		internal readonly Control Editor;

		internal BaseEdit(Control editor)
		{
			Editor = editor;
		}

		public object EditValue
		{
			get
			{
				return Editor.Text;
			}
			set
			{
				Editor.Text = Convert.ToString(value);
			}
		}

		public bool Focus()
		{
			return Editor.Focus();
		}

		internal static BaseEdit Of(Control editor)
		{
			if (editor == null)
			{
				return null;
			}
			return editor is TextBoxBase ? new TextEdit((TextBoxBase)editor) : new BaseEdit(editor);
		}
	}

	public class TextEdit : BaseEdit
	{
		internal TextEdit(TextBoxBase editor) : base(editor)
		{
		}

		private TextBoxBase Box
		{
			get
			{
				return (TextBoxBase)Editor;
			}
		}

		public int SelectionStart
		{
			get
			{
				return Box.SelectionStart;
			}
			set
			{
				Box.SelectionStart = value;
			}
		}

		public int SelectionLength
		{
			get
			{
				return Box.SelectionLength;
			}
			set
			{
				Box.SelectionLength = value;
			}
		}

		public string SelectedText
		{
			get
			{
				return Box.SelectedText;
			}
			set
			{
				Box.SelectedText = value;
			}
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public enum ButtonPredefines
	{
		Combo, Ellipsis
	}

	public enum TextEditStyles
	{
		Standard, DisableTextEditor, HideTextEditor
	}

	public enum CheckStyles
	{
		Standard, UserDefined
	}

	public enum BorderStyles
	{
		Default, Simple, Flat, Style3D, Office2003
	}

	public class EditorButton
	{
		public ButtonPredefines Kind { get; set; }
		public Image Image { get; set; }
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button)
		{
			Button = button;
		}

		public EditorButton Button { get; }
	}
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of an editor kind; a card view makes its editors with CreateEditor, and keys
	/// pressed there are raised here with the editor control as sender.
	/// </summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public event KeyEventHandler KeyDown;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		internal virtual Control CreateEditor()
		{
			TextBox editor = new TextBox();
			editor.KeyDown += RaiseKeyDown;
			return editor;
		}

		internal void RaiseKeyDown(object sender, KeyEventArgs e)
		{
			KeyDown?.Invoke(sender, e);
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
		public bool AutoHeight { get; set; }

		internal override Control CreateEditor()
		{
			TextBox editor = (TextBox)base.CreateEditor();
			editor.Multiline = true;
			return editor;
		}
	}

	/// <summary>
	/// A text cell with buttons on its right; a grid view draws Buttons[0] and raises ButtonClick
	/// when it is pressed. HideTextEditor keeps the text from being edited.
	/// </summary>
	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		public List<EditorButton> Buttons { get; } = new List<EditorButton> { new EditorButton() };
		public TextEditStyles TextEditStyle { get; set; }
		public event ButtonPressedEventHandler ButtonClick;

		internal void OnButtonClick(object sender)
		{
			ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(Buttons[0]));
		}
	}

	public class RepositoryItemComboBox : RepositoryItemTextEdit
	{
		public List<object> Items { get; } = new List<object>();

		internal override Control CreateEditor()
		{
			ComboBox editor = new ComboBox();
			editor.Items.AddRange(Items.ToArray());
			editor.KeyDown += RaiseKeyDown;
			return editor;
		}
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private string caption = "";
		internal CheckBox Owner;

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
				if (Owner != null)
				{
					Owner.Text = value;
				}
			}
		}

		/// <summary>
		/// Pictures for the states when CheckStyle is UserDefined.
		/// </summary>
		public Image PictureChecked { get; set; }
		public Image PictureUnchecked { get; set; }
		public Image PictureGrayed { get; set; }
		public CheckStyles CheckStyle { get; set; }
	}
}
