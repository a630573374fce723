/*
 * Hosts a tree that browses database providers, their connections and each connection's tables,
 * views, procedures, functions, synonyms, columns, parameters and indexes. The tree is built
 * lazily. Each expandable node gets one marker child whose text names what to load.
 * treeView_BeforeExpand reads that marker and calls the matching fill method, which clears the
 * children and queries a data source or the connection's metadata, opening the connection on
 * demand. Each node with a Tag carries a TVData holding its context menu, node type and, for
 * connections, the BdpConnection that the menu handlers and descendant fills use. Connection edits
 * go to the Dbx manager or to BdpConnectionManager, depending on which provider root the node sits
 * under. InProperUpdate keeps the static ConnectionsChanged event from rebuilding the tree during
 * those edits.
 */
namespace Elrevia.Data.Explorer
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using Elrevia.Data.Common;
    using Elrevia.Data.Design;
    using Elrevia.Data.Provider;
    using Elrevia.Data.Schema;
    using Microsoft.Win32;

    /// <summary>
    /// ToolboxItem(false) keeps this control out of the designer toolbox, so it is only created
    /// from code.
    /// </summary>
    [ToolboxItem(false)]
    public class DataExplorerControl : UserControl
    {
        /// <summary>
        /// The control's only child. Nodes that have a Tag always hold a TVData. Folder, column and
        /// index nodes have no Tag, so they get no context menu and are skipped by AfterSelect.
        /// </summary>
        private System.Windows.Forms.TreeView treeView;
        /// <summary>
        /// Left-button click count from the last MouseDown, until the left button is released. A
        /// value of 2 or more cancels the next expand or collapse, so a double click opens the
        /// object instead of toggling the node.
        /// </summary>
        private int clicks;
        /// <summary>
        /// Shared by every provider node under both roots, through the TVData set in fillProviders
        /// and fillCustomProvider.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmRoot;
        private System.Windows.Forms.MenuItem miRootRefresh;
        private System.Windows.Forms.MenuItem miRootAddNewConnection;
        private System.Windows.Forms.MenuItem miRootDataMigrate;
        /// <summary>
        /// Attached to connection nodes. Its Popup handler enables Close only while that node's
        /// connection is open.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmConnection;
        private System.Windows.Forms.MenuItem miConnectionRefresh;
        private System.Windows.Forms.MenuItem miConnectionDelete;
        private System.Windows.Forms.MenuItem miConnectionClose;
        private System.Windows.Forms.MenuItem miConnectionModify;
        private System.Windows.Forms.MenuItem miConnectionSQLWindow;
        private System.Windows.Forms.MenuItem miConnectionRename;
        /// <summary>
        /// Used by both table and synonym nodes, so its items must work for either node type.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmTable;
        private System.Windows.Forms.MenuItem miTableRefresh;
        private System.Windows.Forms.MenuItem miTableRetrieveData;
        /// <summary>
        /// Attached to view nodes by fillTables.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmView;
        private System.Windows.Forms.MenuItem miViewRefresh;
        private System.Windows.Forms.MenuItem miViewRetrieveData;
        /// <summary>
        /// Attached to procedure and function nodes by fillProcs.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmProcedure;
        private System.Windows.Forms.MenuItem miProcedureRefresh;
        /// <summary>
        /// Filled by loadImages. The position of each image is the ImageIndex that the fill methods
        /// hard-code, for example 7 for tables and 9 for connections.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// The Dbx-side data source. It is null when its construction threw, and then fillProviders
        /// adds no Dbx root.
        /// </summary>
        private ISQLDataSource custom;
        /// <summary>
        /// Resolved on first use by getNonCustomImpl and cached after that.
        /// </summary>
        private ISQLDataSource nonCustom;
        /// <summary>
        /// Manager of the Dbx data source. Every add, delete, rename, modify and connection-string
        /// lookup on the Dbx side goes through it.
        /// </summary>
        internal DbxConnectionManager mgr;
        /// <summary>
        /// Fetched from impl the first time a tab must be opened or a selection reported. Every
        /// user checks for null before using it.
        /// </summary>
        private IDataExplorerEvents events;
        private IDataExplorerImpl impl;
        /// <summary>
        /// True while this control is itself changing a connection list. connectionChanged then
        /// returns at once, so the tree is not rebuilt under the node being edited.
        /// </summary>
        private bool InProperUpdate;
        /// <summary>
        /// Source connection recorded by Copy and read by Paste, together with CopiedTableName.
        /// </summary>
        private BdpConnection connCopyTable;
        /// <summary>
        /// Static, so SQL window numbering is shared by every instance of the control. It is
        /// incremented per window and lowered by ResetSQLWCount.
        /// </summary>
        private static int sqlNum;
        private System.Windows.Forms.MenuItem miViewParameters;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuItem1;
        /// <summary>
        /// Table menu item that opens the table designer on the selected table.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem3;
        /// <summary>
        /// Menu of the Tables folder node, with Refresh and New Table.
        /// </summary>
        private System.Windows.Forms.ContextMenu cmTablesRoot;
        /// <summary>
        /// Refresh item of the Tables folder menu. It rebuilds the table list through
        /// OnTableRootRefresh.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem2;
        /// <summary>
        /// Table menu item that drops the selected table after confirmation.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem6;
        /// <summary>
        /// Copy and Paste switch enablement against each other. AfterSelect recomputes both from
        /// the current selection.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItemCopy;
        private System.Windows.Forms.MenuItem menuItemPaste;
        private System.Windows.Forms.MenuItem menuItemNewTable;

        /// <summary>
        /// Adds the ten images in a fixed order. Each image's ImageIndex is its position:
        /// Tables.gif is eighth, so it is index 7, the value fillTables uses. Inserting or
        /// reordering an image shifts every hard-coded index in this class.
        /// </summary>
        private void loadImages()
        {
            Assembly currentAsm = Assembly.GetExecutingAssembly();
            Bitmap bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Connection.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Databases.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Fields.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Indexes.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Packages.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Stored_proc.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Synonyms.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.Tables.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.View.gif"));
            this.imageList1.Images.Add(bitmap);
            bitmap = new Bitmap(currentAsm.GetManifestResourceStream("Elrevia.Data.Explorer.NoConnection.gif"));
            this.imageList1.Images.Add(bitmap);
        }


        /// <summary>
        /// An empty value means no table has been copied. AfterSelect enables Paste only when this
        /// is non-empty and connCopyTable is set.
        /// </summary>
        string CopiedTableName = "";
        DataTable dataTable = new DataTable();

        // Is this deployed in net environment?
        bool inNet = true;

        /// <summary>
        /// InitializeComponent must run first: loadImages needs imageList1, and fillProviders needs
        /// treeView. The static event is subscribed last, once the tree exists.
        /// </summary>
        public DataExplorerControl()
        {
            this.InitializeComponent();
            
            // Any exception from creating the data source or reading its manager leaves custom
            // null, so only the non-custom side can work afterwards.
            try
            { 
                custom = new DbxDataSource(); 
                mgr = ((DbxDataSource)custom).Manager;
             }
            catch {custom = null;}
                
            // impl receives this control and later supplies the events object and drag handling.
            this.impl = new DataExplorerImpl(this);
            this.loadImages();
            
            // A failure while listing Dbx providers is shown to the user rather than thrown, so
            // the control is still created.
            try { this.fillProviders(); } 
            catch (Exception ex) { DEUtils.ShowMessage(ex.Message);}
            
            // The event is static, so it holds a reference to this instance until Dispose removes
            // the handler.
            BdpConnectionManager.ConnectionsChanged+=new CollectionChangeEventHandler(this.connectionChanged);
        }

        /// <summary>
        /// When disposing, connections are closed while the tree still holds them. The handler is
        /// then removed from the static event before components are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.closeAllConnections();
                // A new delegate removes the handler because delegates compare equal by target and
                // method.
                BdpConnectionManager.ConnectionsChanged-=new CollectionChangeEventHandler(this.connectionChanged);
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Nearly every property is read from the resource set for this type, so texts, shortcuts
        /// and layout change there. The tree events wired here drive lazy loading, the double-click
        /// guard and the context menus. Each menu item's Index matches its position in its menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataExplorerControl));
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cmRoot = new System.Windows.Forms.ContextMenu();
			this.miRootRefresh = new System.Windows.Forms.MenuItem();
			this.miRootAddNewConnection = new System.Windows.Forms.MenuItem();
			this.miRootDataMigrate = new System.Windows.Forms.MenuItem();
			this.cmConnection = new System.Windows.Forms.ContextMenu();
			this.miConnectionRefresh = new System.Windows.Forms.MenuItem();
			this.miConnectionDelete = new System.Windows.Forms.MenuItem();
			this.miConnectionModify = new System.Windows.Forms.MenuItem();
			this.miConnectionClose = new System.Windows.Forms.MenuItem();
			this.miConnectionRename = new System.Windows.Forms.MenuItem();
			this.miConnectionSQLWindow = new System.Windows.Forms.MenuItem();
			this.cmTable = new System.Windows.Forms.ContextMenu();
			this.miTableRefresh = new System.Windows.Forms.MenuItem();
			this.miTableRetrieveData = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.cmView = new System.Windows.Forms.ContextMenu();
			this.miViewRefresh = new System.Windows.Forms.MenuItem();
			this.miViewRetrieveData = new System.Windows.Forms.MenuItem();
			this.cmProcedure = new System.Windows.Forms.ContextMenu();
			this.miProcedureRefresh = new System.Windows.Forms.MenuItem();
			this.miViewParameters = new System.Windows.Forms.MenuItem();
			this.cmTablesRoot = new System.Windows.Forms.ContextMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemNewTable = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.AccessibleDescription = resources.GetString("treeView.AccessibleDescription");
			this.treeView.AccessibleName = resources.GetString("treeView.AccessibleName");
			this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("treeView.Anchor")));
			this.treeView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("treeView.BackgroundImage")));
			this.treeView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("treeView.Dock")));
			this.treeView.Enabled = ((bool)(resources.GetObject("treeView.Enabled")));
			this.treeView.Font = ((System.Drawing.Font)(resources.GetObject("treeView.Font")));
			this.treeView.HideSelection = false;
			this.treeView.ImageIndex = ((int)(resources.GetObject("treeView.ImageIndex")));
			this.treeView.ImageList = this.imageList1;
			this.treeView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("treeView.ImeMode")));
			this.treeView.Indent = ((int)(resources.GetObject("treeView.Indent")));
			this.treeView.ItemHeight = ((int)(resources.GetObject("treeView.ItemHeight")));
			this.treeView.Location = ((System.Drawing.Point)(resources.GetObject("treeView.Location")));
			this.treeView.Name = "treeView";
			this.treeView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("treeView.RightToLeft")));
			this.treeView.SelectedImageIndex = ((int)(resources.GetObject("treeView.SelectedImageIndex")));
			this.treeView.ShowRootLines = false;
			this.treeView.Size = ((System.Drawing.Size)(resources.GetObject("treeView.Size")));
			this.treeView.TabIndex = ((int)(resources.GetObject("treeView.TabIndex")));
			this.treeView.Text = resources.GetString("treeView.Text");
			this.treeView.Visible = ((bool)(resources.GetObject("treeView.Visible")));
			this.treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
			this.treeView.MouseUp+=new System.Windows.Forms.MouseEventHandler(this.treeView_MouseUp);
			this.treeView.KeyUp+=new System.Windows.Forms.KeyEventHandler(this.treeView_KeyUp);
			this.treeView.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.BeforeCollapse+=new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
			this.treeView.BeforeExpand+=new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
			this.treeView.ItemDrag+=new System.Windows.Forms.ItemDragEventHandler(treeView_ItemDrag);
			this.treeView.AfterCollapse+=new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cmRoot
			// 
			this.cmRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miRootRefresh,
																				   this.miRootAddNewConnection,
																			   this.miRootDataMigrate});
			this.cmRoot.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmRoot.RightToLeft")));
			// 
			// miRootRefresh
			// 
			this.miRootRefresh.Enabled = ((bool)(resources.GetObject("miRootRefresh.Enabled")));
			this.miRootRefresh.Index = 0;
			this.miRootRefresh.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miRootRefresh.Shortcut")));
			this.miRootRefresh.ShowShortcut = ((bool)(resources.GetObject("miRootRefresh.ShowShortcut")));
			this.miRootRefresh.Text = resources.GetString("miRootRefresh.Text");
			this.miRootRefresh.Visible = ((bool)(resources.GetObject("miRootRefresh.Visible")));
			this.miRootRefresh.Click += new System.EventHandler(this.miRootRefresh_Click);
			// 
			// miRootAddNewConnection
			// 
			this.miRootAddNewConnection.Enabled = ((bool)(resources.GetObject("miRootAddNewConnection.Enabled")));
			this.miRootAddNewConnection.Index = 1;
			this.miRootAddNewConnection.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miRootAddNewConnection.Shortcut")));
			this.miRootAddNewConnection.ShowShortcut = ((bool)(resources.GetObject("miRootAddNewConnection.ShowShortcut")));
			this.miRootAddNewConnection.Text = resources.GetString("miRootAddNewConnection.Text");
			this.miRootAddNewConnection.Visible = ((bool)(resources.GetObject("miRootAddNewConnection.Visible")));
			this.miRootAddNewConnection.Click += new System.EventHandler(this.miRootAddNewConnection_Click);	
			// 
			// miRootDataMigrate
			// 
			this.miRootDataMigrate.Enabled = ((bool)(resources.GetObject("miRootDataMigrate.Enabled")));
			this.miRootDataMigrate.Index = 2;
			this.miRootDataMigrate.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miRootDataMigrate.Shortcut")));
			this.miRootDataMigrate.ShowShortcut = ((bool)(resources.GetObject("miRootDataMigrate.ShowShortcut")));
			this.miRootDataMigrate.Text = resources.GetString("miRootDataMigrate.Text");
			this.miRootDataMigrate.Visible = ((bool)(resources.GetObject("miRootDataMigrate.Visible")));
			this.miRootDataMigrate.Click += new System.EventHandler(this.miRootDataMigrate_Click);
			// 
			// cmConnection
			// 
			this.cmConnection.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miConnectionRefresh,
																						 this.miConnectionDelete,
																						 this.miConnectionModify,
																						 this.miConnectionClose,
																						 this.miConnectionRename,
																						 this.miConnectionSQLWindow});
			this.cmConnection.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmConnection.RightToLeft")));
			this.cmConnection.Popup += new System.EventHandler(this.cmConnection_Popup);
			// 
			// miConnectionRefresh
			// 
			this.miConnectionRefresh.Enabled = ((bool)(resources.GetObject("miConnectionRefresh.Enabled")));
			this.miConnectionRefresh.Index = 0;
			this.miConnectionRefresh.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionRefresh.Shortcut")));
			this.miConnectionRefresh.ShowShortcut = ((bool)(resources.GetObject("miConnectionRefresh.ShowShortcut")));
			this.miConnectionRefresh.Text = resources.GetString("miConnectionRefresh.Text");
			this.miConnectionRefresh.Visible = ((bool)(resources.GetObject("miConnectionRefresh.Visible")));
			this.miConnectionRefresh.Click+=new System.EventHandler(this.miConnectionRefresh_Click);
			// 
			// miConnectionDelete
			// 
			this.miConnectionDelete.Enabled = ((bool)(resources.GetObject("miConnectionDelete.Enabled")));
			this.miConnectionDelete.Index = 1;
			this.miConnectionDelete.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionDelete.Shortcut")));
			this.miConnectionDelete.ShowShortcut = ((bool)(resources.GetObject("miConnectionDelete.ShowShortcut")));
			this.miConnectionDelete.Text = resources.GetString("miConnectionDelete.Text");
			this.miConnectionDelete.Visible = ((bool)(resources.GetObject("miConnectionDelete.Visible")));
			this.miConnectionDelete.Click+=new System.EventHandler(this.miConnectionDelete_Click);
			// 
			// miConnectionModify
			// 
			this.miConnectionModify.Enabled = ((bool)(resources.GetObject("miConnectionModify.Enabled")));
			this.miConnectionModify.Index = 2;
			this.miConnectionModify.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionModify.Shortcut")));
			this.miConnectionModify.ShowShortcut = ((bool)(resources.GetObject("miConnectionModify.ShowShortcut")));
			this.miConnectionModify.Text = resources.GetString("miConnectionModify.Text");
			this.miConnectionModify.Visible = ((bool)(resources.GetObject("miConnectionModify.Visible")));
			this.miConnectionModify.Click+=new System.EventHandler(this.miConnectionModify_Click);
			// 
			// miConnectionClose
			// 
			this.miConnectionClose.Enabled = ((bool)(resources.GetObject("miConnectionClose.Enabled")));
			this.miConnectionClose.Index = 3;
			this.miConnectionClose.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionClose.Shortcut")));
			this.miConnectionClose.ShowShortcut = ((bool)(resources.GetObject("miConnectionClose.ShowShortcut")));
			this.miConnectionClose.Text = resources.GetString("miConnectionClose.Text");
			this.miConnectionClose.Visible = ((bool)(resources.GetObject("miConnectionClose.Visible")));
			this.miConnectionClose.Click+=new System.EventHandler(this.miConnectionClose_Click);
			// 
			// miConnectionRename
			// 
			this.miConnectionRename.Enabled = ((bool)(resources.GetObject("miConnectionRename.Enabled")));
			this.miConnectionRename.Index = 4;
			this.miConnectionRename.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionRename.Shortcut")));
			this.miConnectionRename.ShowShortcut = ((bool)(resources.GetObject("miConnectionRename.ShowShortcut")));
			this.miConnectionRename.Text = resources.GetString("miConnectionRename.Text");
			this.miConnectionRename.Visible = ((bool)(resources.GetObject("miConnectionRename.Visible")));
			this.miConnectionRename.Click+=new System.EventHandler(this.miConnectionRename_Click);
			// 
			// miConnectionSQLWindow
			// 
			this.miConnectionSQLWindow.Enabled = ((bool)(resources.GetObject("miConnectionSQLWindow.Enabled")));
			this.miConnectionSQLWindow.Index = 5;
			this.miConnectionSQLWindow.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miConnectionSQLWindow.Shortcut")));
			this.miConnectionSQLWindow.ShowShortcut = ((bool)(resources.GetObject("miConnectionSQLWindow.ShowShortcut")));
			this.miConnectionSQLWindow.Text = resources.GetString("miConnectionSQLWindow.Text");
			this.miConnectionSQLWindow.Visible = ((bool)(resources.GetObject("miConnectionSQLWindow.Visible")));
			this.miConnectionSQLWindow.Click+=new System.EventHandler(this.miConnectionSQLWindow_Click);
			// 
			// cmTable
			// 
			this.cmTable.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miTableRefresh,
																					this.miTableRetrieveData,
																					this.menuItem3,
																					this.menuItem4,
																					this.menuItem6,
																					this.menuItemCopy,
																			   this.menuItemPaste});
			this.cmTable.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmTable.RightToLeft")));
			// 
			// miTableRefresh
			// 
			this.miTableRefresh.Enabled = ((bool)(resources.GetObject("miTableRefresh.Enabled")));
			this.miTableRefresh.Index = 0;
			this.miTableRefresh.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miTableRefresh.Shortcut")));
			this.miTableRefresh.ShowShortcut = ((bool)(resources.GetObject("miTableRefresh.ShowShortcut")));
			this.miTableRefresh.Text = resources.GetString("miTableRefresh.Text");
			this.miTableRefresh.Visible = ((bool)(resources.GetObject("miTableRefresh.Visible")));
			this.miTableRefresh.Click+=new System.EventHandler(this.miTableRefresh_Click);
			// 
			// miTableRetrieveData
			// 
			this.miTableRetrieveData.Enabled = ((bool)(resources.GetObject("miTableRetrieveData.Enabled")));
			this.miTableRetrieveData.Index = 1;
			this.miTableRetrieveData.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miTableRetrieveData.Shortcut")));
			this.miTableRetrieveData.ShowShortcut = ((bool)(resources.GetObject("miTableRetrieveData.ShowShortcut")));
			this.miTableRetrieveData.Text = resources.GetString("miTableRetrieveData.Text");
			this.miTableRetrieveData.Visible = ((bool)(resources.GetObject("miTableRetrieveData.Visible")));
			this.miTableRetrieveData.Click+=new System.EventHandler(this.miTableRetrieveData_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = ((bool)(resources.GetObject("menuItem3.Enabled")));
			this.menuItem3.Index = 2;
			this.menuItem3.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem3.Shortcut")));
			this.menuItem3.ShowShortcut = ((bool)(resources.GetObject("menuItem3.ShowShortcut")));
			this.menuItem3.Text = resources.GetString("menuItem3.Text");
			this.menuItem3.Visible = ((bool)(resources.GetObject("menuItem3.Visible")));
			this.menuItem3.Click+=new System.EventHandler(this.miTableModify_Click);		
			// 
			// menuItem4
			// 
			this.menuItem4.Enabled = ((bool)(resources.GetObject("menuItem4.Enabled")));
			this.menuItem4.Index = 3;
			this.menuItem4.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem4.Shortcut")));
			this.menuItem4.ShowShortcut = ((bool)(resources.GetObject("menuItem4.ShowShortcut")));
			this.menuItem4.Text = resources.GetString("menuItem4.Text");
			this.menuItem4.Visible = ((bool)(resources.GetObject("menuItem4.Visible")));
			this.menuItem4.Click+=new System.EventHandler(this.miTableDrop_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Enabled = ((bool)(resources.GetObject("menuItem6.Enabled")));
			this.menuItem6.Index = 4;
			this.menuItem6.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem6.Shortcut")));
			this.menuItem6.ShowShortcut = ((bool)(resources.GetObject("menuItem6.ShowShortcut")));
			this.menuItem6.Text = resources.GetString("menuItem6.Text");
			this.menuItem6.Visible = ((bool)(resources.GetObject("menuItem6.Visible")));
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.Enabled = ((bool)(resources.GetObject("menuItemCopy.Enabled")));
			this.menuItemCopy.Index = 5;
			this.menuItemCopy.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemCopy.Shortcut")));
			this.menuItemCopy.ShowShortcut = ((bool)(resources.GetObject("menuItemCopy.ShowShortcut")));
			this.menuItemCopy.Text = resources.GetString("menuItemCopy.Text");
			this.menuItemCopy.Visible = ((bool)(resources.GetObject("menuItemCopy.Visible")));
			this.menuItemCopy.Click+=new System.EventHandler(this.menuItemCopy_Click);
			// 
			// menuItemPaste
			// 
			this.menuItemPaste.Enabled = ((bool)(resources.GetObject("menuItemPaste.Enabled")));
			this.menuItemPaste.Index = 6;
			this.menuItemPaste.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemPaste.Shortcut")));
			this.menuItemPaste.ShowShortcut = ((bool)(resources.GetObject("menuItemPaste.ShowShortcut")));
			this.menuItemPaste.Text = resources.GetString("menuItemPaste.Text");
			this.menuItemPaste.Visible = ((bool)(resources.GetObject("menuItemPaste.Visible")));
			this.menuItemPaste.Click+=new System.EventHandler(this.menuItemPaste_Click);
			// 
			// cmView
			// 
			this.cmView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miViewRefresh,
																				   this.miViewRetrieveData});
			this.cmView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmView.RightToLeft")));
			// 
			// miViewRefresh
			// 
			this.miViewRefresh.Enabled = ((bool)(resources.GetObject("miViewRefresh.Enabled")));
			this.miViewRefresh.Index = 0;
			this.miViewRefresh.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miViewRefresh.Shortcut")));
			this.miViewRefresh.ShowShortcut = ((bool)(resources.GetObject("miViewRefresh.ShowShortcut")));
			this.miViewRefresh.Text = resources.GetString("miViewRefresh.Text");
			this.miViewRefresh.Visible = ((bool)(resources.GetObject("miViewRefresh.Visible")));
			this.miViewRefresh.Click+=new System.EventHandler(this.miViewRefresh_Click);
			// 
			// miViewRetrieveData
			// 
			this.miViewRetrieveData.Enabled = ((bool)(resources.GetObject("miViewRetrieveData.Enabled")));
			this.miViewRetrieveData.Index = 1;
			this.miViewRetrieveData.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miViewRetrieveData.Shortcut")));
			this.miViewRetrieveData.ShowShortcut = ((bool)(resources.GetObject("miViewRetrieveData.ShowShortcut")));
			this.miViewRetrieveData.Text = resources.GetString("miViewRetrieveData.Text");
			this.miViewRetrieveData.Visible = ((bool)(resources.GetObject("miViewRetrieveData.Visible")));
			this.miViewRetrieveData.Click+=new System.EventHandler(this.miViewRetrieveData_Click);
			// 
			// cmProcedure
			// 
			this.cmProcedure.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miProcedureRefresh,
																				  this.miViewParameters});
			this.cmProcedure.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmProcedure.RightToLeft")));
			// 
			// miProcedureRefresh
			// 
			this.miProcedureRefresh.Enabled = ((bool)(resources.GetObject("miProcedureRefresh.Enabled")));
			this.miProcedureRefresh.Index = 0;
			this.miProcedureRefresh.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miProcedureRefresh.Shortcut")));
			this.miProcedureRefresh.ShowShortcut = ((bool)(resources.GetObject("miProcedureRefresh.ShowShortcut")));
			this.miProcedureRefresh.Text = resources.GetString("miProcedureRefresh.Text");
			this.miProcedureRefresh.Visible = ((bool)(resources.GetObject("miProcedureRefresh.Visible")));
			this.miProcedureRefresh.Click+=new System.EventHandler(this.miProcedureRefresh_Click);
			// 
			// miViewParameters
			// 
			this.miViewParameters.Enabled = ((bool)(resources.GetObject("miProcedureViewParams.Enabled")));
			this.miViewParameters.Index = 1;
			this.miViewParameters.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("miProcedureViewParams.Shortcut")));
			this.miViewParameters.ShowShortcut = ((bool)(resources.GetObject("miProcedureViewParams.ShowShortcut")));
			this.miViewParameters.Text = resources.GetString("miProcedureViewParams.Text");
			this.miViewParameters.Visible = ((bool)(resources.GetObject("miProcedureViewParams.Visible")));
			this.miViewParameters.Click+=new System.EventHandler(this.miViewParameters_Click);
			// 
			// cmTablesRoot
			// 
			this.cmTablesRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem2,
																				 this.menuItemNewTable});
			this.cmTablesRoot.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmTablesRoot.RightToLeft")));
			// 
			// menuItem2
			// 
			this.menuItem2.Enabled = ((bool)(resources.GetObject("menuItem2.Enabled")));
			this.menuItem2.Index = 0;
			this.menuItem2.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem2.Shortcut")));
			this.menuItem2.ShowShortcut = ((bool)(resources.GetObject("menuItem2.ShowShortcut")));
			this.menuItem2.Text = resources.GetString("menuItem2.Text");
			this.menuItem2.Visible = ((bool)(resources.GetObject("menuItem2.Visible")));
			this.menuItem2.Click+=new System.EventHandler(this.OnTableRootRefresh);		
			// 
			// menuItemNewTable
			// 
			this.menuItemNewTable.Enabled = ((bool)(resources.GetObject("menuItemNewTable.Enabled")));
			this.menuItemNewTable.Index = 1;
			this.menuItemNewTable.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemNewTable.Shortcut")));
			this.menuItemNewTable.ShowShortcut = ((bool)(resources.GetObject("menuItemNewTable.ShowShortcut")));
			this.menuItemNewTable.Text = resources.GetString("menuItemNewTable.Text");
			this.menuItemNewTable.Visible = ((bool)(resources.GetObject("menuItemNewTable.Visible")));
			this.menuItemNewTable.Click+=new System.EventHandler(this.miTableNew_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Enabled = ((bool)(resources.GetObject("menuItem1.Enabled")));
			this.menuItem1.Index = -1;
			this.menuItem1.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItem1.Shortcut")));
			this.menuItem1.ShowShortcut = ((bool)(resources.GetObject("menuItem1.ShowShortcut")));
			this.menuItem1.Text = resources.GetString("menuItem1.Text");
			this.menuItem1.Visible = ((bool)(resources.GetObject("menuItem1.Visible")));
			// 
			// DataExplorerControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.treeView);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "DataExplorerControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Returns the Dbx data source, or null when it could not be created.
        /// </summary>
        private ISQLDataSource getCustomImpl()
        {
            return this.custom;
        }

        /// <summary>
        /// Resolves the data source for the non-custom root. If the current user's registry holds a
        /// CustomAssembly path, that assembly is loaded and the first class implementing
        /// ISQLDataSource is instantiated. Otherwise BdpConnectionManager.DataSource is used. The
        /// result is cached, so the registry is read only until something is resolved.
        /// </summary>
        private ISQLDataSource getNonCustomImpl()
        {
            if (this.nonCustom != null)
            {
                return this.nonCustom;
            }
            bool created = false;
            // Get the registry key where we obtain the name of the dll.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Elrevia\\BDS\\5.0\\ElreviaDataExplorer");
            if (key != null)
            {
                object assemblyPath = key.GetValue("CustomAssembly");
                if (assemblyPath != null)
                {
                    // Load through reflection and obtain the Type.
                    Assembly assembly = Assembly.LoadFrom(assemblyPath.ToString());
                    foreach (Type type in assembly.GetTypes())
                    {
                        // The interface is matched by its full name string. The first matching
                        // class in GetTypes order is used, and the break stops the search after
                        // it.
                        if (type.IsClass && (type.GetInterface("Elrevia.Data.Schema.ISQLDataSource") != null))
                        {
                            try
                            {
                                this.nonCustom = (ISQLDataSource) Activator.CreateInstance(type);
                                created = true;
                            }
                            catch (Exception exp)
                            {
                                // A constructor failure reaches the caller as a BdpException
                                // carrying only the original message.
                                throw new BdpException(exp.Message);
                            }
                            break;
                        }
                    }
                }
            }
            // Reached when the key, the value or a matching class is missing. In each case the
            // built-in data source is used.
            if (!created)
            {
                this.nonCustom = BdpConnectionManager.DataSource;
            }
            return this.nonCustom;
        }

        /// <summary>
        /// Replaces all connection nodes under the selected provider node with a fresh list.
        /// </summary>
        private void miRootRefresh_Click(object sender, EventArgs e)
        {
            this.fillConnections(this.treeView.SelectedNode);
        }

        /// <summary>
        /// Looks for a provider by case-insensitive text among the children of the first top-level
        /// node only, and returns null when none matches.
        /// </summary>
        private TreeNode findProvider(string providerName)
        {
            TreeNode providerNode = this.treeView.Nodes[0].FirstNode;
            if (providerNode != null)
            {
                do
                {
                    if (String.Compare(providerName, providerNode.Text, true) == 0)
                    {
                        return providerNode;
                    }
                    providerNode = providerNode.NextNode;
                }
                while (providerNode != null);
            }
            return null;
        }
        /// <summary>
        /// Under a Dbx provider, the dialog fills a fresh collection and the new connection is then
        /// registered with mgr under the selected provider and saved. Under the other root, the
        /// dialog edits BdpConnectionManager's shared collection directly. The provider node to
        /// refill is then found by the provider named in the new connection string, which may
        /// differ from the selected node.
        /// </summary>
        private void miRootAddNewConnection_Click(object sender, EventArgs e)
        {
            try
            {
                Boolean custom = IsCustomProvider(this.treeView.SelectedNode);
                BdpConnectionStringCollection col;
                BdpAddConnectionForm dlg;
                if (custom)
                {
                    col = new BdpConnectionStringCollection();
                    dlg = new BdpAddConnectionForm(this.mgr.GetProviderNames(), col, this.treeView.SelectedNode.Text);
                }
                else
                {
                    col = BdpConnectionManager.ConnectionStrings;
                    dlg = new BdpAddConnectionForm(BdpConnectionManager.GetProviderNames(), col, this.treeView.SelectedNode.Text);
                }
                // Set before the dialog runs, because in the non-custom case the dialog changes
                // the shared collection and would otherwise trigger a full rebuild through
                // connectionChanged.
                this.InProperUpdate = true;
                try
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        if (custom)
                        {
                            this.mgr.AddConnection(this.treeView.SelectedNode.Text, ((BdpConnectionString)dlg.ConnectionString).Name);
                            // Saved before refilling, so fillConnections reads the new connection
                            // from mgr.
                            this.mgr.SaveChanges();
                            this.fillConnections(this.treeView.SelectedNode);
                        }
                        else
                        {

                            String providerName = ((BdpConnectionString)dlg.ConnectionString).Provider;
                            TreeNode providerNode = this.findProvider(providerName);
                            this.fillConnections(providerNode);
                        }
                    }
                }
                finally
                {
                    this.InProperUpdate = false;
                }
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// Opens the data migration tab with no connection and no table name.
        /// </summary>
        private void miRootDataMigrate_Click(object sender, EventArgs e)
        {
            try
            {
                launchDataMigration(BdpResources.GetString("DataMigration.Caption"));
            }
            catch(Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Also called by UpdateContextMenu with null arguments. It reads the selected node, so a
        /// node must be selected.
        /// </summary>
        private void cmConnection_Popup(object sender, EventArgs e)
        {
            if (this.treeView.SelectedNode.Tag != null)
            {
                BdpConnection con = ((TVData) this.treeView.SelectedNode.Tag).Connection;
                miConnectionClose.Enabled = (con != null) && (con.State == ConnectionState.Open);
            }
			else
			{
				miConnectionClose.Enabled = false;
			}
        }

        /// <summary>
        /// Rebuilds the object-type folders under the connection. The connection is not closed, so
        /// later expands reuse it.
        /// </summary>
        private void miConnectionRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.fillObjectTypes(this.treeView.SelectedNode);
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// The connection is removed from the store chosen by IsCustomProvider. The node is removed
        /// only if that call did not throw.
        /// </summary>
        private void miConnectionDelete_Click(object sender, EventArgs e)
        {
            if (DEUtils.ShowYesNo(String.Format(BdpResources.GetString("Explorer.Control.ConfirmDelete"), this.treeView.SelectedNode.Text)) == DialogResult.Yes)
            {
                this.InProperUpdate = true;
                Boolean custom = IsCustomProvider(this.treeView.SelectedNode);
                try
                {
                    if (custom)
                    {
                        mgr.DeleteConnection(this.treeView.SelectedNode.Text);
                    }
                    else
                    {
                        BdpConnectionManager.DeleteConnection(this.treeView.SelectedNode.Text);
                    }
                    treeView.SelectedNode.Remove();
                }
                catch (Exception ex)
                {
                    DEUtils.ShowMessage(ex.Message);
                }
                finally
                {
                    this.InProperUpdate = false;        
                }

            }
        }
        /// <summary>
        /// Used on the Dbx side after an edit. It builds a new connection from mgr's current
        /// string, closes the old one and resets the children to one connection marker, so the next
        /// expand queries with the new settings. The new object is stored in the node's TVData
        /// last.
        /// </summary>
        private void reloadConnection(TreeNode connectionNode)
        {
            string connStr = mgr.GetConnectionString(connectionNode.Text);
            BdpConnection con = new BdpConnection(connStr);
            closeConnection(((TVData) connectionNode.Tag).Connection);
            // Collapsing before clearing makes the next expand raise BeforeExpand again, which
            // refills the node from the marker.
            connectionNode.Collapse();
            connectionNode.Nodes.Clear();
            connectionNode.Nodes.Add("connection");
            mgr.AssignConnectionProps(con, connectionNode.Text);
            ((TVData)connectionNode.Tag).Connection = con;
        }

        /// <summary>
        /// On the Dbx side, the dialog edits the connection string held by mgr. OK saves and
        /// reloads the node, and Cancel asks mgr to reload the stored entry. On the other side, the
        /// edited string is written back at its index. The existing connection is closed and
        /// reconfigured in place, and the node is renamed to the new name.
        /// </summary>
        private void miConnectionModify_Click(object sender, EventArgs e)
        {
            this.InProperUpdate = true;

            try
            {
                TreeNode node = this.treeView.SelectedNode;
                String name = node.Text;
                int index=0;

                Boolean custom = IsCustomProvider(node);
                EditConnectionDlg dlg;
                if (custom)
                {
                    dlg = new EditConnectionDlg(mgr.GetBdpConnectionString(name));
                }
                else
                {
                    // The index is looked up by the node's text before the dialog runs, so the
                    // write-back goes to the same slot even if the name changes.
                    index = BdpConnectionManager.ConnectionStrings.IndexOfConnectionName(name);
                    dlg = new EditConnectionDlg(index);
                }
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    if (custom)
                    {
                        this.mgr.SaveChanges();
                        reloadConnection(node);
                        this.treeView.SelectedNode = node;
                    }
                    else
                    {
                        BdpConnectionManager.ConnectionStrings[index] = dlg.ConnectionString;
                        BdpConnection con = ((TVData) this.treeView.SelectedNode.Tag).Connection;
                        closeConnection(con);
                        this.treeView.SelectedNode.Collapse();
                        this.treeView.SelectedNode.Nodes.Clear();
                        this.treeView.SelectedNode.Nodes.Add("connection");
                        this.treeView.SelectedNode.Text = dlg.ConnectionString.Name;
                        // The same BdpConnection object is reconfigured rather than replaced, so
                        // the node's TVData keeps pointing at it.
                        BdpConnectionManager.AssignConnectionProps(con, dlg.ConnectionString);
                    }
                    this.InProperUpdate = false;
                }
                else if (custom)
                {
                    this.mgr.ReloadConnection(this.treeView.SelectedNode.Text);
                }

                dlg.Dispose();
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
            finally
            {
                this.InProperUpdate = false;        
            }
        }

        /// <summary>
        /// After closing, the object-type folders are rebuilt from the data source. That does not
        /// need the connection, so it stays closed until a folder is expanded.
        /// </summary>
        private void miConnectionClose_Click(object sender, EventArgs e)
        {
            BdpConnection con = ((TVData) this.treeView.SelectedNode.Tag).Connection;
            closeConnection(con);
            this.treeView.SelectedNode.Collapse();
            this.treeView.SelectedNode.Nodes.Clear();
            this.fillObjectTypes(this.treeView.SelectedNode);
        }
        /// <summary>
        /// The store is renamed first. If that throws, the node keeps its old text.
        /// </summary>
        private void miConnectionRename_Click(object sender, EventArgs e)
        {
            String connName = this.treeView.SelectedNode.Text;
            RenameConnectionDlg dlg = new RenameConnectionDlg(connName);
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    this.InProperUpdate = true;

                    String newName = dlg.GetRenameText();
                    Boolean custom = IsCustomProvider(this.treeView.SelectedNode);
                    if (custom)
                    {
                        mgr.RenameConnection(connName, newName);
                    }
                    else
                    {
                        BdpConnectionManager.RenameConnection(connName, newName);
                    }
                    this.treeView.SelectedNode.Text = newName;
                }
                catch (Exception ex)
                {
                    DEUtils.ShowMessage(ex.Message);
                }
                finally
                {
                    this.InProperUpdate = false;        
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Each SQL window gets the next shared number. For example, with two windows already
        /// opened the caption ends in 3. The window receives the connection and the connection's
        /// name with an empty query.
        /// </summary>
        private void miConnectionSQLWindow_Click(object sender, EventArgs e)
        {
            try
            {
                if (events == null)
                    events = impl.GetDataExplorerEvents();
                BdpConnection con = ((TVData)treeView.SelectedNode.Tag).Connection;
                DataExplorerControl.sqlNum++;
                String winCaption = BdpResources.GetString("Explorer.Query") + DataExplorerControl.sqlNum.ToString();
                events.ShowTabControl(con, this.treeView.SelectedNode.Text, "", winCaption, true, TabControlType.TableData);
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same work as expanding the table: columns are reloaded and, for tables, the Indices node
        /// is recreated.
        /// </summary>
        private void miTableRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.fillColumns(this.treeView.SelectedNode, "tblcolumn");
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }

        }
        /// <summary>
        /// Expects a connection node. For connection C under a provider under a root node R, the
        /// result is "R:C". It returns an empty string only when the node has no grandparent.
        /// </summary>
        private String constructTableQuery(TreeNode node)
        {
            if (node.Parent.Parent != null)
                return node.Parent.Parent.Text + ":" + node.Text;
            return "";
        }
        /// <summary>
        /// The selected node is a table, view or synonym. Its grandparent is the connection node,
        /// because the Tables, Views or Synonyms folder sits in between. The tag's Name is passed
        /// both as the tab's name and as the table.
        /// </summary>
        private void showData()
        {
            if (events == null)
                events = impl.GetDataExplorerEvents();
            BdpConnection con = ((TVData)this.treeView.SelectedNode.Parent.Parent.Tag).Connection;
            String tableName = ((TVData) this.treeView.SelectedNode.Tag).Name;
            events.ShowTabControl(con, tableName, tableName, constructTableQuery(this.treeView.SelectedNode.Parent.Parent), false, TabControlType.TableData);
        }
        /// <summary>
        /// Returns true only when the connection options hold QuoteObjects with the value True, in
        /// any letter case. It returns false when there is no connection or no options.
        /// </summary>
        private Boolean quoteObjects(BdpConnection con)
        {
            if ((con != null) && (null != con.ConnectionOptions))
            {
                String opt = BdpMetaDataHelper.GetValueForKey(con.ConnectionOptions, "QuoteObjects");
                if (String.Compare(opt, "True", true) == 0)
                    return true;
                else
                    return false;
            }
            return false;
        }
        private void miTableRetrieveData_Click(object sender, EventArgs e)
        {
            try
            {
                showData();
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        private void miViewRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.fillColumns(this.treeView.SelectedNode, "tblcolumn");
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        private void miViewRetrieveData_Click(object sender, EventArgs e)
        {
            try
            {
                showData();
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the procedure's parameters, using the same path as expanding it.
        /// </summary>
        private void miProcedureRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.fillColumns(this.treeView.SelectedNode, "spcolumn");
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// The procedure node's grandparent is the connection, through the Procedures or Functions
        /// folder. Only the node text names the procedure.
        /// </summary>
        private void launchStoredProcEditor(TreeNode procNode)
        {
            if (events == null)
                events = impl.GetDataExplorerEvents();
            BdpConnection con = ((TVData)procNode.Parent.Parent.Tag).Connection;
            events.ShowTabControl(con, "", procNode.Text, constructTableQuery(procNode.Parent.Parent), false, TabControlType.StoredProcedure);
        }

        private void showStoredProcedure()
        {
            launchStoredProcEditor(this.treeView.SelectedNode);
        }

        private void miViewParameters_Click(object sender, EventArgs e)
        {
            try
            {
                showStoredProcedure();
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Releasing the left button clears the click count, so a later single click is not treated
        /// as part of a double click. A right click first selects the node under the pointer, so
        /// the menu handlers, which all read SelectedNode, act on it. Nodes without TVData show no
        /// menu.
        /// </summary>
        private void treeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                this.clicks = 0;
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                System.Windows.Forms.TreeNode tn = treeView.GetNodeAt(e.X, e.Y);
                // Find the appropriate ContextMenu depending on the selected node.
                if (tn != null && tn.Tag != null)
                {
                    treeView.SelectedNode = tn;
                    TVData data = (TVData)tn.Tag;
                    ContextMenu cm = data.ContextMenu;
                    // Display the context menu  at the current cursor position.
                    cm.Show(this.treeView,new Point(e.X,e.Y));
                }
            }
        }

        /// <summary>
        /// The Apps key shows the selected node's menu just below that node, because no pointer
        /// position exists.
        /// </summary>
        private void treeView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Apps)
            {
                System.Windows.Forms.TreeNode tn = treeView.SelectedNode;
                // Find the appropriate ContextMenu depending on the selected node.
                if (tn != null && tn.Tag != null)
                {
                    Point showPoint;
                    Rectangle rect = treeView.SelectedNode.Bounds;
                    showPoint = new Point(rect.Left, treeView.SelectedNode.Bounds.Bottom);
                    TVData data = (TVData)tn.Tag;
                    ContextMenu cm = data.ContextMenu;
                    cm.Show(this.treeView, showPoint);
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected node has no TVData.
        /// </summary>
        public System.Windows.Forms.ContextMenu currentTreeViewContextMenu()
        {
            System.Windows.Forms.TreeNode tn = treeView.SelectedNode;
            if (tn != null && tn.Tag != null)
             return ((TVData)tn.Tag).ContextMenu;
            else
                return null;
        }

        /// <summary>
        /// Walks one top-level node: its children are provider nodes and their children are
        /// connection nodes. Only nodes whose TVData holds a connection are closed. Unexpanded
        /// providers have only an untagged marker and are skipped.
        /// </summary>
        private void closeAllConnectionForProvider(TreeNode provider)
        {
            foreach(TreeNode conn in provider.Nodes)
            
            {
                foreach(TreeNode child in conn.Nodes)
                {
                    if (child.Tag is TVData)
                    {
                        BdpConnection con = ((TVData)child.Tag).Connection;
                        if (con != null)
                            closeConnection(con);
                    }
                }

            }

        }
        /// <summary>
        /// The tree has at most the two root nodes, so checking positions 0 and 1 covers every
        /// connection.
        /// </summary>
        private void closeAllConnections()
        {
            if (this.treeView.Nodes.Count > 0)
                closeAllConnectionForProvider(this.treeView.Nodes[0]);
            if (this.treeView.Nodes.Count > 1)
                closeAllConnectionForProvider(this.treeView.Nodes[1]);
        }

        /// <summary>
        /// Builds the non-custom root from the non-custom data source. It clears the whole tree
        /// first, including any Dbx root, so a caller must add the Dbx root again afterwards, as
        /// connectionChanged does. A null provider list returns before anything is cleared.
        /// </summary>
        private void fillCustomProvider()
        {
            String[] providers = this.getNonCustomImpl().GetProviders();
            if (null == providers)
                return;
            this.treeView.Nodes.Clear();
            this.treeView.BeginUpdate();
            try
            {
                TreeNode root = this.treeView.Nodes.Add(BdpResources.GetString("Explorer.Control.BdpProviders"));
                foreach (String providerName in providers)
                {
                    TreeNode node = root.Nodes.Add(providerName);
                    node.ImageIndex = 1;
                    node.SelectedImageIndex = 1;
                    // ProviderRoot marks this side for IsCustomProvider, for fillConnections and
                    // for the Data Migration item's enablement.
                    node.Tag = new TVData(this.cmRoot, TVNodeType.ProviderRoot);
                    // The marker child shows the expand button. Its text tells BeforeExpand to
                    // call fillConnections.
                    node.Nodes.Add("provider");
                }
                root.Expand();
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Appends the Dbx root after any existing root, and skips it when there is no Dbx data
        /// source or it lists no providers.
        /// </summary>
        private void fillProviders()
        {
            if (this.getCustomImpl() != null)
            {
                String[] providers = this.getCustomImpl().GetProviders();
                if (null == providers)
                    return;
                TreeNode root = this.treeView.Nodes.Add(BdpResources.GetString("Explorer.Control.DbxProviders"));
                this.treeView.BeginUpdate();
                try
                {
                    foreach (String providerName in providers)
                    {
                        TreeNode node = root.Nodes.Add(providerName);
                        node.ImageIndex = 1;
                        node.SelectedImageIndex = 1;
                        // DbxProviderRoot is the tag that IsCustomProvider and fillConnections
                        // test to send work to mgr.
                        node.Tag = new TVData(this.cmRoot, TVNodeType.DbxProviderRoot);
                        node.Nodes.Add("provider");
                    }
                    root.Expand();
                }
                finally
                {
                    this.treeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Expects a provider node. Connections are listed by the data source matching the node's
        /// root type. Each gets a new, unopened BdpConnection configured from mgr or from
        /// BdpConnectionManager by name. Existing children are discarded first, so calling this
        /// again replaces the list.
        /// </summary>
        private void fillConnections(TreeNode provider)
        {
            provider.Nodes.Clear();
            Boolean custom = ((TVData)provider.Tag).DataType == TVNodeType.DbxProviderRoot;

            String[] connections;
            if( custom )
            {
                connections = this.getCustomImpl().GetConnections(provider.Text);
            }
            else
            {
                connections = this.getNonCustomImpl().GetConnections(provider.Text);
            }
            

            this.treeView.BeginUpdate();
            try
            {
                foreach (String connection in connections)
                {
                    TreeNode node = provider.Nodes.Add(connection);
                    BdpConnection con;
                    if (custom)
                    {
                        String connectionStr = mgr.GetConnectionString(connection);
                        con = new BdpConnection(connectionStr);
                        mgr.AssignConnectionProps(con, connection);
                    }
                    else
                    {
                        con = new BdpConnection();
                        BdpConnectionManager.AssignConnectionProps(con, connection);
                    }

                    // The connection is stored in the node's TVData. Every descendant fill reaches
                    // it by walking up to this node.
                    node.Tag = new TVData(this.cmConnection, TVNodeType.Connection, con, node);
                    // Image 9 is the last one loaded by loadImages.
                    node.ImageIndex = 9;
                    node.SelectedImageIndex = 9;
                    node.Nodes.Add("connection");
                }
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Expects a connection node. The folder list comes from the provider's data source, not
        /// the connection, so nothing is opened here. Folders are created for the recognised names
        /// in a fixed order: Tables, Views, Procedures, Functions, Synonyms. On any failure the
        /// connection marker is restored, so the node can be expanded again, and the exception is
        /// rethrown.
        /// </summary>
        private void fillObjectTypes(TreeNode node)
        {
            this.treeView.BeginUpdate();
            try
            {
                node.Nodes.Clear();
                Boolean custom = ((TVData)node.Parent.Tag).DataType == TVNodeType.DbxProviderRoot;

                String[] objectTypes = null;
                if (custom)
                {
                    // On the Dbx side, the associated BDP provider's object types are tried first.
                    // The Dbx data source is asked only when there is no association or it
                    // returned nothing.
                    if (this.inNet)
                    {
                        String bdpName = this.mgr.AssociatedBdpName(node.Parent.Text);
                        if (bdpName != null)
                            objectTypes = this.getNonCustomImpl().GetDbObjectTypes(bdpName);
                    }
                    if (objectTypes == null)
                        objectTypes = this.getCustomImpl().GetDbObjectTypes(node.Parent.Text);
                }
                else
                {
                    objectTypes = this.getNonCustomImpl().GetDbObjectTypes(node.Parent.Text);
                }

                // Names must match exactly. A type name outside these five gets no folder.
                if (((IList) objectTypes).Contains("Tables"))
                    this.fillTableTypes(node, TableType.Tables);
                if (((IList) objectTypes).Contains("Views"))
                    this.fillTableTypes(node, TableType.Views);
                if (((IList) objectTypes).Contains("Procedures"))
                    this.fillProcTypes(node, ProcedureType.Procedures);
                if (((IList) objectTypes).Contains("Functions"))
                    this.fillProcTypes(node, ProcedureType.Functions);
                if (((IList) objectTypes).Contains("Synonyms"))
                    this.fillSyn(node);
            }
            catch
            {
                node.Nodes.Clear();
                node.Nodes.Add("connection");
                throw;
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Returns the name the tree shows for the table, view, synonym or procedure of the given
        /// schema and name. It is delimited when the metadata reports identifier quoting.
        /// SCHEMANAME stays set on metaData afterwards.
        /// </summary>
        private String getShownName(ISQLMetaData metaData, String schema, String name)
        {
            // Both properties are set before the reads below, so TABLENAME and TABLENAMEDELIM
            // reflect this schema and name.
            metaData.SetProperty(MetaDataProps.SCHEMANAME, schema);
            metaData.SetProperty(MetaDataProps.COLUMNNAME, name);
            
            Object quoting = false;
            metaData.GetProperty( MetaDataProps.QUOTEIDENT,out quoting);
            Object obj;
            // When the metadata reports quoting, the delimited form is shown. Otherwise the plain
            // table name is shown.
            if ((Boolean)quoting)
            {
                metaData.GetProperty(MetaDataProps.TABLENAMEDELIM, out obj);
            }
            else
            {
                metaData.GetProperty(MetaDataProps.TABLENAME, out obj);
            }
            return obj.ToString();
        }

        /// <summary>
        /// Keeps the text after the first dot: "dbo.Orders" gives "Orders", and "a.b.c" gives
        /// "b.c". A name with no dot, or whose only dot is its first character, is returned
        /// unchanged.
        /// </summary>
        private String shortTableName(String qualifiedName)
        {
            int pos = qualifiedName.IndexOf('.');
            String shortName = qualifiedName;
            if (pos > 0)
                shortName = qualifiedName.Substring(pos + 1, qualifiedName.Length - pos - 1);
            return shortName;
        }

        /// <summary>
        /// Splits at the first dot: "HR.EMP" gives schema "HR" and name "EMP". Without a dot, or
        /// with a dot in position 0, the schema is empty and the whole text is the name.
        /// </summary>
        private void splitTableName(String objectName, out String schemaPart, out String namePart)
        {
            int dotPos = objectName.IndexOf(".");
            if (dotPos > 0)
            {
                schemaPart = objectName.Substring(0, dotPos);
                namePart = objectName.Substring(dotPos + 1, objectName.Length - (dotPos + 1));
            }
            else
            {
                schemaPart = String.Empty;
                namePart = objectName;
            }
        }
        /// <summary>
        /// Expects a Tables or Views folder, whose parent is the connection node. The connection is
        /// opened here if needed. Each row becomes a node named by getShownName, so it may be
        /// delimited. Its TVData records the trimmed schema and shown name for later drop, edit and
        /// data requests.
        /// </summary>
        private void fillTables(TreeNode parentNode, TableType tableType)
        {
            this.treeView.BeginUpdate();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                BdpConnection con = ((TVData)parentNode.Parent.Tag).Connection;
                this.openConnection(con);
                // The children are cleared after opening but before querying, so a query error
                // leaves the folder without its marker.
                parentNode.Nodes.Clear();
                ISQLMetaData metaData = con.GetMetaData();
                DataTable tab = metaData.GetTables("", tableType);
                foreach (DataRow row in tab.Rows)
                {
                    String shownName = getShownName(metaData, row["SchemaName"].ToString(), row["TableName"].ToString());

                    TreeNode node = parentNode.Nodes.Add(shownName);
                    if (tableType == TableType.Tables)
                    {
                        node.Tag = new TVData(this.cmTable, TVNodeType.Table);
						((TVData)node.Tag).Schema = row["SchemaName"].ToString().Trim();
						((TVData)node.Tag).Name = shownName.Trim();
                        node.ImageIndex = 7;
                        node.SelectedImageIndex = 7;
                    }
                    else
                    {
                        node.Tag = new TVData(this.cmView, TVNodeType.View);
						((TVData)node.Tag).Schema = row["SchemaName"].ToString().Trim();
						((TVData)node.Tag).Name = shownName.Trim();
                        node.ImageIndex = 8;
                        node.SelectedImageIndex = 8;
                    }
                    // Tables and views share the tblcolumn marker, so both expand through
                    // fillColumns.
                    node.Nodes.Add("tblcolumn");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Adds one folder node under the connection. Only the Tables folder gets TVData, with the
        /// menu offering Refresh and New Table. The Views folder has no Tag, so right-clicking it
        /// shows nothing.
        /// </summary>
        private void fillTableTypes(TreeNode node, TableType tableType)
        {
            this.treeView.BeginUpdate();
            try
            {
                String textString;
                if (tableType == TableType.Tables)
                    textString = BdpResources.GetString("Explorer.Control.Tables");
                else if (tableType == TableType.Views)
                    textString = BdpResources.GetString("Explorer.Control.Views");
                else
                    throw new BdpException(BdpResources.GetString("Explorer.InvalidTableType"));
                TreeNode newNode = node.Nodes.Add(textString);
                // Set the proper icon depending on table type
                if (tableType == TableType.Tables)
                {
                    newNode.Tag = new TVData(this.cmTablesRoot, TVNodeType.TableRoot);
                    newNode.ImageIndex = 7;
                    newNode.SelectedImageIndex = 7;
                }
                else
                {
                    newNode.ImageIndex = 8;
                    newNode.SelectedImageIndex = 8;
                }
                if (tableType == TableType.Tables)
                    newNode.Nodes.Add("tables");
                else
                    newNode.Nodes.Add("views");

            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Expects a Procedures or Functions folder under the connection. Unlike fillTables, it
        /// queries before clearing, so a failed query leaves the marker and the folder can be
        /// expanded again. Procedure nodes get TVData without Schema or Name.
        /// </summary>
        private void fillProcs(TreeNode parentNode, ProcedureType procType)
        {
            this.treeView.BeginUpdate();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                BdpConnection con = ((TVData)parentNode.Parent.Tag).Connection;
                this.openConnection(con);
                ISQLMetaData metaData = con.GetMetaData();
                DataTable procedures = metaData.GetProcedures("", procType);
                parentNode.Nodes.Clear();

                foreach (DataRow row in procedures.Rows)
                {
                    String shownName = getShownName(metaData, row["SchemaName"].ToString(), row["ProcName"].ToString());
                    TreeNode node = parentNode.Nodes.Add(shownName);
                    node.Tag = new TVData(this.cmProcedure, TVNodeType.Procedure);
                    node.ImageIndex = 5;
                    node.SelectedImageIndex = 5;
                    node.Nodes.Add("spcolumn");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Adds an untagged Procedures or Functions folder with the marker that fillProcs answers
        /// to.
        /// </summary>
        private void fillProcTypes(TreeNode node, ProcedureType procType)
        {
            this.treeView.BeginUpdate();
            try
            {
                String procName;
                if (procType == ProcedureType.Procedures)
                    procName = BdpResources.GetString("Explorer.Control.Procedures");
                else if (procType == ProcedureType.Functions)
                    procName = BdpResources.GetString("Explorer.Control.Functions");
                else
                    throw new BdpException(BdpResources.GetString("Explorer.InvalidProcedureType"));
                TreeNode newNode = node.Nodes.Add(procName);
                newNode.ImageIndex = 5;
                newNode.SelectedImageIndex = 5;
                if (procType == ProcedureType.Procedures)
                    newNode.Nodes.Add("procedures");
                else
                    newNode.Nodes.Add("functions");
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Expects a table, view, synonym or procedure node, whose grandparent is the connection.
        /// The marker text chooses the query: tblcolumn and syncolumn list columns, spcolumn lists
        /// parameters, and any other text throws. The node text is split into schema and object
        /// name, so a delimited shown name is passed on with its delimiters.
        /// </summary>
        private void fillColumns(TreeNode parentNode, String columnType)
        {
            this.treeView.BeginUpdate();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                BdpConnection con = ((TVData)parentNode.Parent.Parent.Tag).Connection;
                this.openConnection(con);
                Boolean isTable;
                if ((columnType == "tblcolumn") || (columnType == "syncolumn"))
                    isTable = true;
                else if (columnType == "spcolumn")
                    isTable = false;
                else
                    throw new BdpException(BdpResources.GetString("Explorer.InvalidColumnType"));
                parentNode.Nodes.Clear();


                DataTable columns = null;
                // Only table nodes get an Indices child. It is added before the columns, so it is
                // always the first child of a table.
                if (((TVData)parentNode.Tag).DataType == TVNodeType.Table)
                    this.addIndexesNode(parentNode);

                String objectName;
                String schemaName;
                splitTableName(parentNode.Text, out schemaName, out objectName);

                ISQLMetaData metaData = con.GetMetaData();
                // SCHEMANAME is set only when the node text had a schema part.
                if (schemaName != String.Empty)
                    metaData.SetProperty(MetaDataProps.SCHEMANAME, schemaName);
                if (isTable)
                {
                    columns = metaData.GetColumns(objectName, "", ColumnType.Columns);
                    foreach (DataRow row in columns.Rows)
                    {
                        TreeNode node = parentNode.Nodes.Add(row["ColumnName"].ToString());
                        node.ImageIndex = 2;
                        node.SelectedImageIndex = 2;
                    }
                }
                else
                {
                    columns = metaData.GetProcedureParams(objectName, "");
                    foreach (DataRow row in columns.Rows)
                    {
                        TreeNode node = parentNode.Nodes.Add(row["ParamName"].ToString());
                        node.ImageIndex = 2;
                        node.SelectedImageIndex = 2;
                    }
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.treeView.EndUpdate();
            }
        }
        /// <summary>
        /// Expects an Indices node: its parent is the table, then the Tables folder, then the
        /// connection. Consecutive rows with the same IndexName share one index node, and each row
        /// adds a column under it. For example, rows (PK, ID), (PK, SEQ), (IX1, NAME) give PK with
        /// ID and SEQ, and IX1 with NAME. Rows with an empty IndexName are skipped.
        /// </summary>
        private void fillIndexes(TreeNode parentNode)
        {
            this.treeView.BeginUpdate();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                BdpConnection con = ((TVData)parentNode.Parent.Parent.Parent.Tag).Connection;
                this.openConnection(con);
                parentNode.Nodes.Clear();
                ISQLMetaData metaDataIndexes = con.GetMetaData();
                String schemaName = ((TVData)parentNode.Parent.Tag).Schema;
                metaDataIndexes.SetProperty(MetaDataProps.SCHEMANAME, schemaName);
                // The schema comes from the table's TVData, and the name is the table node text
                // after its first dot.
                String tableName = shortTableName(parentNode.Parent.Text);
                DataTable indexes = metaDataIndexes.GetIndices(tableName, IndexType.Primary | IndexType.Unique | IndexType.Non_Unique | IndexType.Clustered | IndexType.Sort);
  
                String currIndexName;
                String prevIndexName = "";
                TreeNode indexNode = null;
                foreach (DataRow row in indexes.Rows)
                {
                    currIndexName = row["IndexName"].ToString();
                    if (currIndexName.Length > 0)
                    {
                        // Grouping compares only with the previous row, so an index name that
                        // appears again after another index starts a second node.
                        if (currIndexName != prevIndexName)
                        {
                            prevIndexName = currIndexName;
                            indexNode = parentNode.Nodes.Add(currIndexName);
                            indexNode.ImageIndex = 3;
                            indexNode.SelectedImageIndex = 3;
                        }
                        if (indexNode != null)
                        {
                            TreeNode newNode = indexNode.Nodes.Add(row["ColumnName"].ToString());
                            newNode.ImageIndex = 2;
                            newNode.SelectedImageIndex = 2;
                        }
                    }

                }
            }
            catch (BdpException)
            {
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Adds the appropriate indexes node that might contain all of the
        /// indexes for a given table.
        /// </summary>
        /// <param name="node"></param>
        private void addIndexesNode(TreeNode node)
        {
            this.treeView.BeginUpdate();
            try
            {
                BdpConnection con = ((TVData)node.Parent.Parent.Tag).Connection;
                this.openConnection(con);
                TreeNode indexNode = node.Nodes.Add(BdpResources.GetString("Explorer.Control.Indices"));
                indexNode.ImageIndex = 3;
                indexNode.SelectedImageIndex = 3;
                indexNode.Nodes.Add("indexes"); // makes the expand button show up
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// Expects a Synonyms folder under the connection. Synonym nodes use the table menu and
        /// record the row's raw TableName as Name, unlike fillTables, which records the shown name.
        /// The syncolumn marker sends expansion to fillColumns as a table.
        /// </summary>
        private void fillSynonyms(TreeNode node)
        {
            this.treeView.BeginUpdate();
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                BdpConnection con = ((TVData)node.Parent.Tag).Connection;
                this.openConnection(con);
                ISQLMetaData metaData = con.GetMetaData();
                DataTable synonyms = metaData.GetTables("", TableType.Synonyms);
                node.Nodes.Clear();
                String shownName;
                foreach (DataRow row in synonyms.Rows)
                {
                    shownName = getShownName(metaData, row["SchemaName"].ToString(), row["TableName"].ToString());
                    TreeNode synNode = node.Nodes.Add(shownName);
                    synNode.ImageIndex = 6;
                    synNode.SelectedImageIndex = 6;
                    synNode.Tag = new TVData(this.cmTable, TVNodeType.Synonym);
					((TVData)synNode.Tag).Schema = row["SchemaName"].ToString().Trim();
					((TVData)synNode.Tag).Name = row["TableName"].ToString().Trim();
                    synNode.Nodes.Add("syncolumn"); // makes the expand button show up
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                this.treeView.EndUpdate();
            }
        }
        /// <summary>
        /// Adds an untagged Synonyms folder whose contents load through fillSynonyms.
        /// </summary>
        private void fillSyn(TreeNode node)
        {
            this.treeView.BeginUpdate();
            try
            {
                TreeNode synonyms = node.Nodes.Add(BdpResources.GetString("Explorer.Control.Synonyms"));
                synonyms.ImageIndex = 6;
                synonyms.SelectedImageIndex = 6;
                synonyms.Nodes.Add("synonyms"); // makes the expand button show up

            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }

        /// <summary>
        /// When MouseDown recorded two or more clicks, the toggle is cancelled and the count reset,
        /// so the double click only opens the object. Otherwise a node with exactly one child is
        /// checked against the marker texts. A node whose single real child has other text is left
        /// as it is.
        /// </summary>
        private void treeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            if (clicks >= 2)
            {
                this.clicks = 0;
                e.Cancel = true;
            }
            else
            {
                TreeNode node = e.Node;

                if (node.Nodes.Count == 1)
                {
                    try
                    {
                        if (node.Nodes[0].Text == "provider")
                        {
                            this.fillConnections(node);
                        }
                        else if (node.Nodes[0].Text == "connection")
                        {
                            this.fillObjectTypes(node);
                        }
                        else if (node.Nodes[0].Text == "tables")
                        {
                            this.fillTables(node, TableType.Tables);
                        }
                        else if (node.Nodes[0].Text == "views")
                        {
                            this.fillTables(node, TableType.Views);
                        }
                        else if (node.Nodes[0].Text == "synonyms")
                        {
                            this.fillSynonyms(node);
                        }
                        else if (node.Nodes[0].Text == "procedures")
                        {
                            this.fillProcs(node, ProcedureType.Procedures);
                        }
                        else if (node.Nodes[0].Text == "functions")
                        {
                            this.fillProcs(node, ProcedureType.Functions);
                        }
                        else if (node.Nodes[0].Text == "indexes")
                        {
                            this.fillIndexes(node);
                        }
                        else if ((node.Nodes[0].Text == "tblcolumn") || (node.Nodes[0].Text == "spcolumn") || (node.Nodes[0].Text == "syncolumn"))
                        {
                            this.fillColumns(node, node.Nodes[0].Text);
                        }
                    }
                    catch (Exception exp)
                    {
                        // The expansion is cancelled on failure, so the node stays collapsed with
                        // its current children, and the message is shown.
                        e.Cancel = true;
                        DEUtils.ShowMessage(exp.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Same double-click guard as BeforeExpand, so a double click on an open node does not
        /// close it.
        /// </summary>
        private void treeView_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            if (this.clicks >= 2)
            {
                this.clicks = 0;
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Tables, views and synonyms open their data, and procedures open the procedure editor.
        /// Other node types and untagged nodes do nothing.
        /// </summary>
        private void OnDoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (treeView.SelectedNode.Tag != null)
                {
                    TVNodeType nodeType = ((TVData) treeView.SelectedNode.Tag).DataType;
                    if ((nodeType == TVNodeType.Table) || (nodeType == TVNodeType.View) || (nodeType == TVNodeType.Synonym))
                    {
                        showData();
                    }
                    else if (nodeType == TVNodeType.Procedure)
                    {
                        showStoredProcedure();
                    }
                }
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// e.Clicks is 2 on the second press of a double click. That value makes the expand or
        /// collapse that follows be cancelled, until MouseUp resets it.
        /// </summary>
        private void treeView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                this.clicks = e.Clicks;
            }
        }

        /// <summary>
        /// Drag handling is left entirely to impl.
        /// </summary>
        private void treeView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            impl.DragDrop(sender, e);
        }

        /// <summary>
        /// Opens only a connection that is not already open. The cursor is restored even when Open
        /// throws, and the exception still reaches the caller.
        /// </summary>
        private void openConnection(BdpConnection conn)
        {
            // Attempt to open for the first time.
            if (conn.State != ConnectionState.Open)
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    conn.Open();
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Besides closing an open connection, it updates the Close menu item: disabled after
        /// closing, enabled when the connection was not open.
        /// </summary>
        private void closeConnection(BdpConnection conn)
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
                miConnectionClose.Enabled = false;
             }
            else
                miConnectionClose.Enabled = true;
        }

        /// <summary>
        /// Ignored while InProperUpdate is set. Otherwise the whole tree is rebuilt, non-custom
        /// root first and then Dbx root, so every expanded node is collapsed. Connections are built
        /// again when a provider is next expanded.
        /// </summary>
        private void connectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (InProperUpdate)
                return;

            this.treeView.BeginUpdate();
            try
            {
                this.fillCustomProvider();
                this.fillProviders();
            }
            finally
            {
                this.treeView.EndUpdate();
            }
        }
        /// <summary>
        /// Acts only when the table's connection is already open. Otherwise confirming does
        /// nothing. After the drop, the Tables folder is refilled and the open tabs for the table
        /// are closed.
        /// </summary>
        private void miTableDrop_Click(object sender, EventArgs e)
        {
            BdpConnection con = ((TVData) this.treeView.SelectedNode.Parent.Parent.Tag).Connection;
            // tableName is the node text, which may be delimited; tagName further down is the
            // tag's Name. The drop uses the node text.
            String tableName = this.treeView.SelectedNode.Text;
            if (DEUtils.ShowYesNo(String.Format(BdpResources.GetString("Explorer.Control.ConfirmDropTable"), this.treeView.SelectedNode.Text)) == DialogResult.Yes)
            {
                try
                {
                    if ((con != null) && (con.State == ConnectionState.Open))
                    {
                        ISQLMetaData metaData = con.GetMetaData();
                        ISQLSchemaCreate dropper = metaData.GetSchemaCreate();
                        String tableSchema = ((TVData) this.treeView.SelectedNode.Tag).Schema;
                        String tagName = ((TVData) this.treeView.SelectedNode.Tag).Name;
                        if (dropper != null)
                        {
                            dropper.DropObject(ObjectType.Table, tableName, "");
                        }
                        // The position is taken before the refill. Dropping the fourth table
                        // (index 3) selects index 2 in the new list, the table that was before it.
                        // Dropping the first table sets no selection.
                        int index = this.treeView.SelectedNode.Index;
                        TreeNode tablesNode = this.treeView.SelectedNode.Parent;
                        this.fillTables(tablesNode, TableType.Tables);
                        if (index > 0)
                        {
                            this.treeView.SelectedNode = tablesNode.Nodes[index - 1];
                        }

                        if (this.events == null)
                             events = impl.GetDataExplorerEvents();
                        if (events != null)
                        {
                            // With quoting on, the tab name is rebuilt from schema and tag name.
                            // Otherwise the node text is used. Tabs under the tag name are closed
                            // as well, covering both ways a tab may have been named.
                            if (this.quoteObjects(con))
                                events.CloseOpenTabs(this.getShownName(metaData, tableSchema, tagName));
                            else
                                events.CloseOpenTabs(tableName);
                            events.CloseOpenTabs(tagName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    DEUtils.ShowMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// The selected node is the Tables folder, so its parent is the connection. An empty table
        /// name asks the designer for a new table. The caption ends with the connection's name.
        /// </summary>
        private void miTableNew_Click(object sender, EventArgs e)
        {
            try
            {
                BdpConnection conn = ((TVData) this.treeView.SelectedNode.Parent.Tag).Connection;
                this.openConnection(conn);
                String createTitle = BdpResources.GetString("Explorer.Control.TableDesign") + this.treeView.SelectedNode.Parent.Text;
                this.launchTableDesigner(conn, createTitle, "");
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// The selected node is a table under the Tables folder. The tag's Name, which is the shown
        /// name, is passed as the table to edit.
        /// </summary>
        private void editTable()
        {
            try
            {
                BdpConnection con = ((TVData) this.treeView.SelectedNode.Parent.Parent.Tag).Connection;
                ISQLMetaData metaData = con.GetMetaData();
                String schemaName = ((TVData) this.treeView.SelectedNode.Tag).Schema;
                String tableName = ((TVData) this.treeView.SelectedNode.Tag).Name;
                this.getShownName(metaData, schemaName, tableName);

                String editTitle = BdpResources.GetString("Explorer.Control.TableDesign") + this.treeView.SelectedNode.Text;
                this.launchTableDesigner(con, editTitle, tableName);
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
        }

        private void miTableModify_Click(object sender, EventArgs e)
        {
            editTable();
        }

        /// <summary>
        /// The selected node is the Tables folder. Its list is replaced by fillTables.
        /// </summary>
        private void OnTableRootRefresh(object sender, EventArgs e)
        {
            this.fillTables(this.treeView.SelectedNode, TableType.Tables);
        }

        /// <summary>
        /// Does nothing when the connection is null. The designer receives the caption, and the
        /// table name, which is empty for a new table.
        /// </summary>
        private void launchTableDesigner(BdpConnection con, String caption, String tableName)
        {
            if (events == null)
                events = impl.GetDataExplorerEvents();
            if (con != null)
            {
                con.GetMetaData();
                events.ShowTabControl(con, caption, tableName, "", false, TabControlType.TableDesigner);
            }
        }

        private void launchDataMigration(String caption)
        {
            if (events == null)
                events = impl.GetDataExplorerEvents();
            events.ShowTabControl(null, caption, null, "", false, TabControlType.DataMigration);
        }

        /// <summary>
        /// Records the node text and the connection two levels up. Paste reads both later, and the
        /// selected table's connection at paste time becomes the destination.
        /// </summary>
        private void miTableCopy_Click(object sender, EventArgs e)
        {
            CopiedTableName = this.treeView.SelectedNode.Text;
            connCopyTable = ((TVData) this.treeView.SelectedNode.Parent.Parent.Tag).Connection;
            menuItemCopy.Enabled = false;
            menuItemPaste.Enabled = true;
        }

		private void menuItemCopy_Click(object sender, System.EventArgs e)
		{
			this.miTableCopy_Click(sender,e);	
		}
        private void menuItemPaste_Click(object sender, System.EventArgs e)
        {
              miTablePaste();
            }
        /// <summary>
        /// The destination is the grandparent of the selected table, which is its connection. The
        /// source is read with TableDirect by the copied name on the source connection. An empty
        /// name pastes nothing. Menu states are reset whether or not the copy succeeded.
        /// </summary>
        private void miTablePaste()
        {
            // The name is asked for first, so cancelling returns before any connection or menu
            // state is touched.
            String destinationTable = promptForTableName();
            if (destinationTable.Length == 0)
                return;
            BdpConnection conDest = ((TVData) this.treeView.SelectedNode.Parent.Parent.Tag).Connection;
            try
            {
                BdpCommand command = new BdpCommand();
                command.CommandType = CommandType.TableDirect;
                command.CommandText = CopiedTableName;
                command.Connection = connCopyTable;
                BdpCopyTable table = new BdpCopyTable();
                table.SourceCommand = command;
                table.DestinationTable = destinationTable;
                table.Destination = conDest;
                table.Copy();
            }
            catch (Exception ex)
            {
                DEUtils.ShowMessage(ex.Message);
            }
            // Runs after both success and a shown error, so Copy is always available again after a
            // paste attempt.
            menuItemPaste.Enabled = false;
            menuItemCopy.Enabled = true;
        }
        /// <summary>
        /// Promps the user for a valid table name.
        /// </summary>
        /// <returns>The table name</returns>
        private String promptForTableName()
        {
            // The same dialog is shown again until it is cancelled, which yields an empty name, or
            // returns a name whose first character is a letter. For example, "1abc" shows the
            // invalid-name message and the dialog again.
            String name = "";
            NewTableNameDlg dlg = new NewTableNameDlg();
            do
            {
                name = (dlg.ShowDialog(this) == DialogResult.OK) ? dlg.GetName() : "";
                if (name.Length > 0 && !System.Char.IsLetter(name[0]))
                    DEUtils.ShowMessage(BdpResources.GetString("Explorer.TableNameInvalid"));
            }
            while (name.Length > 0 && !System.Char.IsLetter(name[0]));
            dlg.Dispose();
            return name;
        }

        /// <summary>
        /// Returns null when the metadata offers no schema-create object. Otherwise it returns the
        /// DDL that object produces for the table and schema table.
        /// </summary>
        private String[] getDDLText(BdpConnection con, String tableName, DataTable schema)
        {
            String[] groups = null;
            ISQLMetaData metaData = con.GetMetaData();
            ISQLSchemaCreate creator = metaData.GetSchemaCreate();
            if (creator != null)
            {
                groups = creator.GetDDL(ObjectType.Table, tableName, "", schema);
            }
            return groups;

        }

        /*Makes sure that the provider and connection are associated and that the connection is open.  
        * Returns the connection or null if not open.
        */
        private BdpConnection findProviderAndConnection(TreeNode node, out Boolean opened)
        {
            // opened is true only when the connection was already open before this call.
            opened = false;
            // The search starts at the node's parent and moves up until that parent's TVData holds
            // a connection. For a column, the column's node stops below the table's connection
            // node. A connection node itself has no such ancestor, so selecting a connection
            // yields null.
            while ((node.Parent != null) && ((node.Parent.Tag is TVData) == false || ((TVData) node.Parent.Tag).Connection == null))
                node = node.Parent;
            BdpConnection connection = null;
            if (node.Parent != null)
            {
                connection = ((TVData) node.Parent.Tag).Connection;
                opened = connection.State == ConnectionState.Open;
                if (!opened)
                {
                    try
                    {
                        // A connection that fails to open yields null, with opened false.
                        connection.Open();
                    }
                    catch
                    {
                        opened = false;
                        connection = null;
                    }
                }
            }
            return connection;
        }
        /// <summary>
        /// Determines if this tree belongs to custom provider
        /// Covers the case where a native connection is created under DBX provider
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private Boolean IsCustomProvider(TreeNode node)
        {
            // Walks up to the first provider node of either kind and returns true only for a Dbx
            // provider. A node with no provider ancestor, such as a root, gives false.
            Boolean custom = false;
            TreeNode tn = node;            
            while (tn != null)
            {
                TVData tagdata = (TVData)tn.Tag;
                if ((tagdata != null) && ((tagdata.DataType == TVNodeType.DbxProviderRoot) || (tagdata.DataType == TVNodeType.ProviderRoot)))
                {
                    custom = (tagdata.DataType == TVNodeType.DbxProviderRoot);
                    tn = null;
                }
                else
                {
                    tn = tn.Parent;
                }
            }
            return custom;
        }

        /// <summary>
        /// True when an ancestor connection can be opened and its metadata provides a schema-create
        /// object. A connection opened just for this check is closed again, so each selection may
        /// open and close one.
        /// </summary>
        private Boolean findProviderAndConnection(TreeNode node)
        {
            Boolean opened = false;
            BdpConnection connection = findProviderAndConnection(node,out opened);
            Boolean found = connection != null;
            if (found)
            {
                try
                {
                    ISQLMetaData metaData = connection.GetMetaData();
                    if (metaData != null)
                    {
                        found = metaData.GetSchemaCreate() != null;
                    }
                }
                finally
                {
                    if(!opened)
                        connection.Close();
                }

            }
            return found;
        }
       
        /// <summary>
        /// Runs on every selection and recomputes menu enablement from the new node. Untagged nodes
        /// keep the previous states. Paste also needs a recorded copy. Data Migration is enabled
        /// only on non-custom provider nodes, and Add Connection is always re-enabled. The events
        /// object is then told about the new selection.
        /// </summary>
        private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            try
            {
                if (treeView.SelectedNode.Tag != null)
                {
                    BdpConnection conn = ((TVData) treeView.SelectedNode.Tag).Connection;
                    miConnectionClose.Enabled = (conn != null) && (conn.State == ConnectionState.Open);
                    Boolean found = findProviderAndConnection(treeView.SelectedNode);
                    menuItemCopy.Enabled = found;
                    menuItemPaste.Enabled = found && (CopiedTableName != "" && connCopyTable != null);
                    menuItemNewTable.Enabled = found;
                    menuItem3.Enabled = found;
                    menuItem4.Enabled = found;
                    miRootDataMigrate.Enabled = ((TVData) treeView.SelectedNode.Tag).DataType == TVNodeType.ProviderRoot;
                }

                miRootAddNewConnection.Enabled = true;

                if (this.events == null)
                    this.events = this.impl.GetDataExplorerEvents();
                events.NewSelection();
            }
            catch (Exception exp )
            {
                DEUtils.ShowMessage(exp.Message);
            }
        }

        /// <summary>
        /// Lets the host refresh the Close item after a connection changes state outside this
        /// control. A node must be selected.
        /// </summary>
        public void UpdateContextMenu()
        {
            cmConnection_Popup(null,null);
        }
        /// <summary>
        /// True resets numbering to zero. False resets it only when the count is exactly 1, so the
        /// next window is numbered 1 again. A count of 3 stays at 3.
        /// </summary>
        public void ResetSQLWCount(Boolean bCloseAll)
        {
            if (bCloseAll)
            {
                DataExplorerControl.sqlNum = 0;
            }
            else
            {
                if (DataExplorerControl.sqlNum == 1)
                    DataExplorerControl.sqlNum = 0;
            }
        }

        private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // The && binds first: the non-custom root is re-expanded only after a user collapse,
            // while the Dbx root is re-expanded after any collapse. Both roots therefore stay
            // open.
            if (((e.Action == TreeViewAction.Collapse) && (e.Node.Text == BdpResources.GetString("Explorer.Control.BdpProviders"))) || (e.Node.Text == BdpResources.GetString("Explorer.Control.DbxProviders")))
            {
                e.Node.Expand();
            }
        }
    }
}
