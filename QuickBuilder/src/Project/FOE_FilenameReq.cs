using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace QuickBuilder.Project
{
  /// <summary>
  /// Control with no drawing or behaviour of its own beyond the base Control.
  /// </summary>
  public class FOE_FilenameReq : Control
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Only creates the component container that Dispose releases.
        /// </summary>
        public FOE_FilenameReq()
        {
            InitializeComponent();
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }
    }
}
