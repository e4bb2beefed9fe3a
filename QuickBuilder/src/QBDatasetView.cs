/*
 * Form that shows the project dataset built by QBPDB in a read-only grid filling the window. It
 * listens to the main form's resource tree and calls data.build() whenever the tree reports a
 * change to its Nodes collection as a sub-object property change, so the grid follows the tree.
 */
using System.Windows.Forms;
using QuickBuilder.ProjectResources;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder
{
	public class QBDatasetView : System.Windows.Forms.Form
	{
		private QBPDB data ;
		private System.Windows.Forms.DataGrid grid;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public QBDatasetView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			data=new QBPDB();
			// Subscribes to the main form's resource tree for the life of this form; Dispose
			// unsubscribes.
			QBMain.MainForm.resTree.PropertyChanged+=new Infragistics.Win.PropertyChangedEventHandler(resTree_PropertyChanged);
			QBMain.MainForm.resTree.Nodes.SubObjectPropChanged+=new Infragistics.Shared.SubObjectPropChangeEventHandler(Nodes_SubObjectPropChanged);
			
			grid.DataSource=data.projds;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{			
			if( disposing )
			{
				// Removing with a fresh delegate works because delegates compare equal when they
				// target the same method on the same instance.
				QBMain.MainForm.resTree.PropertyChanged-=new Infragistics.Win.PropertyChangedEventHandler(resTree_PropertyChanged);
				QBMain.MainForm.resTree.Nodes.SubObjectPropChanged-=new Infragistics.Shared.SubObjectPropChangeEventHandler(Nodes_SubObjectPropChanged);
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AlternatingBackColor = System.Drawing.Color.WhiteSmoke;
			this.grid.BackColor = System.Drawing.Color.White;
			this.grid.DataMember = "";
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.ReadOnly = true;
			this.grid.Size = new System.Drawing.Size(664, 510);
			this.grid.TabIndex = 0;
			// 
			// QBDatasetView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 510);
			this.Controls.Add(this.grid);
			this.Name = "QBDatasetView";
			this.Text = "QBDatasetView";
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		private void resTree_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
		{
		
			switch(e.ChangeInfo.PropId.ToString())
			{
				case "Nodes":			
				
				break;			
			}
		}

		private void Nodes_SubObjectPropChanged(Infragistics.Shared.PropChangeInfo propChange)
		{
			// The property id is compared by its string name, so only a change reported as Nodes
			// triggers a rebuild.
			switch(propChange.PropId.ToString())
			{
				case "Nodes":			
				data.build();
				break;			
			}
		}


	}
}
