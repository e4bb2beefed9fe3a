/*
 * Builds the tree nodes that show a controller's FTP file system in the controller explorer: a
 * root node for the controller, folder nodes, nodes for gzip project archives and plain files, and
 * nodes for files inside a cached archive. Every node keeps its ControllerExplorer and exposes
 * read-only, attributed properties plus a tooltip built from them. Delete actions open their own
 * FTP connection to the controller's address with its password, then refresh the parent folder
 * through the explorer. Archive members are read from the parent project node's cached archive
 * and, when its manifest says encrypted, decoded and trimmed after copying.
 */
using System;
using System.Collections.Generic;
using Xceed.Ftp;
using Infragistics.Win.UltraWinTree;
using Xceed.FileSystem;
using System.Windows.Forms;
using LorsaLia.Controls;
using System.ComponentModel;
using Xceed.GZip;
using Xceed.Zip;
using System.Drawing;
using System.Diagnostics;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using LorsaLia;
using QuickBuilder.SFC;
using System.IO;
using LorriRio;

namespace QuickBuilder.Project
{
    /// <summary>
    /// Base for every explorer node: holds the owning explorer, gives a null tooltip by default,
    /// and provides the size formatting and the FTP delete walk shared by the subclasses.
    /// </summary>
    public class CENode : UltraTreeNode
    {
        /// <summary>
        /// The explorer this node reports to; FileNodeInArchive passes null, so code reached from
        /// that class must not rely on it.
        /// </summary>
        internal ControllerExplorer ce;

        public CENode(string key, ControllerExplorer ce)
            : base(key)
        {
            this.ce = ce;
        }

        /// <summary>
        /// Null means no tooltip; subclasses override it with text built from their properties.
        /// </summary>
        public virtual string ToolTipText
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Rounds a byte count down to whole kilobytes but never shows a positive size as zero: 0
        /// or less gives 0, 500 gives 1, 1536 gives 1, 2048 gives 2.
        /// </summary>
        internal static long toK(long bytes)
        {
            if (bytes <= 0) return 0;
            if (bytes >> 10 > 0) return bytes >> 10;
            return 1;
        }

        /// <summary>
        /// Deletes the node's item from the controller over FTP, children before their folder, and
        /// returns false at the first failure without trying the remaining siblings. When
        /// connection is null it opens one and disposes it on every exit path; a passed-in
        /// connection is reused for the whole walk and left open, which is how the recursive calls
        /// share one session.
        /// </summary>
        internal bool recursiveDelete(CENode node, FtpConnection connection)
        {
            bool closeConnection = false;

            if (connection == null)
            {
                try
                {
                    // The address may carry a prefix ending in '='; only the text after the first
                    // '=' is used as the host, e.g. "x=host" gives "host". An '=' at index 0 is
                    // left in place.
                    string ip = ce.Controller.Address;
                    int idx = ip.IndexOf('=');
                    if (idx > 0) ip = ip.Substring(idx + 1);
                    // Any failure to connect makes the whole delete report false without touching
                    // anything on the controller.
                    connection = new FtpConnection(ip, "admin", ce.Controller.Password);
                    closeConnection = true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Folder contents are removed first so the folder is empty when its own delete runs.
            if (node is FolderNode)
            {
                foreach (CENode n in node.Nodes)
                {
                    if (!recursiveDelete(n, connection))
                    {
                        if (closeConnection) connection.Dispose();
                        return false;
                    }
                }

                try
                {
                    // Tree paths start with '/', which is stripped to get the FTP folder path.
                    FtpFolder folder = new FtpFolder(connection, (node as FolderNode).path.Substring(1));
                    folder.Delete();
                }
                catch (Exception)
                {
                    if (closeConnection) connection.Dispose();
                    return false;
                }
            }

            // Projects and plain files are deleted through their parent folder's path, so the
            // parent must be a FolderNode.
            if (node is QBProjectNode || node is FileNode)
            {
                try
                {
                    FtpFolder folder = new FtpFolder(connection, (node.Parent as FolderNode).path.Substring(1));
                    string fname = null;
                    if(node is QBProjectNode) fname = (node as QBProjectNode).fname;
                    else if (node is FileNode) fname = (node as FileNode).fname;
                    // A null fname skips the delete but still counts as success.
                    if (fname != null) folder.GetFile(fname).Delete();
                }
                catch (Exception)
                {
                    if (closeConnection) connection.Dispose();
                    return false;
                }
            }

            if (closeConnection) connection.Dispose();
            return true;
        }
    }

    /// <summary>
    /// Top node of the explorer tree, keyed "/", showing the controller's name, address, key state
    /// and startup project.
    /// </summary>
    public class ControllerRootNode : CENode
    {
        private ControllerResource controller;

        /// <summary>
        /// updateIcon runs before controller is assigned; it only reads the explorer, which the
        /// base constructor has already set, so this order works.
        /// </summary>
        public ControllerRootNode(ControllerResource controller, ControllerExplorer ce)
            : base("/", ce)
        {
            updateIcon();
            base.Nodes.Override.Sort = SortType.Ascending;
            this.controller = controller;
        }

        /// <summary>
        /// Sets the node image from the explorer's encryption flag; when called off the UI thread
        /// it re-runs itself on the explorer's thread through Invoke and returns, so the appearance
        /// is only changed on that thread.
        /// </summary>
        public void updateIcon()
        {
            if (ce.InvokeRequired)
            {
                ce.Invoke((MethodInvoker)delegate { this.updateIcon(); });
                return;
            }

            // Image index 0 is the default; index 7 replaces it when the controller is keyed.
            base.Override.NodeAppearance.Image = 0;
            if (ce.controllerEncrypted)
            {
                base.Override.NodeAppearance.Image = 7;
            }
        }

        [ReadOnly(true), Category("General"), Viewable(true), Description("The controller name")]
        public string name { get { return controller.FriendlyName; } }

        [ReadOnly(true), Category("Publish"), Viewable(true), Description("The host address of the controller")]
        public string address { get { return controller.Address; } }

        [ReadOnly(true), Category("Publish"), Viewable(true), Description("Whether the controller has an encryption key set")]
        public bool keyed { get { return ce.controllerEncrypted; } }

        [ReadOnly(true), Category("Publish"), Viewable(true), Description("The project to run when the controller powers up"), DisplayName("startup project")]
        public string startupProject { get { return ce.startupProject; } }

        public override string Text
        {
            get
            {
                return "Controller";
            }
        }

        public override string ToolTipText
        {
            get
            {
                // For example, name "Line1" and address "host" give "'Line1' at address: host".
                return "'" + name + "' at address: " + address;
            }
        }
    }

    /// <summary>
    /// A folder on the controller's file system, keyed by its full path, that also shows volume
    /// figures parsed by setVolumeInfo. The root folder cannot be deleted.
    /// </summary>
    public class FolderNode : CENode, IDeletableNode
    {
        /// <summary>
        /// Full tree path beginning with '/'; recursiveDelete strips that first character to get
        /// the FTP path.
        /// </summary>
        public string path;
        private Xceed.Ftp.FtpItemInfo info;
        /// <summary>
        /// Raw volume figures; they stay 0 until a line with enough fields parses, and are shown
        /// through toK.
        /// </summary>
        private long _capacity;
        private long _free;
        private long _deleted;
        private bool isRoot;

        public FolderNode(string path, FtpItemInfo info, bool isRoot, ControllerExplorer ce)
            : base(path, ce)
        {
            base.Override.NodeAppearance.Image = 1;
            base.Nodes.Override.Sort = SortType.Ascending;
            this.path = path;
            this.info = info;
            this.isRoot = isRoot;
        }

        [ReadOnly(true), Category("General"), Viewable(true), Description("The name of the folder")]
        public string name { get { return info.Name; } }

        [ReadOnly(true), Category("Volume Info"), Viewable(true), Description("The capacity of the volume this folder is mounted on")]
        public string capacity { get { return CENode.toK(_capacity) + "kb"; } }

        [ReadOnly(true), Category("Volume Info"), Viewable(true), Description("The free space of the volume this folder is mounted on")]
        public string free { get { return CENode.toK(_free) + "kb"; } }

        [ReadOnly(true), Category("Volume Info"), Viewable(true), Description("The unusable (deleted) space of the volume this folder is mounted on")]
        public string deleted { get { return CENode.toK(_deleted) + "kb"; } }

        public override string Text
        {
            get
            {
                // Last path segment: "/a/b" gives "b"; a path with no '/' is returned whole
                // because LastIndexOf gives -1.
                return path.Substring(path.LastIndexOf("/") + 1);
            }
        }

        public override string ToolTipText
        {
            get
            {
                // For example "data\r12kb of 64kb total", using the formatted free and capacity
                // strings.
                return name + "\r" + free + " of " + capacity + " total";
            }
        }

        /// <summary>
        /// Parses a volume line: dots are trimmed from both ends, the rest is split on runs of
        /// spaces, and zero-based tokens 3, 6 and 9 become capacity, free and deleted. With the ten
        /// tokens "a b c 100 d e 50 f g 10" this sets 100, 50 and 10. Lines with nine or fewer
        /// tokens leave the old values; a token that is not a whole number resets all three to 0.
        /// </summary>
        internal void setVolumeInfo(string p)
        {
            string my = p.Trim(new char[] { '.' });
            string[] parts = my.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 9)
            {
                try
                {
                    _capacity = long.Parse(parts[3]);
                    _free = long.Parse(parts[6]);
                    _deleted = long.Parse(parts[9]);
                }
                catch (Exception)
                {
                    _capacity = 0;
                    _free = 0;
                    _deleted = 0;
                }
            }
        }

        #region IDeletableNode Members

        /// <summary>
        /// Only the root folder refuses deletion.
        /// </summary>
        public bool canDelete()
        {
            return !isRoot;
        }

        /// <summary>
        /// Asks for confirmation, selects the parent, deletes everything below and including this
        /// folder, then refreshes the parent so the tree reflects what the controller now holds.
        /// </summary>
        public void doDelete()
        {
            DialogResult dr = QBMain.getYesNo("\rWARNING: All folders and files contained in this folder (as well as the folder\ritself) will be deleted." +
                "\r\rAre you sure you want to delete the folder: " + Text + "?");
            if (dr == DialogResult.No) return;
            base.Parent.Selected = true;
            // The result is ignored; the parent is refreshed whether or not every item was
            // deleted.
            recursiveDelete(this, null);
            ce.refreshFolder(base.Parent as FolderNode);
        }

        #endregion
    }

    /// <summary>
    /// A gzip project archive on the controller. Its manifest, read by readManifest, fills the
    /// Manifest properties; its archive, once set, is used to copy it to disk and by
    /// FileNodeInArchive children to read members by index.
    /// </summary>
    public class QBProjectNode : CENode, ICopyableNode, IDeletableNode
    {
        public string folder;
        public string fname;
        private Xceed.Ftp.FtpItemInfo info;
        /// <summary>
        /// In-memory copy of the archive; null until cached, and the node text gains " (cached)"
        /// once it is set. doCopy and getFile need it set.
        /// </summary>
        public Xceed.FileSystem.MemoryFile archive;
        /// <summary>
        /// Null when no manifest was read, it was invalid or reading failed; the Manifest
        /// properties then show empty text or false.
        /// </summary>
        public QuickBuilder.QS.QS4Manifest manifest;

        public QBProjectNode(string folder, string fname, FtpItemInfo info, ControllerExplorer ce)
            : base(folder + "/" + fname, ce)
        {
            base.Override.NodeAppearance.Image = 2;
            base.Nodes.Override.Sort = SortType.Ascending;
            this.folder = folder;
            this.fname = fname;
            this.info = info;
        }

        /// <summary>
        /// Only a valid manifest is kept, an encrypted one switches the node image, and any
        /// exception leaves manifest null.
        /// </summary>
        public void readManifest(AbstractFile file)
        {
            try
            {
                System.IO.Stream stream = file.OpenRead();
                manifest = QS4Manifest.readManifest(stream);
                if (manifest.valid)
                {
                    if (manifest.encrypted)
                        base.Override.NodeAppearance.Image = 6;
                }
                else
                    manifest = null;
            }
            catch (Exception)
            {
                manifest = null;
            }
        }

        /// <summary>
        /// Opens the cached archive as a gzip archive on each call and returns its top-level file
        /// at index; the index must match the one given to the FileNodeInArchive child.
        /// </summary>
        public AbstractFile getFile(int index)
        {
            GZipArchive zarc = new GZipArchive(archive);
            return zarc.GetFiles(false)[index];
        }


        [Category("General"), Viewable(true), Description("The date and time the file was modified"), ReadOnly(true)]
        public DateTime modified
        {
            get
            {
                return info.DateTime;
            }
        }

        [Category("General"), Viewable(true), Description("The size of the archive (compressed)"), ReadOnly(true), DisplayName("size (compressed)")]
        public string sizecompressed
        {
            get
            {
                return CENode.toK(info.Size) + "kb";
            }
        }

        /// <summary>
        /// Startup state is held in the node's bold font; the setter calls the explorer only when
        /// the value actually changes and never changes the font itself.
        /// </summary>
        [Category("Publish"), Viewable(true), Description("Whether to run this particular project when the controller powers up"), ReadOnly(false), DisplayName("startup project")]
        public bool startupProject
        {
            get
            {
                return base.Override.NodeAppearance.FontData.Bold == Infragistics.Win.DefaultableBoolean.True;
            }
            set
            {
                if (startupProject)
                {
                    if (!value)
                    {
                        ce.changeStartupProject(this, false);
                    }
                }
                else
                {
                    if (value)
                    {
                        ce.changeStartupProject(this, true);
                    }
                }
            }
        }

        [Category("General"), Viewable(true), Description("The name of the file"), ReadOnly(true)]
        public string name
        {
            get
            {
                return info.Name;
            }
        }

        [Category("Manifest"), Viewable(true), Description("The user who downloaded the project"), ReadOnly(true)]
        public string user
        {
            get
            {
                if (manifest == null) return "";
                return manifest.user;
            }
        }

        [Category("Manifest"), Viewable(true), Description("The date/time the project was downloaded"), ReadOnly(true)]
        public string downloaded
        {
            get
            {
                if (manifest == null) return "";
                // Manifest time converted to local time in the short general "g" format.
                return manifest.created.ToLocalTime().ToString("g");
            }
        }

        [Category("Manifest"), Viewable(true), Description("Whether or not the archive is encrypted"), ReadOnly(true)]
        public bool encrypted
        {
            get
            {
                if (manifest == null) return false;
                return manifest.encrypted;
            }
        }

        [Category("Manifest"), Viewable(true), Description("The size of the executable code"), ReadOnly(true)]
        public string codesize
        {
            get
            {
                if (manifest == null) return "";
                return CENode.toK(manifest.exeSize) + "kb";                
            }
        }

        [Category("Manifest"), Viewable(true), Description("The CRC of the executable code"), ReadOnly(true)]
        public string CRC
        {
            get
            {
                if (manifest == null) return "";
                // Eight upper-case hex digits, zero-padded.
                return manifest.crc.ToString("X8");
            }
        }

        public override string Text
        {
            get
            {
                // Shows the name up to the first ".gz", matched case-insensitively, e.g. "Demo.GZ"
                // gives "Demo", plus " (cached)" when the archive is held in memory.
                return fname.Substring(0, fname.ToLower().IndexOf(".gz")) + (archive == null ? "" : " (cached)");
            }
        }

        public override string ToolTipText
        {
            get
            {
                return this.Text + "\r" + modified + "\r" + sizecompressed;
            }
        }

        #region ICopyableNode Members

        /// <summary>
        /// Archives are never offered to open directly; only copying is allowed.
        /// </summary>
        bool ICopyableNode.isOpenable()
        {
            return false;
        }

        /// <summary>
        /// Writes the cached archive to fname in the chosen folder after asking before overwriting
        /// an existing file; the open flag is not used here.
        /// </summary>
        public void doCopy(string path, bool open)
        {
            string name = path + System.IO.Path.DirectorySeparatorChar + this.fname;
            DiskFile file = new DiskFile(name);

            if (file.Exists)
            {
                DialogResult dr = QBMain.getYesNo("File exists:\r   " + name + "\rOverwrite?");
                if (dr == DialogResult.No) return;
            }

            // Copies from memory, so no connection is made here.
            archive.CopyTo(file, true);
        }

        #endregion

        #region IDeletableNode Members

        public bool canDelete()
        {
            return true;
        }

        /// <summary>
        /// Same confirm, delete, refresh order as the folder version; the archive is removed
        /// through its parent folder's FTP path.
        /// </summary>
        public void doDelete()
        {
            DialogResult dr = QBMain.getYesNo("Are you sure you want to delete the QuickBuilder project:\r   " + Text);
            if (dr == DialogResult.No) return;
            base.Parent.Selected = true;
            recursiveDelete(this, null);
            ce.refreshFolder(base.Parent as FolderNode);
        }

        #endregion
    }

    /// <summary>
    /// A plain file on the controller, downloaded on demand into memory for copying or opening.
    /// </summary>
    public class FileNode : CENode, ICopyableNode, IDeletableNode
    {
        public string folder = "";
        public string fname = "";
        private FtpItemInfo info;

        public FileNode(string folder, string fname, FtpItemInfo info, ControllerExplorer ce)
            : base(folder + "/" + fname, ce)
        {
            // A shell-associated icon, scaled to 16x16, is used when one exists; otherwise image
            // index 3.
            System.Drawing.Icon icon = SystemUtils.FindAssocIcon(fname);
            if (icon == null)
            {
                base.Override.NodeAppearance.Image = 3;
            }
            else
            {
                base.Override.NodeAppearance.Image = new System.Drawing.Bitmap(icon.ToBitmap(), new System.Drawing.Size(16, 16));
            }
            
            this.folder = folder;
            this.fname = fname;
            this.info = info;
        }

        /// <summary>
        /// Downloads the file into a MemoryFile over a fresh connection that is disposed before
        /// returning, so the result is held in memory. Errors while reaching the folder or copying
        /// the file return null.
        /// </summary>
        public AbstractFile getFile()
        {
            string ip = ce.Controller.Address;
            int idx = ip.IndexOf('=');
            if (idx > 0) ip = ip.Substring(idx + 1);
            using (FtpConnection connection = new FtpConnection(ip, "admin", ce.Controller.Password))
            {

                try
                {
                    // folder begins with '/', which is stripped for the FTP path.
                    FtpFolder ftpFolder = new FtpFolder(connection, folder.Substring(1));
                    MemoryFile file = new MemoryFile();
                    ftpFolder.GetFile(fname).CopyTo(file, true);
                    return file;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        [Category("General"), Viewable(true), Description("The date and time the file was modified"), ReadOnly(true)]
        public DateTime modified
        {
            get
            {
                return info.DateTime;
            }
        }

        [Category("General"), Viewable(true), Description("The name of the file"), ReadOnly(true)]
        public string name
        {
            get
            {
                return info.Name;
            }
        }

        [Category("General"), Viewable(true), Description("The size of the file"), ReadOnly(true), DisplayName("size")]
        public string size
        {
            get
            {
                return CENode.toK(info.Size) + "kb";
            }
        }

        public override string Text
        {
            get
            {
                return fname;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return name + "\r" +
                    modified + "\r" +
                    size;
            }
        }

        #region ICopyableNode Members

        /// <summary>
        /// Openable exactly when SystemUtils finds an associated icon for the file name, the same
        /// test that picks the node image.
        /// </summary>
        public bool isOpenable()
        {
            return SystemUtils.FindAssocIcon(fname) != null;
        }

        /// <summary>
        /// Confirms overwrite, downloads the file, writes it to the chosen folder and, when open is
        /// true and the copy exists, starts it by its local path. A failed download or launch is
        /// reported with an error dialog.
        /// </summary>
        public void doCopy(string path, bool open)
        {
            string name = path + System.IO.Path.DirectorySeparatorChar + this.fname;
            DiskFile file = new DiskFile(name);

            if (file.Exists)
            {
                DialogResult dr = QBMain.getYesNo("File exists:\r   " + name + "\rOverwrite?");
                if (dr == DialogResult.No) return;
            }

            AbstractFile cf = getFile();
            if (cf == null)
            {
                QBMain.Error("Could not access file\r   " + name + " on controller");
                return;
            }
            FileSystemItem local = cf.CopyTo(file, true);
            if (local.Exists)
            {
                if (open)
                {
                    Process proc = new Process();
                    proc.StartInfo.FileName = local.FullName;
                    try
                    {
                        proc.Start();
                    }
                    catch (Exception)
                    {
                        QBMain.Error("Could not open file:\r   " + name);
                    }
                }
            }
        }

        #endregion

        #region IDeletableNode Members

        public bool canDelete()
        {
            return true;
        }

        /// <summary>
        /// Deletes through recursiveDelete, then refreshes the parent folder; the result is not
        /// checked.
        /// </summary>
        public void doDelete()
        {
            DialogResult dr = QBMain.getYesNo("Are you sure you want to delete the file:\r   " + fname + "?");
            if (dr == DialogResult.No) return;
            base.Parent.Selected = true;
            recursiveDelete(this, null);
            ce.refreshFolder(base.Parent as FolderNode);
        }

        #endregion
    }

    /// <summary>
    /// A member file inside a cached project archive; it has no explorer, reads its data from the
    /// parent QBProjectNode by index, and decodes on copy when that project is encrypted.
    /// </summary>
    public class FileNodeInArchive : CENode, ICopyableNode
    {
        private string fname;
        private int index;
        private AbstractFile file;

        /// <summary>
        /// The key joins the archive's base name and the member name with ':'. Without an
        /// associated icon, .qbp files get image index 5 and others 4.
        /// </summary>
        public FileNodeInArchive(string fname, int index, AbstractFile file, string basename)
            : base(basename + ":" + fname, null)
        {
            System.Drawing.Icon icon = SystemUtils.FindAssocIcon(fname);
            if (icon == null)
            {
                base.Override.NodeAppearance.Image = fname.ToLower().EndsWith(".qbp") ? 5 : 4;
            }
            else
            {
                base.Override.NodeAppearance.Image = new System.Drawing.Bitmap(icon.ToBitmap(), new System.Drawing.Size(16, 16));
            }            
            this.fname = fname;
            this.index = index;
            this.file = file;
        }

        [Category("General"), Viewable(true), Description("The name of the file"), ReadOnly(true)]
        public string name
        {
            get
            {
                return file.Name;
            }
        }

        [Category("General"), Viewable(true), Description("The date and time the file was modified"), ReadOnly(true)]
        public DateTime modified
        {
            get
            {
                return file.LastWriteDateTime;
            }
        }

        [Category("General"), Viewable(true), Description("The size of the file"), ReadOnly(true), DisplayName("size")]
        public string sizecompressed
        {
            get
            {
                return CENode.toK(file.Size) + "kb";
            }
        }


        /// <summary>
        /// True for files ending in ".qbp", compared case-insensitively.
        /// </summary>
        public bool isProjectSource
        {
            get
            {
                return file.Name.ToLower().EndsWith(".qbp");
            }
        }

        public override string Text
        {
            get
            {
                return fname;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return name + "\r" +
                    modified + "\r" +
                    sizecompressed;
            }
        }

        #region ICopyableNode Members

        /// <summary>
        /// Project source files (.qbp) are never opened even when an association exists.
        /// </summary>
        public bool isOpenable()
        {
            return SystemUtils.FindAssocIcon(fname) != null && !file.Name.ToLower().EndsWith(".qbp");
        }

        /// <summary>
        /// Asks for the key first when the parent project is encrypted, so cancelling the key
        /// prompt aborts before the overwrite prompt. Then copies the member from the cached
        /// archive to disk, decodes it in place with the key, trims it to the size listed in the
        /// manifest, and optionally opens it.
        /// </summary>
        public void doCopy(string path, bool open)
        { 
            string key = null;
            bool decode = false;
            // The parent must be a QBProjectNode.
            if ((base.Parent as QBProjectNode).encrypted)
            {
                decode = true;

                key = LorsaLia.InputForm.PasswordInputBox("The file is encrypted.  Enter the key to open the file:", "QuickBuilder", "") as string;
                // Null means the key prompt was cancelled.
                if (key == null) return;
            }

            string name = path + System.IO.Path.DirectorySeparatorChar + this.fname;
            DiskFile efile = new DiskFile(name);

            if (efile.Exists)
            {
                DialogResult dr = QBMain.getYesNo("File exists:\r   " + name + "\rOverwrite?");
                if (dr == DialogResult.No) return;
            }


            AbstractFile cf = (base.Parent as QBProjectNode).getFile(index);
            // The plain copy is written first; decoding then rewrites the same disk file in place.
            FileSystemItem local = cf.CopyTo(efile, true);

            if (decode)
            {
                // On failure the undecoded copy is left on disk and nothing is opened.
                bool ret = LorsaLia.BlowfishECB.decodeFileInPlace(key, name, "ecb");
                if (!ret)
                {
                    QBMain.Error("Could not decode file:\r   " + name);
                    return;
                }

                QS4Manifest manifest = (base.Parent as QBProjectNode).manifest;
                if (manifest != null)
                {
                    // trim file to original length
                    foreach (MFileInfo info in manifest.files)
                    {
                        // Names are matched exactly and case-sensitively; without a matching entry
                        // or a manifest the decoded file keeps its full length.
                        if (fname.Equals(info.name))
                        {
                            long length = info.size;
                            ret = SystemUtils.TruncateFile(name, length);
                            if (!ret)
                            {
                                QBMain.Error("Could not properly decode file:\r   " + name);
                                return;
                            }
                        }
                    }
                }
            }

            // local refers to the disk file written before decoding, so what is opened is the
            // decoded and trimmed file.
            if (local.Exists)
            {
                if (open)
                {
                    Process proc = new Process();
                    proc.StartInfo.FileName = local.FullName;
                    try
                    {
                        proc.Start();
                    }
                    catch (Exception)
                    {
                        QBMain.Error("Could not open file:\r   " + name);
                    }
                }
            }
        }
        #endregion
    }
}
