/*
 * Shows a controller's file system as a tree and the selected node in a property grid. Files are
 * read over FTP, and the window copies, deletes and uploads files, with an optional FOE mode that
 * moves one file to or from one slave through the controller's telnet console. Handlers never do
 * network work themselves: they add WorkItem subclasses to one WorkQueue, and those items reach
 * the form only through helpers that marshal onto the window's thread with Invoke. Connecting
 * queues a file refresh, and each refresh queues a telnet query for the encryption state and the
 * startup project, which then repaints the tree. set must be called once after construction,
 * because it creates the queue and the root node that everything else uses.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

using Xceed.FileSystem;
using Xceed.Ftp;
using Xceed.GZip;

using LorsaLia;
using CTCThreadLib.Threading;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using QuickBuilder;

namespace QuickBuilder.Project
{
	public class ControllerExplorer : System.Windows.Forms.Form
	{
        /// <summary>
        /// Flag for the shell folder browser in copyToButton_Click that asks for the newer dialog
        /// layout.
        /// </summary>
        private const Int32 BIF_NEWDIALOGSTYLE = 0x40;

		private System.Windows.Forms.StatusStrip status;

		#region Member Variables
		private System.Windows.Forms.MenuStrip menu;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.TableLayoutPanel mainPanel;
		private LorsaLia.Controls.FilteredPropertyGrid props;
		private System.Windows.Forms.ToolStripStatusLabel statusText;
		private Infragistics.Win.UltraWinTree.UltraTree tree;

		/// <summary>
		/// Set through Controller or set; supplies the address, password and telnet prompts to
		/// every queued item.
		/// </summary>
		private QuickBuilder.ProjectResources.ControllerResource controller;
        /// <summary>
        /// One FTP session shared by all queued items: it is connected in CeConnectAndRefreshWork
        /// and dropped on close. Archive reads and uploads open their own FtpConnection to the same
        /// host instead of using it.
        /// </summary>
        private Xceed.Ftp.FtpClient ftpClient = new Xceed.Ftp.FtpClient();
		/// <summary>
		/// Created in set and null before then, so any handler that adds to it needs set to have
		/// run first.
		/// </summary>
		private CTCThreadLib.Threading.WorkQueue work;
        /// <summary>
        /// Text and code of the most recent FTP reply, kept by ftpClient_ReplyReceived;
        /// refreshFolder reads the message right after listing a folder.
        /// </summary>
        private string ftpLastReplyMessage = "";
        private int ftpLastReplyCode = 0;

		/// <summary>
		/// Top tree node, built in set; refreshAll clears and refills its children.
		/// </summary>
		public ControllerRootNode root;
        /// <summary>
        /// Set by CeUpdateTelnetInfo from the controller's reply to 'set decryption key', and reset
        /// to false whenever that query fails.
        /// </summary>
        public bool controllerEncrypted = false;
		/// <summary>
		/// True only after a successful FTP connect and login; FTP and telnet failures clear it.
		/// CeConnectAndRefreshWork reconnects only while it is false, and the tree stays disabled
		/// while it is false.
		/// </summary>
		private bool connected = false;
        /// <summary>
        /// Startup project path as the controller reports it, without extension; empty when there
        /// is none or the query failed. updateProjects compares project nodes against it.
        /// </summary>
        public string startupProject = "";
        /// <summary>
        /// Fixed at construction; limits the tree to the _system branch and turns on the FOE
        /// controls.
        /// </summary>
        private bool isFOE;
        /// <summary>
        /// Slave number and slot are passed into every FOE telnet command.
        /// </summary>
        private int FOE_slave;
        private int FOE_slot;
        /// <summary>
        /// Raised before an FOE transfer that ends in a folder refresh and cleared by
        /// CeRefreshFiles when its listing is done; FOE_Transfer_button_Click waits on it.
        /// </summary>
        private bool refreshFolderActive = false;
        /// <summary>
        /// Set by CeFOE_Transfer only when the controller's reply holds a file size; read by the
        /// click handler once FOE_running drops.
        /// </summary>
        private bool FOE_successful = false;
        /// <summary>
        /// True from the moment a CeFOE_Transfer is constructed until its Perform returns on any
        /// path; the click handler pumps messages while it is true.
        /// </summary>
        private bool FOE_running = false;
        /// <summary>
        /// Mode argument of the FOE telnet command: 0 by default, 3 when the selected file is sent
        /// as firmware.
        /// </summary>
        private int FOE_mode = 0;
        /// <summary>
        /// True when the selected file is sent as firmware, which makes CeFOE_Transfer stop the
        /// EtherCAT networks first.
        /// </summary>
        private bool FOE_firmware = false;

        private System.Windows.Forms.ImageList ceIL;
		private System.Windows.Forms.ToolTip treeTT;
		/// <summary>
		/// Node the tooltip was last set for, so tree_MouseMove only updates the tooltip when the
		/// node under the pointer changes.
		/// </summary>
		private Infragistics.Win.UltraWinTree.UltraTreeNode projTTNode;
		private System.Windows.Forms.ToolStripDropDownButton refreshButton;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel buttonPanel;
		private System.Windows.Forms.Button copyToButton;
		private System.Windows.Forms.Button copyToDesktopAndOpen;
        private System.Windows.Forms.ToolStripProgressBar statusBar;
		private System.Windows.Forms.Button deleteButton;
		private System.Windows.Forms.Button keyButton;
		private System.Windows.Forms.Button newFolderButton;



        private System.Windows.Forms.Button FOE_Transfer_button;
        private System.Windows.Forms.Panel FOE_panel;
        private System.Windows.Forms.TextBox FOE_Password_TextBox;
        private System.Windows.Forms.Label FOE_label1;
        private System.Windows.Forms.TextBox FOE_Timeout_TextBox;
        private System.Windows.Forms.Label FOE_label2;
        private System.Windows.Forms.CheckBox firmware_checkBox;


        #endregion
        /// <summary>
        /// Result text of the last FOE transfer. It holds the 'File size = ...' or 'ERROR: ...'
        /// sentence cut from the telnet log, or a fixed fallback, and is appended to the status
        /// message.
        /// </summary>
        private String filesize = "";

		/// <summary>
		/// Only stores the FOE target and prepares the FTP client and controls; nothing connects
		/// until set is called with a controller.
		/// </summary>
		public ControllerExplorer( bool isFOE, int slave, int slot )
		{
            this.isFOE     = isFOE;
            this.FOE_slave = slave;
            this.FOE_slot  = slot;

			InitializeComponent();

            // Passive mode and a 10 second timeout for the shared client; CeConnectAndRefreshWork
            // lowers the timeout to 5 before each connect.
            ftpClient.PassiveTransfer = true;
            ftpClient.Timeout = 10; //10 seconds
            // The reply handler keeps the last reply text, which refreshFolder passes on as volume
            // information.
            ftpClient.CommandSent += new Xceed.Ftp.CommandSentEventHandler(ftpClient_CommandSent);
            ftpClient.ReplyReceived += new Xceed.Ftp.ReplyReceivedEventHandler(ftpClient_ReplyReceived);

            // The designer leaves the FOE button disabled and its password and timeout fields
            // hidden; only FOE mode turns them on.
            if (isFOE)
            {
                FOE_Transfer_button.Enabled = true;
                FOE_Transfer_button.Refresh();

                FOE_label1.Visible       = true;
                FOE_label2.Visible       = true;
                FOE_Password_TextBox.Visible = true;
                FOE_Timeout_TextBox.Visible  = true;
            }
        }

        public ProjectResources.ControllerResource Controller
        {
            get
            {
                return controller;
            }

            set
            {
                controller = value;
            }
        }

        void ftpClient_CommandSent(object sender, CommandSentEventArgs e)
        {
        }

        /// <summary>
        /// Runs for every FTP reply, so the two fields always describe the reply to the latest
        /// command.
        /// </summary>
        void ftpClient_ReplyReceived(object sender, ReplyReceivedEventArgs e)
        {
            this.ftpLastReplyMessage = e.Reply.Message;
            this.ftpLastReplyCode = e.Reply.ReplyCode;
        }

		/// <summary>
		/// Call once after construction. It builds the root node, creates the work queue and queues
		/// the first connect, which in turn queues the file refresh and then the telnet query.
		/// </summary>
		public void set( ProjectResources.ControllerResource _controller )
		{
			this.Controller = _controller;

			root = new ControllerRootNode( Controller, this );
			tree.Nodes.Add( root );

			updateTitle( Controller  );

			work = new WorkQueue();
            work.Add(new CeConnectAndRefreshWork(this));

            if (isFOE) QBMain.Info("Select the desired file 'folder' to upload to, or a 'file' for download, then 'FOE Transfer' button to begin transfer...");
        }

        #region UI Controls

		/// <summary>
		/// Each UI helper below follows one pattern: called from another thread, it re-enters
		/// itself through a blocking Invoke and returns, so controls are only touched on the
		/// window's thread.
		/// </summary>
		public void updateTitle( ProjectResources.ControllerResource cnode )
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					updateTitle( cnode );
				};
				this.Invoke( mi );

				return;
			}
            // In FOE mode the title names the slave number instead of the controller.
            if (isFOE)
            {
                this.Text = "Controller Explorer FOE Transfer to/from slave #" + FOE_slave;
            }
            else
            {
                this.Text = "Controller Explorer: '" + cnode.FriendlyName + "'";
            }
		}

		private void setStatusText( String text )
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					setStatusText( text );
				};
				this.Invoke( mi );

				return;
			}

			statusText.Text = text;
		}

        /// <summary>
        /// The tree is enabled only when the form is connected as well as asked to enable. The
        /// refresh button follows enable alone, so a disconnected user can still reconnect.
        /// </summary>
        private void enableUI(bool enable)
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					enableUI( enable );
				};
				this.Invoke( mi );

				return;
			}

			tree.Enabled = ( this.connected && enable );
			refreshButton.Enabled = enable;
		}

		private void selectNode( UltraTreeNode node )
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					selectNode( node );
				};
				this.Invoke( mi );

				return;
			}

			node.Selected = true;
		}

        /// <summary>
        /// This and the following node helpers do the add or clear inside the delegate instead of
        /// recursing, which ends in the same call on the window's thread.
        /// </summary>
        private void addFolderNode(FolderNode folder, FolderNode n) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					folder.Nodes.Add( n );
				};
				this.Invoke( mi );

				return;
			}
			folder.Nodes.Add( n ); 
		}//end addFolderNode

		private void addFileNode(FolderNode folder, FileNode n) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					folder.Nodes.Add( n );
				};
				this.Invoke( mi );

				return;
			}
			folder.Nodes.Add( n ); 
		}//end addFileNode
		
		private void addProjectNode(FolderNode folder, QBProjectNode n ) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					folder.Nodes.Add( n );
				};
				this.Invoke( mi );

				return;
			}
			folder.Nodes.Add( n ); 
		}//end addProjectNode

		private void NodesClear( FolderNode folder ) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					folder.Nodes.Clear();
				};
				this.Invoke( mi );

				return;
			}
			folder.Nodes.Clear(); 
		}//end NodesClear

		private void FileNodeInArchiveAdd(QBProjectNode pn, FileNodeInArchive fnia ) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					pn.Nodes.Add( fnia );
				};
				this.Invoke( mi );

				return;
			}
			pn.Nodes.Add( fnia ); 
		}//end FileNodeInArchiveAdd

		private void QBArchiveNodesClear( QBProjectNode pn ) 
		{ 
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					pn.Nodes.Clear();
				};
				this.Invoke( mi );

				return;
			}
			pn.Nodes.Clear(); 
		}//end QBArchiveNodesClear

		/// <summary>
		/// After selecting, reselect runs the selection handler directly, so the property grid and
		/// buttons update whether or not the selection changed.
		/// </summary>
		private void refreshAndSelectNode( UltraTreeNode node ) 
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					refreshAndSelectNode( node );
				};
				this.Invoke( mi );

				return;
			}
			node.Selected = true;
			reselect();
		}//end refreshAndSelect

		/// <summary>
		/// Starts the recursive walk at the root on the window's thread.
		/// </summary>
		private void updateProjects()
		{
			if( this.InvokeRequired == true )
			{
				System.Windows.Forms.MethodInvoker mi = delegate()
				{
					updateProjects();
				};
				this.Invoke( mi );

				return;
			}
			updateProjects( (UltraTreeNode)root );
		}

		/// <summary>
		/// Recursive. Every QBProjectNode that matches the startup project turns blue and bold, and
		/// every other one black and regular. Then all children are visited, archive entries under
		/// projects included.
		/// </summary>
		private void updateProjects( UltraTreeNode node )
		{
			if( node is QBProjectNode )
            {
				QBProjectNode pNode = node as QBProjectNode;

				// The startup name arrives without extension, so '.gz' is added and both sides are
				// lowercased. Example: startup '/RAMDISK/Proj' becomes '/ramdisk/proj.gz', which
				// matches folder '/ramdisk/' plus file 'proj.gz'.
				String startup = ( this.startupProject + ".gz" ).ToLower();
				bool isStartup = ( pNode.folder + pNode.fname ).ToLower().Equals( startup );
				
				// Second try for names reported with backslashes, e.g. '\ramdisk\proj.gz' becomes
				// '/ramdisk/proj.gz'.
				if( !isStartup )
				{
					startup = startup.Replace( "\\", "/" );
					isStartup = ( pNode.folder + pNode.fname ).ToLower().Equals( startup );
				}

				pNode.Override.NodeAppearance.ForeColor = 
					( isStartup == true ) ? Color.Blue : Color.Black;
				pNode.Override.NodeAppearance.FontData.Bold = 
					( isStartup == true ) ? Infragistics.Win.DefaultableBoolean.True : Infragistics.Win.DefaultableBoolean.False;

            }
			foreach( UltraTreeNode n in node.Nodes )
            {
                updateProjects( n );
            }
		}

		/// <summary>
		/// Receives the byte percentage during uploads and 0 once each upload ends.
		/// </summary>
		private void updateStatusBar(int value)
		{
			if (this.InvokeRequired == true)
			{
				System.Windows.Forms.MethodInvoker mi = delegate ()
				{ 
                    updateStatusBar(value);
				};
				this.Invoke(mi);

				return;
			}
			statusBar.Value = value;
		}

		#endregion

		#region Work Queue Methods

		/// <summary>
		/// Queued, so the telnet change runs after any refresh that is already pending.
		/// </summary>
		public void changeStartupProject( QBProjectNode node, bool isStartup )
		{
			this.work.Add( new CeChangeStartupProject( this, node, isStartup ) );
		}

        /// <summary>
        /// A null folder is ignored, which is how an FOE transfer with no target folder skips its
        /// refresh.
        /// </summary>
        public void refreshFolder( FolderNode folder )
        {
            if( folder == null )
            {
                return;
            }

            this.work.Add( new CeRefreshFiles( this, folder ) );
        }

        /// <summary>
        /// Same as the overload above, but the refresh item is bound to the explorer passed in;
        /// CeFOE_Transfer passes its own form.
        /// </summary>
        public void refreshFolder(ControllerExplorer ce, FolderNode folder)
        {
            if (folder == null)
            {
                return;
            }
            this.work.Add(new CeRefreshFiles(ce, folder));
        }

		#endregion

		/// <summary>
		/// Closing is refused while the queue still holds items; the user has to close again once
		/// it drains.
		/// </summary>
		private void ControllerExplorer_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if( work.Count > 0 )
			{
				e.Cancel = true;
				return;
			}

			// Disconnect errors are ignored, so closing always goes on.
			try
			{
                if( ftpClient.Connected )
                {
					ftpClient.Disconnect();
				}
			}
            catch (Exception eft2)
            {
            }

			// Clears the controller's reference to this window.
			Controller.ceWindow = null;
		}//end ControllerExplorer_FormClosing

		/// <summary>
		/// Replays AfterSelect with the current selection, so the grid and buttons match it.
		/// </summary>
		private void reselect()
		{
			tree_AfterSelect( this, new SelectEventArgs( tree.SelectedNodes ) );
		}

		/// <summary>
		/// The grid shows the node only for a single selection. The button handlers read their
		/// target back from props.SelectedObject, so the grid also records the current target.
		/// </summary>
		private void tree_AfterSelect(object sender, Infragistics.Win.UltraWinTree.SelectEventArgs e)
		{
			if( e.NewSelections.Count == 1 )
			{
				props.SelectedObject = e.NewSelections[ 0 ];
			}
			else
			{
				props.SelectedObject = null;
			}

			// Buttons follow the node's interfaces. Copy needs ICopyableNode, Open on Desktop also
			// needs isOpenable, Delete needs IDeletableNode with canDelete, and Manage Keys needs
			// the root. New Folder stays disabled in every case.
			if( e.NewSelections.Count == 1 && this.connected == true )
			{
				copyToButton.Enabled = ( e.NewSelections[ 0 ] is ICopyableNode );
				copyToDesktopAndOpen.Enabled = ( e.NewSelections[ 0 ] is ICopyableNode && 
					( ( ICopyableNode )e.NewSelections[ 0 ] ).isOpenable() );
				deleteButton.Enabled = ( e.NewSelections[ 0 ] is IDeletableNode && 
					( ( IDeletableNode )e.NewSelections[ 0 ] ).canDelete() );
				newFolderButton.Enabled = false;
				keyButton.Enabled = ( e.NewSelections[ 0 ] is ControllerRootNode );
			}
			else
			{
				copyToButton.Enabled = false;
				copyToDesktopAndOpen.Enabled = false;
				deleteButton.Enabled = false;
				newFolderButton.Enabled = false;
				keyButton.Enabled = false;
			}
		}

		private void tree_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			UltraTreeNode node = this.tree.GetNodeFromPoint( new Point( e.X, e.Y ) );

			// Only acts when the hovered node changes, so the tooltip is not reset on every mouse
			// move.
			if( node != this.projTTNode )
			{
				this.projTTNode = node;

				if( node == null )
				{
					this.treeTT.Active = false;
					return;
				}
				else if( node is CENode ) 
				{
					// A CENode with null tooltip text falls through, like any other node, and
					// hides the tooltip.
					String s = ( ( CENode )node ).ToolTipText;
					if( s != null )
					{
						this.treeTT.SetToolTip( this.tree, s );
						this.treeTT.Active = true;
						return;
					}
				}
				this.treeTT.Active = false;
			}
		}

		/// <summary>
		/// Always queues a connect. When already connected, that item only queues a file refresh.
		/// </summary>
		private void refreshButton_Click(object sender, System.EventArgs e)
		{
			this.work.Add( new CeConnectAndRefreshWork( this ) );
		}//end refreshButton_Click

        /// <summary>
        /// Late-bound shell access: creates Shell.Application from its ProgID and calls NameSpace
        /// through reflection, giving the shell folder for a path or a special-folder number.
        /// </summary>
        public Shell32.Folder2 GetShell32NameSpaceFolder(Object folder)
        {
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            Object shell = Activator.CreateInstance(shellType);
            return (Shell32.Folder2)shellType.InvokeMember("NameSpace", BindingFlags.InvokeMethod, null, shell, new object[] { folder });
        }

		/// <summary>
		/// Asks for a destination with the shell folder browser and lets the node copy itself
		/// there. If anything in that throws, it copies to the desktop found through
		/// GetShell32NameSpaceFolder instead, and if that throws too it only shows a message.
		/// </summary>
		private void copyToButton_Click(object sender, System.EventArgs e)
		{
			if( props.SelectedObject == null )
			{
				return;
			}
			
			if( props.SelectedObject is ICopyableNode )
			{
                try
                {
                    Shell32.ShellClass sc = new Shell32.ShellClass();

                    Shell32.Folder2 f = (Shell32.Folder2)sc.BrowseForFolder(
                        this.Handle.ToInt32(), "Copy from controller to...",
                        BIF_NEWDIALOGSTYLE, Shell32.ShellSpecialFolderConstants.ssfDESKTOP);

                    // Null means the user cancelled the browser.
                    if (f == null)
                    {
                        return;
                    }

                    // The chosen folder's file-system path. doCopy gets false here and true from
                    // the Open on Desktop button.
                    String s = f.Self.Path;

                    (props.SelectedObject as ICopyableNode).doCopy(s, false);
                }
                catch (Exception err)
                {
                    try
                    {
                        // The desktop special-folder number is passed as the NameSpace argument.
                        Shell32.Folder2 f = GetShell32NameSpaceFolder(( Int32 )Shell32.ShellSpecialFolderConstants.ssfDESKTOP);

                        if (f == null)
                        {
                            return;
                        }

                        String s = f.Self.Path;

                        (props.SelectedObject as ICopyableNode).doCopy(s, false);
                        QBMain.Info("'Copy to' copied selected file to Desktop (Windows XP limitation).");
                    }
                    catch (Exception err2)
                    {
                        QBMain.Info("'Copy to' only supported on Windows Vista and 7, suggest using ftp.");
                    }
                }
			}
		
		}//end copyToButton_Click

		/// <summary>
		/// Copies to the current user's desktop directory with the open flag set.
		/// </summary>
		private void copyToDesktopAndOpen_Click(object sender, System.EventArgs e)
		{
			if( props.SelectedObject == null )
			{
				return;
			}
			
			if( props.SelectedObject is ICopyableNode )
			{
				( props.SelectedObject as ICopyableNode ).doCopy( Environment.GetFolderPath(
					Environment.SpecialFolder.DesktopDirectory ), true );
			}
		}//end copyToDesktopAndOpen_Click

		/// <summary>
		/// Allows a copy only while connected, for a file-drop payload, over a folder node; in
		/// every other case the effect stays None. The folder under the pointer is selected to show
		/// the target.
		/// </summary>
		private void tree_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if( !this.connected )
			{
				return;
			}
			
			bool fileDrop = e.Data.GetDataPresent( DataFormats.FileDrop );
			if( !fileDrop )
			{
				return;
			}
			
			String[] dragFiles = e.Data.GetData( DataFormats.FileDrop ) as String[];
			if( dragFiles == null )
			{
				return;
			}

			// Drag coordinates are in screen space, so they are converted to tree coordinates
			// before hit-testing.
			FolderNode node = this.tree.GetNodeFromPoint( tree.PointToClient( new Point( e.X, e.Y ) ) ) as FolderNode;
			if( node == null )
			{
				return;
			}

            e.Effect = DragDropEffects.Copy;

			node.Selected = true;
		}

		/// <summary>
		/// Queues one copy for each dropped path, then a single refresh of the target folder, which
		/// runs after all the copies.
		/// </summary>
		private void tree_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;

			if( !this.connected )
			{
				return;
			}
			
			bool fileDrop = e.Data.GetDataPresent( DataFormats.FileDrop );
			if( !fileDrop )
			{
				return;
			}

			FolderNode node = this.tree.GetNodeFromPoint( tree.PointToClient( new Point( e.X, e.Y ) ) ) as FolderNode;
			if( node == null )
			{
				return;
			}

			String[] dragFiles = e.Data.GetData( DataFormats.FileDrop ) as String[];
			if( dragFiles == null )
			{
				return;
			}
			
			foreach( String s in dragFiles )
			{
				System.IO.FileInfo fi = new System.IO.FileInfo( s );

				// A path whose attributes mark a directory becomes a folder copy, which recreates
				// that directory under the target.
				this.work.Add( new CeCopyToController( this, node, s, ( ( fi.Attributes & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory ) ) );
			}
			this.work.Add( new CeRefreshFiles( this, node ) );
		}

		private void deleteButton_Click(object sender, System.EventArgs e)
		{
			if( props.SelectedObject == null )
			{
				return;
			}
			
			// The node performs its own delete.
			if( props.SelectedObject is IDeletableNode )
			{
				( props.SelectedObject as IDeletableNode ).doDelete();
			}
		}//end deleteButton_Click

		/// <summary>
		/// Shows the key manager modally, then reconnects and refreshes so that the encryption
		/// state and the root icon are read again.
		/// </summary>
		private void keyButton_Click(object sender, System.EventArgs e)
		{
			KeyManager km = new KeyManager( controller, controller.FriendlyName, controller.Address, controller.Password );
			km.ShowDialog( this );

			this.work.Add( new CeConnectAndRefreshWork( this ) );
		}//end keyButton_Click

		private void newFolderButton_Click(object sender, System.EventArgs e)
		{

		}

		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

        /// <summary>
        /// Reads an optional leading minus and then decimal digits, stopping at the first other
        /// character; whitespace is not skipped. Examples: '60000' gives 60000, '58.' gives 58,
        /// '-12x' gives -12, and '' or 'abc' give 0.
        /// </summary>
        public static int atoi(String str)
        {
            int minus = 1;
            int num = 0;
            int cur, val, i=0, j;
            Char[] c;
            j = str.Length;
            if (j == 0) return 0;
            c = str.ToCharArray();
            if (c[0] == '-') { minus = -1; i = 1; }
            while (i < j)
            {
                if (c[i] < '0' || c[i] > '9')
                    break;
                cur = c[i] - '0';
                num = num * 10 + cur;
                i++;
            }
            return num * minus;
        }

        /// <summary>
        /// Builds one FOE job from the selected node and the password and timeout fields, queues
        /// it, then waits on the window's thread for the result. A selected file goes out with the
        /// FOE_downloadFile command, and a selected folder receives a file through FOE_uploadFile.
        /// Any other node, or a No answer, ends without queuing anything.
        /// </summary>
        private void FOE_Transfer_button_Click(object sender, EventArgs e)
        {
            if (props.SelectedObject == null)
            {
                return;
            }

            // Non-numeric text becomes 0 through atoi; the default '60000' gives 60000 ms.
            int password = atoi(FOE_Password_TextBox.Text);
            int timeout_ms = atoi(FOE_Timeout_TextBox.Text);

            #region Default Parameter Values

            // These defaults describe a configuration file; the firmware cases below replace them.
            String system_info = "CONFIGURATION";
            String system_part = "driveconfig";

            #endregion
            #region Set Download / Firmware Parameters

            bool   isDownload = false;
            int    fwIndex;
            int    indexOfPeriod;

            // Reset on each click because CeFOE_Transfer reads both fields from the form when it
            // runs.
            FOE_firmware = false;
            FOE_mode = 0;

            if (props.SelectedObject is FileNode)
            {
                // A .cff or .sfw file is sent as firmware in mode 3, and the slave-side name is
                // the file name before its extension, e.g. 'drive.cff' gives 'drive'.
                if ((props.SelectedObject as FileNode).fname.EndsWith(".cff"))
                {
                    fwIndex = (props.SelectedObject as FileNode).fname.IndexOf(".cff");
                    system_part = (props.SelectedObject as FileNode).fname.Substring(0, fwIndex);
                    system_info = "FIRMWARE";
                    FOE_mode = 3;
                    FOE_firmware = true;
                }
                else if ((props.SelectedObject as FileNode).fname.EndsWith(".sfw"))
                {
                    fwIndex = (props.SelectedObject as FileNode).fname.IndexOf(".sfw");
                    system_part = (props.SelectedObject as FileNode).fname.Substring(0, fwIndex);
                    system_info = "FIRMWARE";
                    FOE_mode = 3;
                    FOE_firmware = true;
                }
                else if (firmware_checkBox.Checked)
                {
                    indexOfPeriod = (props.SelectedObject as FileNode).fname.IndexOf(".");
                    if (indexOfPeriod > 0)
                    {
                        system_part = (props.SelectedObject as FileNode).fname.Substring(0, indexOfPeriod);
                        system_info = "FIRMWARE";
                        FOE_mode = 3;
                        FOE_firmware = true;
                    }
                }

                // Controller-side path from the node, prefixed with 'C:', e.g. folder
                // '/_system/files/foe/' and file 'x.cff' give 'C:/_system/files/foe/x.cff'.
                String s1 = "C:" + (props.SelectedObject as FileNode).folder + (props.SelectedObject as FileNode).fname;

                // Firmware and configuration differ here only in the warning text of the
                // confirmation.
                if (FOE_firmware)
                {
                    DialogResult result = QBMain.getYesNo("\r" + "WARNING FIRMWARE DOWNLOAD, ETHERCAT NETWORK WILL BE STOPPED!" +
                                                "\r\rDownloading " + system_info + " file '" + s1 +
                                                "' with password of '" + password + "' " +
                                                "\r\nand timeout of '" + timeout_ms + "' ms to slave device " +
                                                "\rusing filename of '" + system_part + "'?");
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }
                else
                {
                    DialogResult result = QBMain.getYesNo("\r" + "WARNING Configuration file changes may effect operation!" +
                                                "\r\rDownloading " + system_info + " file '" + s1 +
                                                "' with password of '" + password + "' " +
                                                "\r\nand timeout of '" + timeout_ms + "' ms to slave device " +
                                                "\rusing filename of '" + system_part + "'?");
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }
                try
                {
                    // False routes CeFOE_Transfer.Perform to its FOE_downloadFile branch.
                    isDownload = false;
                    // No folder node is passed, so the refresh after the transfer does nothing.
                    this.work.Add( new CeFOE_Transfer(this, isDownload, system_part, s1, password, timeout_ms, null));
                }
                catch (Exception err)
                {
                    QBMain.Info("'FOE Transfer' failed.");
                    return;
                }
            }
            else if (props.SelectedObject is FolderNode)
            {
                // For a folder, a prompt supplies the local file name and the slave-side name; the
                // file lands at the folder path plus '/' plus that name.
                String s1 = "C:" + (props.SelectedObject as FolderNode).path;
                QuickBuilder.Util.FOE_FilenamePrompt prompt = new QuickBuilder.Util.FOE_FilenamePrompt();
                prompt.StartPosition = FormStartPosition.CenterParent;
                prompt.ShowDialog(QBMain.MainForm);
                String system_mo_no = prompt.default_system_name;
                system_part = prompt.default_slave_name;
                this.Refresh();

                DialogResult result = QBMain.getYesNo("\r" + "Uploading " + system_info + " file to '" + s1 + "/" + system_mo_no +
                                            "' with password of '" + password + "' " +
                                            "\r\nand timeout of '" + timeout_ms + "' from slave device " +
                                            "\rusing filename of '" + system_part + "'?");
                if (result == DialogResult.No)
                {
                    return;
                }
                try
                {
                    // Raised before queuing, so the wait below also covers the folder refresh that
                    // CeFOE_Transfer queues on success; CeRefreshFiles clears it.
                    refreshFolderActive = true;
                    // True routes Perform to its FOE_uploadFile branch, and the folder node is
                    // passed for the refresh.
                    isDownload = true;
                    this.work.Add( new CeFOE_Transfer(this, isDownload, system_part, s1 + "/" + system_mo_no, password, timeout_ms, (props.SelectedObject as FolderNode)));
                }
                catch (Exception err)
                {
                    QBMain.Info("'FOE Transfer' failed.");
                    return;
                }
            }
            else
            {
                return;
            }
            #endregion
            // CeFOE_Transfer's constructor already set FOE_running, so this loop never starts on a
            // stale false. It pumps window messages so that the queued item's Invoke calls can run
            // while the handler waits.
            while (FOE_running)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            if (FOE_successful)
            {
                if (isDownload)
                {
                    // Also waits for the folder refresh to clear refreshFolderActive, so the new
                    // file is listed before success is reported.
                    while (refreshFolderActive)
                    {
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                setStatusText("FOE transfer successful. " + filesize);
            }
            else
            {
                // On failure filesize holds the controller's error sentence or a fallback text.
                String a = "FOE transfer failed. " + filesize;
                int pos;

                // 'ERROR: result code ' is 19 characters long, so the number starts at pos + 19.
                // Example: 'FOE transfer failed. ERROR: result code 58.' parses 58 and appends its
                // member name; a code with no case in motionFault_to_Text appends an empty name.
                if ((pos = a.LastIndexOf("ERROR: result code ")) > 0)
                {
                    a = a + " " + this.motionFault_to_Text((MOTION_FAULTS) ControllerExplorer.atoi(a.Substring(pos + 19))) + ".";
                }

                setStatusText(a);
            }
        }

        private void mainPanel_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Numeric result codes that the controller reports after 'ERROR: result code'. The failure
        /// message casts the parsed number to this type.
        /// </summary>
        public enum MOTION_FAULTS
        {
            MF_NO_ERROR = 0,
            MF_GENERICFAULT = 1,
            MF_INVALIDTIME = 2,
            MF_INVALIDVEL = 3,
            MF_INVALIDACC = 4,
            MF_INVALIDDEC = 5,
            MF_INVALIDRATE = 6,
            MF_ONLYINBG = 7,
            MF_MOTIONACTIVE = 8,
            MF_UNIMPLEMENTED = 9,
            MF_WRONGMODE = 10,
            MF_FGMSBLIMIT = 11,
            MF_NOTINSLEW = 12,
            MF_FOLLOWERR = 13,
            MF_BADINPUTNO = 14,
            MF_NOTENABLED = 15,
            MF_BADARGUMENT1 = 16,
            MF_INVALID_TBL_OP = 17,
            MF_NOTINTRACK = 18,
            MF_CANTCONSUME = 19,
            MF_SESGMOVE_ERROR = 20,
            MF_SESGMOVE_SIZE = 21,
            MF_NOCAMFILE = 22,
            MF_REMOTE_READ = 23,
            MF_REMOTE_WRITE = 24,
            MF_NOMSBFILE = 25,
            MF_BADARGUMENT2 = 26,
            MF_BADARGUMENT3 = 27,
            MF_BADARGUMENT4 = 28,
            MF_SDO_READ = 29,
            MF_SDO_WRITE = 30,
            MF_DRIVE_ERR_MSG = 31,
            MF_ECAT_OFFLINE = 32,
            MF_DCSYNC = 33,
            MF_INVALID_ECAT_MODE = 34,
            MF_STACK_ERROR = 35,
            MF_READONLY = 36,
            MF_INVALID_TBL_OP_Y = 37,
            MF_INVALID_TBL_OP_Z = 38,
            MF_INVALID_TRACKING = 39,
            MF_TIMEOUT = 40,
            MF_ERROR_NO_SERVO = 41,
            MF_ABORT_REQUESTED = 42,
            MF_ERROR_OO_RANGE = 43,
            MF_ERROR_INIT_CONFIG = 44,
            MF_ERROR_NO_INIT = 45,
            MF_ERROR_NO_PREOP = 46,
            MF_ERROR_NO_SAFEOP = 47,
            MF_ERROR_NO_OPERATIONAL = 48,
            MF_ERROR_INIT_PDO = 49,
            MF_ERROR_REMAP_CONFIG = 50,
            MF_ERROR_DC_RESTORE = 51,
            MF_ERROR_DC_SYNC01 = 52,
            MF_ERROR_ILLEGAL_VAL = 53,
            MF_ERROR_NOT_ONLINE = 54,
            MF_ERROR_PACKET_ERROR = 55,
            MF_ERROR_FOE_ERROR = 56,
            MF_ERROR_FOE_PACKETNUMBER = 57,
            MF_ERROR_FOE_FILE_NOTFOUND = 58,
            MF_ERROR_FOE_TIMEOUT = 59,
            MF_ERROR_FILE_OPEN = 60,
            MF_ERROR_FILE_WRITE_ERR = 61,
            MF_ERROR_FILE_READ_ERR = 62,
            MF_MESSAGE_RESULT = 100,
            MF_NTX_TYPE_RT_PROCESS = 101,
            MF_ECATQueAPI = 102,
            MF_ECATQue_RESPONSE = 103,
            MF_ECATQue_REQUEST = 104,
            MF_NAME_TO_LONG = 105
        };

        /// <summary>
        /// Maps a subset of codes to their member names. Every other code gives an empty string,
        /// including numbers with no member.
        /// </summary>
        private string motionFault_to_Text(MOTION_FAULTS code)
        {
            switch (code)
            {
                case MOTION_FAULTS.MF_NO_ERROR:
                    return "MF_NO_ERROR";
                case MOTION_FAULTS.MF_GENERICFAULT:
                    return "MF_GENERICFAULT";
                case MOTION_FAULTS.MF_UNIMPLEMENTED:
                    return "MF_UNIMPLEMENTED";
                case MOTION_FAULTS.MF_ECAT_OFFLINE:
                    return "MF_ECAT_OFFLINE";
                case MOTION_FAULTS.MF_TIMEOUT:
                    return "MF_TIMEOUT";
                case MOTION_FAULTS.MF_ABORT_REQUESTED:
                    return "MF_ABORT_REQUESTED";
                case MOTION_FAULTS.MF_ERROR_NO_INIT:
                    return "MF_ERROR_NO_INIT";
                case MOTION_FAULTS.MF_ERROR_NO_SAFEOP:
                    return "MF_ERROR_NO_SAFEOP";
                case MOTION_FAULTS.MF_ERROR_NO_OPERATIONAL:
                    return "MF_ERROR_NO_OPERATIONAL";
                case MOTION_FAULTS.MF_ERROR_ILLEGAL_VAL:
                    return "MF_ERROR_ILLEGAL_VAL";
                case MOTION_FAULTS.MF_ERROR_NOT_ONLINE:
                    return "MF_ERROR_NOT_ONLINE";
                case MOTION_FAULTS.MF_ERROR_PACKET_ERROR:
                    return "MF_ERROR_PACKET_ERROR";
                case MOTION_FAULTS.MF_ERROR_FOE_ERROR:
                    return "MF_ERROR_FOE_ERROR";
                case MOTION_FAULTS.MF_ERROR_FOE_PACKETNUMBER:
                    return "MF_ERROR_FOE_PACKETNUMBER";
                case MOTION_FAULTS.MF_ERROR_FOE_FILE_NOTFOUND:
                    return "MF_ERROR_FOE_FILE_NOTFOUND";
                case MOTION_FAULTS.MF_ERROR_FOE_TIMEOUT:
                    return "MF_ERROR_FOE_TIMEOUT";
                case MOTION_FAULTS.MF_ERROR_FILE_OPEN:
                    return "MF_ERROR_FILE_OPEN";
                case MOTION_FAULTS.MF_ERROR_FILE_READ_ERR:
                    return "MF_ERROR_FILE_READ_ERR";
                case MOTION_FAULTS.MF_NAME_TO_LONG:
                    return "MF_NAME_TO_LONG";
                default:
                    return "";
            }
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Disposes the designer components, such as the image list and the tooltip.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The FOE button starts disabled and its fields hidden until the
		/// constructor turns them on in FOE mode. The tree accepts drops for tree_DragOver and
		/// tree_DragDrop.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControllerExplorer));
			this.status = new System.Windows.Forms.StatusStrip();
			this.refreshButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.statusBar = new System.Windows.Forms.ToolStripProgressBar();
			this.statusText = new System.Windows.Forms.ToolStripStatusLabel();
			this.menu = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
			this.props = new LorsaLia.Controls.FilteredPropertyGrid();
			this.tree = new Infragistics.Win.UltraWinTree.UltraTree();
			this.ceIL = new System.Windows.Forms.ImageList(this.components);
			this.buttonPanel = new System.Windows.Forms.TableLayoutPanel();
			this.FOE_Transfer_button = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			this.copyToButton = new System.Windows.Forms.Button();
			this.copyToDesktopAndOpen = new System.Windows.Forms.Button();
			this.keyButton = new System.Windows.Forms.Button();
			this.newFolderButton = new System.Windows.Forms.Button();
			this.FOE_panel = new System.Windows.Forms.Panel();
			this.firmware_checkBox = new System.Windows.Forms.CheckBox();
			this.FOE_Timeout_TextBox = new System.Windows.Forms.TextBox();
			this.FOE_label2 = new System.Windows.Forms.Label();
			this.FOE_Password_TextBox = new System.Windows.Forms.TextBox();
			this.FOE_label1 = new System.Windows.Forms.Label();
			this.treeTT = new System.Windows.Forms.ToolTip(this.components);
			this.status.SuspendLayout();
			this.menu.SuspendLayout();
			this.mainPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
			this.buttonPanel.SuspendLayout();
			this.FOE_panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// status
			// 
			this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.refreshButton,
			this.statusBar,
			this.statusText});
			this.status.Location = new System.Drawing.Point(0, 416);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(656, 22);
			this.status.TabIndex = 1;
			this.status.Text = "Status";
			// 
			// refreshButton
			// 
			this.refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshButton.Image")));
			this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.ShowDropDownArrow = false;
			this.refreshButton.Size = new System.Drawing.Size(20, 20);
			this.refreshButton.Text = "Refresh";
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(100, 16);
			// 
			// statusText
			// 
			this.statusText.Name = "statusText";
			this.statusText.Size = new System.Drawing.Size(0, 17);
			// 
			// menu
			// 
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem});
			this.menu.Location = new System.Drawing.Point(0, 0);
			this.menu.Name = "menu";
			this.menu.Size = new System.Drawing.Size(656, 24);
			this.menu.TabIndex = 2;
			this.menu.Text = "Controller Explorer Menu";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// mainPanel
			// 
			this.mainPanel.ColumnCount = 2;
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.mainPanel.Controls.Add(this.props, 1, 0);
			this.mainPanel.Controls.Add(this.tree, 0, 0);
			this.mainPanel.Controls.Add(this.buttonPanel, 0, 1);
			this.mainPanel.Controls.Add(this.FOE_panel, 1, 1);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 24);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.RowCount = 2;
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
			this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.mainPanel.Size = new System.Drawing.Size(656, 392);
			this.mainPanel.TabIndex = 3;
			this.mainPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.mainPanel_Paint);
			// 
			// props
			// 
			this.props.BrowsableProperties = null;
			this.props.Dock = System.Windows.Forms.DockStyle.Fill;
			this.props.HiddenAttributes = null;
			this.props.HiddenProperties = null;
			this.props.Location = new System.Drawing.Point(331, 3);
			this.props.Name = "props";
			this.props.Size = new System.Drawing.Size(322, 336);
			this.props.TabIndex = 0;
			// 
			// tree
			// 
			this.tree.AllowDrop = true;
			this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tree.HideSelection = false;
			this.tree.ImageList = this.ceIL;
			this.tree.Location = new System.Drawing.Point(3, 3);
			this.tree.Name = "tree";
			this.tree.Size = new System.Drawing.Size(322, 336);
			this.tree.TabIndex = 1;
			this.tree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.tree_AfterSelect);
			this.tree.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tree_MouseMove);
			this.tree.DragOver += new System.Windows.Forms.DragEventHandler(this.tree_DragOver);
			this.tree.DragDrop += new System.Windows.Forms.DragEventHandler(this.tree_DragDrop);
			// 
			// ceIL
			// 
			this.ceIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ceIL.ImageStream")));
			this.ceIL.TransparentColor = System.Drawing.Color.Transparent;
			this.ceIL.Images.SetKeyName(0, "5300_16.png");
			this.ceIL.Images.SetKeyName(1, "folder.png");
			this.ceIL.Images.SetKeyName(2, "cabinet.png");
			this.ceIL.Images.SetKeyName(3, "document_plain.png");
			this.ceIL.Images.SetKeyName(4, "documents.png");
			this.ceIL.Images.SetKeyName(5, "hammer.png");
			this.ceIL.Images.SetKeyName(6, "cabinetLock.png");
			this.ceIL.Images.SetKeyName(7, "5300_16Lock.png");
			// 
			// buttonPanel
			// 
			this.buttonPanel.ColumnCount = 3;
			this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.buttonPanel.Controls.Add(this.FOE_Transfer_button, 0, 1);
			this.buttonPanel.Controls.Add(this.deleteButton, 0, 1);
			this.buttonPanel.Controls.Add(this.copyToButton, 0, 0);
			this.buttonPanel.Controls.Add(this.copyToDesktopAndOpen, 0, 1);
			this.buttonPanel.Controls.Add(this.keyButton, 2, 0);
			this.buttonPanel.Controls.Add(this.newFolderButton, 1, 0);
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonPanel.Location = new System.Drawing.Point(3, 345);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.RowCount = 2;
			this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.buttonPanel.Size = new System.Drawing.Size(322, 44);
			this.buttonPanel.TabIndex = 2;
			// 
			// FOE_Transfer_button
			// 
			this.FOE_Transfer_button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FOE_Transfer_button.Enabled = false;
			this.FOE_Transfer_button.Image = ((System.Drawing.Image)(resources.GetObject("FOE_Transfer_button.Image")));
			this.FOE_Transfer_button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.FOE_Transfer_button.Location = new System.Drawing.Point(0, 22);
			this.FOE_Transfer_button.Margin = new System.Windows.Forms.Padding(0);
			this.FOE_Transfer_button.MinimumSize = new System.Drawing.Size(100, 0);
			this.FOE_Transfer_button.Name = "FOE_Transfer_button";
			this.FOE_Transfer_button.Size = new System.Drawing.Size(107, 22);
			this.FOE_Transfer_button.TabIndex = 6;
			this.FOE_Transfer_button.Text = "FOE Transfer";
			this.FOE_Transfer_button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.treeTT.SetToolTip(this.FOE_Transfer_button, "File transfer over EtherCAT");
			this.FOE_Transfer_button.UseVisualStyleBackColor = true;
			this.FOE_Transfer_button.Click += new System.EventHandler(this.FOE_Transfer_button_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("deleteButton.Image")));
			this.deleteButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.deleteButton.Location = new System.Drawing.Point(107, 22);
			this.deleteButton.Margin = new System.Windows.Forms.Padding(0);
			this.deleteButton.MinimumSize = new System.Drawing.Size(100, 0);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new System.Drawing.Size(107, 22);
			this.deleteButton.TabIndex = 3;
			this.deleteButton.Text = "Delete";
			this.deleteButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// copyToButton
			// 
			this.copyToButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.copyToButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToButton.Image")));
			this.copyToButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.copyToButton.Location = new System.Drawing.Point(0, 0);
			this.copyToButton.Margin = new System.Windows.Forms.Padding(0);
			this.copyToButton.MinimumSize = new System.Drawing.Size(100, 0);
			this.copyToButton.Name = "copyToButton";
			this.copyToButton.Size = new System.Drawing.Size(107, 22);
			this.copyToButton.TabIndex = 0;
			this.copyToButton.Text = "Copy to...";
			this.copyToButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.treeTT.SetToolTip(this.copyToButton, "Copy to a Folder");
			this.copyToButton.UseVisualStyleBackColor = true;
			this.copyToButton.Click += new System.EventHandler(this.copyToButton_Click);
			// 
			// copyToDesktopAndOpen
			// 
			this.copyToDesktopAndOpen.Dock = System.Windows.Forms.DockStyle.Fill;
			this.copyToDesktopAndOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.copyToDesktopAndOpen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.copyToDesktopAndOpen.Location = new System.Drawing.Point(214, 22);
			this.copyToDesktopAndOpen.Margin = new System.Windows.Forms.Padding(0);
			this.copyToDesktopAndOpen.MinimumSize = new System.Drawing.Size(100, 0);
			this.copyToDesktopAndOpen.Name = "copyToDesktopAndOpen";
			this.copyToDesktopAndOpen.Size = new System.Drawing.Size(108, 22);
			this.copyToDesktopAndOpen.TabIndex = 1;
			this.copyToDesktopAndOpen.Text = "Open on Desktop";
			this.treeTT.SetToolTip(this.copyToDesktopAndOpen, "Copy to Desktop And Open");
			this.copyToDesktopAndOpen.UseVisualStyleBackColor = true;
			this.copyToDesktopAndOpen.Click += new System.EventHandler(this.copyToDesktopAndOpen_Click);
			// 
			// keyButton
			// 
			this.keyButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.keyButton.Image = ((System.Drawing.Image)(resources.GetObject("keyButton.Image")));
			this.keyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.keyButton.Location = new System.Drawing.Point(214, 0);
			this.keyButton.Margin = new System.Windows.Forms.Padding(0);
			this.keyButton.MinimumSize = new System.Drawing.Size(100, 0);
			this.keyButton.Name = "keyButton";
			this.keyButton.Size = new System.Drawing.Size(108, 22);
			this.keyButton.TabIndex = 4;
			this.keyButton.Text = "Manage Keys";
			this.keyButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.keyButton.UseVisualStyleBackColor = true;
			this.keyButton.Click += new System.EventHandler(this.keyButton_Click);
			// 
			// newFolderButton
			// 
			this.newFolderButton.Dock = System.Windows.Forms.DockStyle.Fill;
			this.newFolderButton.Enabled = false;
			this.newFolderButton.Image = ((System.Drawing.Image)(resources.GetObject("newFolderButton.Image")));
			this.newFolderButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.newFolderButton.Location = new System.Drawing.Point(107, 0);
			this.newFolderButton.Margin = new System.Windows.Forms.Padding(0);
			this.newFolderButton.MinimumSize = new System.Drawing.Size(100, 0);
			this.newFolderButton.Name = "newFolderButton";
			this.newFolderButton.Size = new System.Drawing.Size(107, 22);
			this.newFolderButton.TabIndex = 5;
			this.newFolderButton.Text = "New Folder";
			this.newFolderButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.newFolderButton.UseVisualStyleBackColor = true;
			this.newFolderButton.Click += new System.EventHandler(this.newFolderButton_Click);
			// 
			// FOE_panel
			// 
			this.FOE_panel.Controls.Add(this.firmware_checkBox);
			this.FOE_panel.Controls.Add(this.FOE_Timeout_TextBox);
			this.FOE_panel.Controls.Add(this.FOE_label2);
			this.FOE_panel.Controls.Add(this.FOE_Password_TextBox);
			this.FOE_panel.Controls.Add(this.FOE_label1);
			this.FOE_panel.Location = new System.Drawing.Point(331, 345);
			this.FOE_panel.Name = "FOE_panel";
			this.FOE_panel.Size = new System.Drawing.Size(322, 44);
			this.FOE_panel.TabIndex = 3;
			// 
			// firmware_checkBox
			// 
			this.firmware_checkBox.AutoSize = true;
			this.firmware_checkBox.Location = new System.Drawing.Point(229, 12);
			this.firmware_checkBox.Name = "firmware_checkBox";
			this.firmware_checkBox.Size = new System.Drawing.Size(92, 17);
			this.firmware_checkBox.TabIndex = 40;
			this.firmware_checkBox.Text = "FOE Firmware";
			this.treeTT.SetToolTip(this.firmware_checkBox, "If checked that download as firmware with using BOOTSTRAP mode.");
			this.firmware_checkBox.UseVisualStyleBackColor = true;
			// 
			// FOE_Timeout_TextBox
			// 
			this.FOE_Timeout_TextBox.Location = new System.Drawing.Point(120, 24);
			this.FOE_Timeout_TextBox.Name = "FOE_Timeout_TextBox";
			this.FOE_Timeout_TextBox.Size = new System.Drawing.Size(100, 20);
			this.FOE_Timeout_TextBox.TabIndex = 3;
			this.FOE_Timeout_TextBox.Text = "60000";
			this.treeTT.SetToolTip(this.FOE_Timeout_TextBox, "File access password numeric, 0 is none");
			this.FOE_Timeout_TextBox.Visible = false;
			// 
			// FOE_label2
			// 
			this.FOE_label2.AutoSize = true;
			this.FOE_label2.Location = new System.Drawing.Point(6, 28);
			this.FOE_label2.Name = "FOE_label2";
			this.FOE_label2.Size = new System.Drawing.Size(90, 13);
			this.FOE_label2.TabIndex = 2;
			this.FOE_label2.Text = "FOE timeout (ms):";
			this.FOE_label2.Visible = false;
			// 
			// FOE_Password_TextBox
			// 
			this.FOE_Password_TextBox.Location = new System.Drawing.Point(120, 1);
			this.FOE_Password_TextBox.Name = "FOE_Password_TextBox";
			this.FOE_Password_TextBox.Size = new System.Drawing.Size(100, 20);
			this.FOE_Password_TextBox.TabIndex = 1;
			this.FOE_Password_TextBox.Text = "0";
			this.treeTT.SetToolTip(this.FOE_Password_TextBox, "File access password numeric, 0 is none");
			this.FOE_Password_TextBox.Visible = false;
			// 
			// FOE_label1
			// 
			this.FOE_label1.AutoSize = true;
			this.FOE_label1.Location = new System.Drawing.Point(3, 5);
			this.FOE_label1.Name = "FOE_label1";
			this.FOE_label1.Size = new System.Drawing.Size(97, 13);
			this.FOE_label1.TabIndex = 0;
			this.FOE_label1.Text = "FOE opt password:";
			this.FOE_label1.Visible = false;
			// 
			// ControllerExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(656, 438);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this.status);
			this.Controls.Add(this.menu);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menu;
			this.Name = "ControllerExplorer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ControllerExplorer";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ControllerExplorer_FormClosing);
			this.status.ResumeLayout(false);
			this.status.PerformLayout();
			this.menu.ResumeLayout(false);
			this.menu.PerformLayout();
			this.mainPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
			this.buttonPanel.ResumeLayout(false);
			this.FOE_panel.ResumeLayout(false);
			this.FOE_panel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

        #region Work Queue Items

        /// <summary>
        /// Connects and logs in to the controller's FTP server when the form is not connected, then
        /// queues a full refresh. Any exception leaves the form disconnected with the refresh
        /// button usable.
        /// </summary>
        private class CeConnectAndRefreshWork : WorkItem
        {
			private ControllerExplorer ce;

            public CeConnectAndRefreshWork(ControllerExplorer ce)
            {
                this.ce = ce;
            }
			
            public override void Perform()
            {
                try
                {
					// Selects the root first, so no stale node stays the target while the tree is
					// rebuilt.
					ce.selectNode( ce.root );

                    if (!ce.connected)
                    {
						ce.enableUI( false );

                        try
                        {
                            // Drops any half-open session before reconnecting; errors from that
                            // are ignored.
                            if( ce.ftpClient.Connected )
                            {
								ce.ftpClient.Disconnect();
							}
                        }
                        catch (Exception eft2)
                        {
                        }

						ce.ftpClient.Timeout = 5;
                        
						// An address may carry a prefix up to '='. Only the part after the first
						// '=' is used, e.g. 'host=ctrl1' gives 'ctrl1'; an '=' at position 0 is
						// kept.
						string address = ce.Controller.Address;
						int index = address.IndexOf('=');
						if (index > 0)
							address = address.Substring(index + 1);

						ce.ftpClient.Connect(address);

                        if (ce.ftpClient.Connected)
                        {
                            // Logs in with the fixed user 'admin' and the controller's password;
                            // an exception from the login goes to the catch below.
                            ce.ftpClient.Login("admin", ce.Controller.Password);
                            ce.connected = true;
							ce.setStatusText("Connected");

                            ce.enableUI(true);
                        }
                        else
                        {
                            ce.connected = false;
							ce.setStatusText("Unable to connect to controller: Refresh connection to reconnect");
							ce.enableUI(true);
							return;
                        }
                    }

                    // Queued rather than run here, so it follows this item in the queue; it is
                    // also queued when the form was already connected.
                    ce.work.Add(new CeRefreshFiles(ce));
                }
                catch (Exception err)
                {
                    ce.connected = false;
					ce.setStatusText("Unable to connect to controller: Refresh connection to reconnect");
					ce.enableUI(true);
				}
            }//end Perform
        }//end CeConnectAndRefreshWork

        /// <summary>
        /// Reads encryption state and the startup project over telnet, then redraws the root icon
        /// and the project highlighting. Any failure resets both values, drops FTP and the
        /// connection and shows the error text; Refresh stays usable to reconnect.
        /// </summary>
        private class CeUpdateTelnetInfo : WorkItem
        {
			private ControllerExplorer ce;
			
            public CeUpdateTelnetInfo(ControllerExplorer ce)
            {
                this.ce = ce;
			}
			
			public override void Perform()
	        {
                QuickBuilder.Util.ScriptingTelnet telnet = null;
				// The UI stays disabled for the whole telnet exchange.
				ce.enableUI( false );

                try
                {
                    telnet = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);

                    if (telnet.Connect())
                    {
                        // Login exchange using the exact prompts the controller sends, including
                        // two trailing spaces.
                        telnet.WaitForText("Login:  ");
                        telnet.SendAndWait("admin", "Password:  ");
                        telnet.SendText(ce.Controller.Password);

                        telnet.WaitForText_DeviceCheck( ce.Controller.telnetPrompt(), ce.Controller.telnetBadPrompt() );
						// The log is cleared before each command, so the text checks only see that
						// command's reply.
						telnet.ClearSessionLog();
						telnet.SendAndWait( "set decryption key", ce.Controller.telnetPrompt() );
						// Any reply without 'No Decryption' counts as encrypted.
						ce.controllerEncrypted = !telnet.SessionLog.Contains( "No Decryption" );

						telnet.ClearSessionLog();
						telnet.SendAndWait( "get startup project", ce.Controller.telnetPrompt() );
						if( telnet.SessionLog.Contains( "ERROR: " ) )
						{
							ce.startupProject = "";
						}
						else
						{
							// Keeps the text between the success prefix and the next period, so
							// the stored name has no extension; updateProjects adds '.gz' back.
							ce.startupProject = telnet.FindStringBetween( "SUCCESS:  Startup project - ", ".", "" );
						}

                        telnet.Disconnect();
                    }
                    else
                    {
                        ce.controllerEncrypted = false;
						ce.startupProject = "";
					}

					// On this path they run after both success and a failed telnet connect, so the
					// icon and the highlighting match the values just set.
					ce.root.updateIcon();
					ce.refreshAndSelectNode( ce.root );
					ce.updateProjects();
					
					ce.enableUI( true );
                }
                catch (Exception err)
                {
						// A telnet failure also tears down FTP, so the next Refresh does a full
						// reconnect.
						ce.controllerEncrypted = false;
						ce.startupProject = "";

				        if (telnet!=null)
				        {
					        telnet.Disconnect();
				        }
						
						ce.setStatusText( err.Message );
						ce.connected = false;
					    ce.enableUI( true );

						try
						{
							if( ce.ftpClient.Connected )
							{
								ce.ftpClient.Disconnect();
							}
						}
                        catch (Exception eft2)
                        {
                        }
                }

            }//end Perform
        }//end CeUpdateTelnetInfo

		/// <summary>
		/// Sets or clears the controller's startup project over telnet, then reloads the telnet
		/// info so the tree shows what the controller now reports.
		/// </summary>
		private class CeChangeStartupProject : WorkItem
		{
			private ControllerExplorer ce;
			private QBProjectNode node;
			private bool isStartup;

			public CeChangeStartupProject( ControllerExplorer ce, QBProjectNode node, bool isStartup )
			{
				this.ce = ce;
				this.node = node;
				this.isStartup = isStartup;
			}

			public override void Perform()
			{
				ce.enableUI( false );

                try
                {
					QuickBuilder.Util.ScriptingTelnet telnet = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, ce.Controller.Timeout_TELNET);

                    if (telnet.Connect())
                    {
                        telnet.WaitForText("Login:  ");
                        telnet.SendAndWait("admin", "Password:  ");
                        telnet.SendText(ce.Controller.Password);

                        telnet.WaitForText(ce.Controller.telnetPrompt());

						if( !isStartup )
						{
							telnet.SendAndWait( "clear startup project", ce.Controller.telnetPrompt() );
						}
						else
						{
							// The path is the project's folder plus file name, e.g. '/ramdisk/'
							// and 'proj.gz' send 'set startup project /ramdisk/proj.gz'.
							telnet.SendAndWait( "set startup project " + node.folder + node.fname, ce.Controller.telnetPrompt() );
						}

						telnet.Disconnect();
					}
                }
                catch{}

				// Telnet errors are swallowed above; either way, the reload below shows the
				// controller's actual state.
				ce.refreshAndSelectNode( ce.root );
				// Runs the telnet reload inline instead of queuing it, so the final reselect of
				// the project node comes after the highlighting update.
				new CeUpdateTelnetInfo( ce ).Perform();
				ce.refreshAndSelectNode( node );
			}
		}

        /// <summary>
        /// Lists controller folders over the shared FTP session and rebuilds their tree nodes. The
        /// one-argument form rebuilds everything under the root, and the folder form rebuilds one
        /// folder. Every path ends by queuing CeUpdateTelnetInfo and clearing refreshFolderActive.
        /// </summary>
        private class CeRefreshFiles : WorkItem
        {
            private ControllerExplorer ce;
            private FolderNode folderToRefresh;
            /// <summary>
            /// True for the refresh of the whole root; the folder constructor clears it.
            /// </summary>
            private bool refreshRoot = true;

            public CeRefreshFiles(ControllerExplorer ce)
            {
                this.ce = ce;
            }

            public CeRefreshFiles(ControllerExplorer ce, FolderNode folder )
                : this(ce)
            {
                this.refreshRoot = false;
                this.folderToRefresh = folder;
            }

            public override void Perform()
            {
                // When disconnected, no listing is tried. The flag is still cleared so an FOE wait
                // loop ends, and the telnet query is still queued.
                if (!ce.connected)
                {
                    ce.setStatusText("Not connected: Refresh connection to reconnect");
                    ce.refreshFolderActive = false;
                    ce.work.Add(new CeUpdateTelnetInfo(ce));
                    return;
                }

                if (refreshRoot)
                {
                    if (refreshAll())
                    {
                        ce.setStatusText("Connected");
                    }
                }
                else
                {
                    ce.enableUI( false );

					ce.setStatusText("Updating...");

                    try
                    {
                        ce.ftpClient.ChangeCurrentFolder(folderToRefresh.path);
						if( refreshFolder( folderToRefresh ) )
						{
							ce.setStatusText("Connected");
							ce.selectNode( folderToRefresh );
						}
						else
						{
							ce.connected = false;
							ce.setStatusText("Unable to view files on controller: Refresh connection to reconnect");
						}
                    }
                    catch (Exception err)
                    {
                        ce.connected = false;
						ce.setStatusText("Unable to view files on controller: Refresh connection to reconnect");
					}

					ce.enableUI( true );
                }

                // Cleared after the listing but before the queued telnet item runs, so the FOE
                // handler's wait ends once the files are listed.
                ce.work.Add(new CeUpdateTelnetInfo(ce));
                ce.refreshFolderActive = false;
            }
			
			/// <summary>
			/// Clears the root, lists '/', and adds each allowed top-level folder, refreshing it
			/// recursively. The first failing folder stops the loop and marks the form
			/// disconnected. Returns whether every listing succeeded.
			/// </summary>
			public bool refreshAll()
			{
				bool status = true;
		
				ce.enableUI( false );
				ce.setStatusText("Updating...");

				try
                {
                    // Tree changes go through Invoke because Perform may run off the window's
                    // thread.
                    ce.Invoke((MethodInvoker)delegate()
                    {
                        ce.root.Nodes.Clear();
                    });

                    ce.ftpClient.ChangeCurrentFolder("/");
                    FtpItemInfoList rootItems = ce.ftpClient.GetFolderContents();
                    foreach (FtpItemInfo fj in rootItems)
                    {
						if( !status )
						{
							break;
						}

                        if (fj.Type == FtpItemType.Folder
                            && !fj.Name.Equals(".") && !fj.Name.Equals(".."))
                        {

                            // In FOE mode only '_system' or '_System' is shown. Otherwise
                            // 'ramdisk' or 'RAMDISK' is also allowed, and every other top-level
                            // folder is skipped.
                            if ((ce.isFOE)&&(!((fj.Name.Equals("_system")) || (fj.Name.Equals("_System")))))
                            {//if in FOE mode only show the _system path folder at root

                                continue;
                            }
                            else if ((!ce.isFOE)&&(!((fj.Name.Equals("_system")) || (fj.Name.Equals("_System")) ||
                                                 (fj.Name.Equals("ramdisk")) || (fj.Name.Equals("RAMDISK")))))
                            {//else do not show folders that are not relevant

                                continue;
                            }

                            // Root folders get the path '/' plus the folder name.
                            FolderNode node = new FolderNode("/" + fj.Name, fj, true, ce);
                            ce.Invoke((MethodInvoker)delegate()
                            {
                                ce.root.Nodes.Add(node);
                            });
							status = refreshFolder(node);
                        }
                    }

					if( !status )
					{
						ce.connected = false;
						ce.setStatusText("Unable to view files on controller: Refresh connection to reconnect");
					}

					ce.enableUI( true );

                    // In FOE mode the filtered tree is expanded fully; errors from that are
                    // ignored.
                    if (ce.isFOE)
                    { //if in FOE mode, expand branches available
                        try
                        {
                            // on the window's thread, like the other changes of the tree here
                            ce.Invoke((MethodInvoker)delegate()
                            {
                                ce.root.ExpandAll();
                            });
                        }
                        catch(Exception eft3)
                        {
                        }
                    }

					return status;
                }
                catch (Exception err)
                {
                    // An exception drops the connection, and the tree control is re-enabled
                    // through Invoke.
                    ce.connected = false;
					ce.setStatusText("Unable to view files on controller: Refresh connection to reconnect");
					ce.root.Nodes.Clear();
                    ce.Invoke((MethodInvoker)delegate()
                    {
                        ce.tree.Enabled = true;
                    });
                }

				ce.enableUI( true );
			
				return false;
			}

            /// <summary>
            /// Clears and refills one folder node, going depth first into subfolders. A failure in
            /// any subfolder returns false at once and leaves the rest of this folder unlisted.
            /// Project archives that fail to load do not change the result.
            /// </summary>
            public bool refreshFolder(FolderNode fn)
            {
				ce.setStatusText("Updating folder: " + fn.path + "...");
                ce.NodesClear(fn);

                try
                {
                    ce.ftpClient.ChangeCurrentFolder(fn.path);
                    ArrayList filterMe = new ArrayList();

                    // The raw listing is read first to collect linked-group entries; folders whose
                    // names were collected are left out of the tree.
                    StringList rawContents = ce.ftpClient.GetRawFolderContents();
                    foreach (String s in rawContents)
                    {
                        if (s.StartsWith("d") && s.Contains(" lnked group "))
                        {
							//123:drwxr-xr-x  1 root     root                  lnked group - _FOE
                            filterMe.Add(s.Split(':')[1].Substring(3));
                        }
                    }

                    FtpItemInfoList iList = ce.ftpClient.GetFolderContents();
                    // Called right after GetFolderContents, so the stored message is that
                    // listing's reply.
                    fn.setVolumeInfo(ce.ftpLastReplyMessage);
                    foreach (FtpItemInfo fj in iList)
                    {
                        switch (fj.Type)
                        {
                            case FtpItemType.Folder:
                                if (!fj.Name.Equals(".") && !fj.Name.Equals("..") && !filterMe.Contains(fj.Name))
                                {

									String tempFolder = fn.path + "/" + fj.Name;

									// In FOE mode only /_system, /_system/files and anything under
									// /_system/files/foe is added and descended. Outside FOE mode
									// every subfolder is.
									if( !ce.isFOE || tempFolder.Equals("/_system") || tempFolder.Equals("/_system/files") || tempFolder.StartsWith("/_system/files/foe") ) 
									{
										FolderNode node = new FolderNode(tempFolder, fj, false, ce);
										ce.addFolderNode(fn, node);

										bool refreshStatus = refreshFolder(node);
										
										if( !refreshStatus )
										{
											return false;
										}
									}
                                }
                                break;
                            case FtpItemType.File:
                                // Files ending in '.gz', in any letter case, are treated as
                                // project archives and read at once; other files become plain file
                                // nodes.
                                if (fj.Name.ToLower().EndsWith(".gz"))
                                {
                                    QBProjectNode node = new QBProjectNode(fn.path + "/", fj.Name, fj, ce);
                                    ce.addProjectNode(fn, node);
                                    refreshQBArchive(node);
                                }
                                else
                                {
                                    FileNode node = new FileNode(fn.path + "/", fj.Name, fj, ce);
                                    ce.addFileNode(fn, node);
                                }
                                break;
                        }
                    }
                }
                catch (Exception err)
                {
                    return false;
				}
				
				return true;
            }

            /// <summary>
            /// Downloads the whole archive into memory over its own FTP connection and opens it as
            /// a gzip archive. It then adds a node for each entry except the manifest, which the
            /// project node reads, and .cex, .cexe and .dso files. On any error the entries added
            /// so far are cleared and false is returned.
            /// </summary>
            private bool refreshQBArchive(QBProjectNode pn)
			{
				ce.setStatusText("Updating and caching archive: " + pn.folder + pn.name + "...");

                try
                {
                    using (FtpConnection ftpConnection = new FtpConnection(ce.ftpClient.HostName, "admin", ce.Controller.Password))
                    {
                        pn.archive = new MemoryFile();
                        // FtpFolder paths here drop the leading '/', so '/ramdisk/' becomes
                        // 'ramdisk/'.
                        FtpFolder ftpFolder = new FtpFolder(ftpConnection, pn.folder.Substring(1));
                        AbstractFile projFile = ftpFolder.GetFile(pn.name);
                        projFile.CopyTo(pn.archive, true);

                        GZipArchive gzArchive = new GZipArchive(pn.archive);
                        AbstractFile[] compFiles = gzArchive.GetFiles(false);
                        // Counts every entry, skipped ones included, so index is the entry's
                        // position in compFiles.
                        Int32 index = -1;

                        foreach (AbstractFile af in compFiles)
                        {
                            index++;

                            if (af.Name.ToLower().Equals("manifest"))
                            {
                                pn.readManifest( af );
                            }
                            else if ( !( af.Name.ToLower().EndsWith( ".cex" ) ||
											af.Name.ToLower().EndsWith( ".cexe" ) || 
                                            af.Name.ToLower().EndsWith( ".dso" ) ) )
                            {
                                FileNodeInArchive fnia = 
									new FileNodeInArchive( af.Name, index, af, pn.folder + "/" + pn.fname );
                                ce.FileNodeInArchiveAdd(pn, fnia);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
					ce.QBArchiveNodesClear( pn );
					return false;
                }

				return true;
            }
        }//end CeRefreshFiles

        /// <summary>
        /// Uploads one dropped file or folder into a controller folder over a separate FTP
        /// connection, showing progress in the status bar.
        /// </summary>
        private class CeCopyToController : WorkItem
        {
			private ControllerExplorer ce;
			private FolderNode folder;
			private String filename;
			private bool isFolder;

            public CeCopyToController( ControllerExplorer ce, FolderNode folder, 
				String filename, bool isFolder )
            {
                this.ce = ce;
				this.folder = folder;
				this.filename = filename;
				this.isFolder = isFolder;
            }
			
            public override void Perform()
            {
                try
                {
					// Selects the root first, like the connect item does.
					ce.selectNode( ce.root );

                    if (!ce.connected)
                    {
						ce.setStatusText( "Not connected: Refresh connection to reconnect" );
						return;
					}

					Xceed.FileSystem.FileSystemEvents fse = new Xceed.FileSystem.FileSystemEvents();
					fse.ByteProgression += new Xceed.FileSystem.ByteProgressionEventHandler(fse_ByteProgression);

					using( FtpConnection ftpConnection = new Xceed.Ftp.FtpConnection(
						ce.ftpClient.HostName, "admin", ce.Controller.Password ) )
					{
						FtpFolder ftpFolder = new FtpFolder(ftpConnection, folder.path.Substring(1));

						if( isFolder )
						{
							ce.setStatusText( "Copying folder: " + System.IO.Path.GetFileName( filename ) + "..." );

							// The folder keeps its local name under the target, e.g. dropping a
							// local folder 'cfg' onto '/ramdisk' creates 'ramdisk/cfg'.
							String subPath = folder.path.Substring(1) + "/" + System.IO.Path.GetFileName( filename );
							FtpFolder subFolder = new FtpFolder( ftpConnection, subPath );

							if( !subFolder.Exists )
							{
								subFolder.Create();
							}

							DiskFolder df = new DiskFolder( filename );

							// Copies the local folder's contents into that subfolder and reports
							// progress through fse.
							df.CopyFilesTo( fse, null, subFolder, true, true );
						}
						else
						{
							ce.setStatusText( "Copying file: " + System.IO.Path.GetFileName( filename ) + "..." );
							new DiskFile( filename ).CopyTo( fse, null, ftpFolder, true );
						}
					}
                }
                catch (Exception err)
				{
					// A failure drops the connection and empties the queue, which discards the
					// remaining copies and the refresh queued after them.
					ce.connected = false;
					ce.setStatusText("Unable to copy file(s) to controller: Refresh connection to reconnect");
					ce.enableUI( true );
					ce.work.Clear();
				}

				// Reset after success or failure, but not after the early return for a
				// disconnected form.
				ce.updateStatusBar( 0 );
			}

			private void fse_ByteProgression(object sender, ByteProgressionEventArgs e)
			{
				// The percentage covers only the current file, so the bar restarts with each file
				// of a folder copy.
				ce.updateStatusBar( e.CurrentFileBytes.Percent );
			}
		}//end CeCopyToController

        /// <summary>
        /// Runs one FOE transfer through the controller's telnet console. It records the outcome in
        /// the form's filesize, FOE_successful and FOE_running fields, which
        /// FOE_Transfer_button_Click polls.
        /// </summary>
        private class CeFOE_Transfer : WorkItem
        {
            private ControllerExplorer ce;
            private String slave_filename;
            private String system_filename;
            private int password;
            private int timeout_ms;
            private int slot;
            /// <summary>
            /// The constructor argument picks the command: true sends FOE_uploadFile and false
            /// sends FOE_downloadFile.
            /// </summary>
            private bool isUpload = true;
            private FolderNode uploadFolderNode;

            public CeFOE_Transfer(ControllerExplorer ce, bool isUpload, String slave_filename, String system_filename, int password, int timeout_ms, FolderNode uploadFolderNode)
            {
                this.ce = ce;
                this.isUpload = isUpload;
                this.slave_filename = slave_filename;
                this.system_filename = system_filename;
                this.password = password;
                this.timeout_ms = timeout_ms;
                this.uploadFolderNode = uploadFolderNode;
                // Set in the constructor, on the window's thread and before queuing, so the click
                // handler's wait loop starts on true with a fresh failure state.
                ce.FOE_running = true;
                ce.FOE_successful = false;
            }

            public override void Perform()
            {
                String cmd = "";
                int iflt2;

                QuickBuilder.Util.ScriptingTelnet telnet = null;

                ce.filesize = "File size = ?.";
                ce.enableUI(false);
                if (!ce.FOE_firmware)
                {
                    ce.setStatusText("Please wait, transferring file...");
                }
                try
                {
                    // The console timeout is the user's FOE timeout, not the controller's telnet
                    // timeout.
                    telnet = new QuickBuilder.Util.ScriptingTelnet(ce.Controller.Address, 23, timeout_ms);

                    if (telnet.Connect())
                    {
                        telnet.WaitForText("Login:  ");
                        telnet.SendAndWait("admin", "Password:  ");
                        telnet.SendText(ce.Controller.Password);

                        telnet.WaitForText(ce.Controller.telnetPrompt());
                        if (isUpload)
                        {
                            // Arguments are comma separated in a fixed order: local file, slave
                            // file, slave number, password, timeout, mode and slot. Example:
                            // 'FOE_uploadFile C:/_system/files/foe/cfg.bin, driveconfig, 2, 0,
                            // 60000, 0, 1'.
                            cmd = "FOE_uploadFile " + system_filename + ", " + slave_filename + ", " + ce.FOE_slave + ", " + password + ", " + timeout_ms + ", " + ce.FOE_mode + ", " + ce.FOE_slot;
                            telnet.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        }
                        else
                        {
                            if (ce.FOE_firmware)
                            {
                                // Firmware first needs the networks stopped. Without 'SUCCESS: '
                                // in the reply, the transfer is abandoned and counted as failed.
                                ce.setStatusText("FOE firmware download, requesting EtherCAT stop...");
                                cmd = "stop ethercat networks";
                                telnet.SendAndWait(cmd, ce.Controller.telnetPrompt());
                                iflt2 = telnet.SessionLog.LastIndexOf("SUCCESS: ");
                                if (iflt2 < 0)
                                {
                                    ce.setStatusText("EtherCAT network stop failed!  Transfer aborted.");
                                    telnet.Disconnect();
                                    ce.enableUI(true);
                                    ce.FOE_running = false;
                                    return;
                                }
                                // Waits three seconds after the stop before sending the firmware
                                // command.
                                System.Threading.Thread.Sleep(3000);
                                ce.setStatusText("Please wait, transferring file...");
                            }
                            cmd = "FOE_downloadFile " + system_filename + ", " + slave_filename + ", " + ce.FOE_slave + ", " + password + ", " + timeout_ms + ", " + ce.FOE_mode + ", " + ce.FOE_slot;
                            telnet.SendAndWait(cmd, ce.Controller.telnetPrompt());
                        }
                        // Success is judged by a 'File size = ' sentence. The text up to and
                        // including its first period is kept, e.g. 'File size = 2048 bytes.'. A
                        // match at position 0 counts as absent.
                        iflt2 = telnet.SessionLog.LastIndexOf("File size = ");
                        if (iflt2 > 0)
                        {
                            ce.filesize = telnet.SessionLog.Substring(iflt2);
                            ce.filesize = ce.filesize.Substring(0, ce.filesize.IndexOf('.') + 1);
                        }
                        else
                        {
                            // Otherwise the last 'ERROR: ' sentence is kept the same way, e.g.
                            // 'ERROR: result code 58.', which the click handler decodes. If no
                            // 'ERROR: ' is found, Substring throws and the catch below records
                            // 'Possible timeout?'.
                            iflt2 = telnet.SessionLog.LastIndexOf("ERROR: ");
                            ce.filesize = telnet.SessionLog.Substring(iflt2);
                            ce.filesize = ce.filesize.Substring(0, ce.filesize.IndexOf('.') + 1);
                            ce.enableUI(true);
                            ce.FOE_running = false;
                            telnet.Disconnect();
                            return;
                        }
                        telnet.Disconnect();
                    }
                    else
                    {
                        // A failed telnet connect leaves FOE_successful false and filesize at
                        // 'File size = ?.'.
                        ce.enableUI(true);
                        ce.FOE_running = false;
                        return;
                    }
                }
                catch (Exception err)
                {
                    // Any exception during the exchange is reported as a possible timeout.
                    ce.filesize = "Possible timeout?";
                    ce.enableUI(true);
                    ce.FOE_running = false;
                    return;
                }
                try
                {
                    // Both flags are raised before FOE_running drops, so the waiting handler sees
                    // success and then waits for the refresh. With no folder node, refreshFolder
                    // does nothing.
                    ce.refreshFolderActive = true;
                    ce.FOE_successful = true;
                    ce.refreshFolder(ce, uploadFolderNode);
                }
                catch (Exception err2)
                {
                }

                ce.enableUI(true);
                ce.FOE_running = false;
            }
        }

        #endregion
    }//end ControllerExplorer
}//end QuickBuilder.Project
