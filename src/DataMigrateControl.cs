/*
 * Copies tables from one stored connection to another and shows a running trace of the copy in a
 * read-only grid. The source and destination combo boxes both list the connection names of each
 * provider; choosing one stores that connection's string and options and fills the matching table
 * list through PopulateTable. For each source table selected, the upload handler runs a
 * BdpCopyTable on a worker thread while the UI thread polls the shared finished flag, steps the
 * progress bar and mirrors new trace rows into the results dataset through CopyAndShowRow.
 * CopyTable and finished are the state shared between the two threads, and RowIndex numbers result
 * rows across uploads until the grid is cleared. A context menu on the grid saves the results as
 * XML or clears them.
 */
namespace Elrevia.Data.Explorer
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using Elrevia.Data.Common;
    using Elrevia.Data.Design;
    using Elrevia.Data.Provider;
    using Elrevia.Data.Schema;

    /// <summary>
    /// Exposed to COM under a fixed Guid, with no generated class interface.
    /// </summary>
    [Guid("0877B406-205C-3A54-A102-0004CA3AD1E3"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class DataMigrateControl : UserControl
    {
        private Splitter splitter1;
        private Panel panelTop;
        private Label SrcLabel;
        private Label DestLabel;
        private ComboBox SrcComboBox;
        private ComboBox DestComboBox;
        private ListBox SrcTableListBox;
        private Button ToDestButton;
        private Button CancelButton;
        private ListBox DestTableListBox;
        private Button UploadButton;
        private DataSet dataMigrationResults1;
        private Panel panelMiddle;
        private DataGrid dataGrid1;
        private ContextMenu contextMenu1;
        private MenuItem Savemenu;
        private MenuItem ClearmenuItem;
        private IContainer components = null;
        private Panel panelBottom;
        private ProgressBar progressBar1;
        /// <summary>
        /// Replaced for each table in UploadButton_Click and read both by the worker thread (Copy)
        /// and by the UI thread (Trace).
        /// </summary>
        private BdpCopyTable CopyTable = null;
        /// <summary>
        /// Set by the worker thread when the copy ends for any reason; polled and then reset to
        /// false by the UI thread before the next table.
        /// </summary>
        private bool finished = false;
        /// <summary>
        /// Running number written into column 0 of each result row; it keeps counting across tables
        /// and uploads until ClearmenuItem_Click resets it.
        /// </summary>
        private int RowIndex = 0;
        /// <summary>
        /// These four are filled by the combo handlers and read by UploadButton_Click and by the
        /// destination refresh after an upload.
        /// </summary>
        private string SrcConnStr = "";
        private string SrcConnOpts = "";
        private string DestConnStr = "";
        private string DestConnOpts = "";

        public DataMigrateControl()
        {
            // InitNames runs after the controls exist, because selecting index 0 in each combo
            // fires its handler, which lists tables.
            this.InitializeComponent();
            this.InitNames();
            // The dataset is empty after InitializeComponent, so this trace table becomes
            // Tables[0], the index CopyAndShowRow and ClearmenuItem_Click use.
            DataTable migrationTrace = BdpMetaDataHelper.GetDataMigrationTrace();
            migrationTrace.TableName = "DataMigrationTrace";
            this.dataMigrationResults1.Tables.Add(migrationTrace);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Most properties come from the resource file. The code sets the source list to
        /// MultiExtended and the destination list to MultiSimple selection, makes the grid
        /// read-only with sorting off, and attaches the save/clear context menu.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(DataMigrateControl));
            this.panelTop = new System.Windows.Forms.Panel();
            this.DestTableListBox = new System.Windows.Forms.ListBox();
            this.SrcTableListBox = new System.Windows.Forms.ListBox();
            this.DestComboBox = new System.Windows.Forms.ComboBox();
            this.DestLabel = new System.Windows.Forms.Label();
            this.SrcComboBox = new System.Windows.Forms.ComboBox();
            this.SrcLabel = new System.Windows.Forms.Label();
            this.ToDestButton = new System.Windows.Forms.Button();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.Savemenu = new System.Windows.Forms.MenuItem();
            this.ClearmenuItem = new System.Windows.Forms.MenuItem();
            this.dataMigrationResults1 = new System.Data.DataSet();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.CancelButton = new System.Windows.Forms.Button();
            this.UploadButton = new System.Windows.Forms.Button();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.dataGrid1 = new System.Windows.Forms.DataGrid();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataMigrationResults1)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.panelMiddle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
            this.SuspendLayout();
            this.panelTop.AccessibleDescription = manager.GetString("panelTop.AccessibleDescription");
            this.panelTop.AccessibleName = manager.GetString("panelTop.AccessibleName");
            this.panelTop.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("panelTop.Anchor")));
            this.panelTop.AutoScroll = ((bool)(manager.GetObject("panelTop.AutoScroll")));
            this.panelTop.AutoScrollMargin = ((System.Drawing.Size)(manager.GetObject("panelTop.AutoScrollMargin")));
            this.panelTop.AutoScrollMinSize = ((System.Drawing.Size)(manager.GetObject("panelTop.AutoScrollMinSize")));
            this.panelTop.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("panelTop.BackgroundImage")));
            this.panelTop.Controls.Add(this.DestTableListBox);
            this.panelTop.Controls.Add(this.SrcTableListBox);
            this.panelTop.Controls.Add(this.DestComboBox);
            this.panelTop.Controls.Add(this.DestLabel);
            this.panelTop.Controls.Add(this.SrcComboBox);
            this.panelTop.Controls.Add(this.SrcLabel);
            this.panelTop.Controls.Add(this.ToDestButton);
            this.panelTop.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("panelTop.Dock")));
            this.panelTop.Enabled = ((bool)(manager.GetObject("panelTop.Enabled")));
            this.panelTop.Font = ((System.Drawing.Font)(manager.GetObject("panelTop.Font")));
            this.panelTop.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("panelTop.ImeMode")));
            this.panelTop.Location = ((System.Drawing.Point)(manager.GetObject("panelTop.Location")));
            this.panelTop.Name = "panelTop";
            this.panelTop.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("panelTop.RightToLeft")));
            this.panelTop.Size = ((System.Drawing.Size)(manager.GetObject("panelTop.Size")));
            this.panelTop.TabIndex = ((int)(manager.GetObject("panelTop.TabIndex")));
            this.panelTop.Text = manager.GetString("panelTop.Text");
            this.panelTop.Visible = ((bool)(manager.GetObject("panelTop.Visible")));
            this.panelTop.Resize += new System.EventHandler(this.panelTop_Resize);
            this.DestTableListBox.AccessibleDescription = manager.GetString("DestTableListBox.AccessibleDescription");
            this.DestTableListBox.AccessibleName = manager.GetString("DestTableListBox.AccessibleName");
            this.DestTableListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("DestTableListBox.Anchor")));
            this.DestTableListBox.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("DestTableListBox.BackgroundImage")));
            this.DestTableListBox.ColumnWidth = ((int)(manager.GetObject("DestTableListBox.ColumnWidth")));
            this.DestTableListBox.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("DestTableListBox.Dock")));
            this.DestTableListBox.Enabled = ((bool)(manager.GetObject("DestTableListBox.Enabled")));
            this.DestTableListBox.Font = ((System.Drawing.Font)(manager.GetObject("DestTableListBox.Font")));
            this.DestTableListBox.HorizontalExtent = ((int)(manager.GetObject("DestTableListBox.HorizontalExtent")));
            this.DestTableListBox.HorizontalScrollbar = ((bool)(manager.GetObject("DestTableListBox.HorizontalScrollbar")));
            this.DestTableListBox.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("DestTableListBox.ImeMode")));
            this.DestTableListBox.IntegralHeight = ((bool)(manager.GetObject("DestTableListBox.IntegralHeight")));
            this.DestTableListBox.ItemHeight = ((int)(manager.GetObject("DestTableListBox.ItemHeight")));
            this.DestTableListBox.Location = ((System.Drawing.Point)(manager.GetObject("DestTableListBox.Location")));
            this.DestTableListBox.Name = "DestTableListBox";
            this.DestTableListBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("DestTableListBox.RightToLeft")));
            this.DestTableListBox.ScrollAlwaysVisible = ((bool)(manager.GetObject("DestTableListBox.ScrollAlwaysVisible")));
            this.DestTableListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.DestTableListBox.Size = ((System.Drawing.Size)(manager.GetObject("DestTableListBox.Size")));
            this.DestTableListBox.TabIndex = ((int)(manager.GetObject("DestTableListBox.TabIndex")));
            this.DestTableListBox.Visible = ((bool)(manager.GetObject("DestTableListBox.Visible")));
            this.SrcTableListBox.AccessibleDescription = manager.GetString("SrcTableListBox.AccessibleDescription");
            this.SrcTableListBox.AccessibleName = manager.GetString("SrcTableListBox.AccessibleName");
            this.SrcTableListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("SrcTableListBox.Anchor")));
            this.SrcTableListBox.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("SrcTableListBox.BackgroundImage")));
            this.SrcTableListBox.ColumnWidth = ((int)(manager.GetObject("SrcTableListBox.ColumnWidth")));
            this.SrcTableListBox.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("SrcTableListBox.Dock")));
            this.SrcTableListBox.Enabled = ((bool)(manager.GetObject("SrcTableListBox.Enabled")));
            this.SrcTableListBox.Font = ((System.Drawing.Font)(manager.GetObject("SrcTableListBox.Font")));
            this.SrcTableListBox.HorizontalExtent = ((int)(manager.GetObject("SrcTableListBox.HorizontalExtent")));
            this.SrcTableListBox.HorizontalScrollbar = ((bool)(manager.GetObject("SrcTableListBox.HorizontalScrollbar")));
            this.SrcTableListBox.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("SrcTableListBox.ImeMode")));
            this.SrcTableListBox.IntegralHeight = ((bool)(manager.GetObject("SrcTableListBox.IntegralHeight")));
            this.SrcTableListBox.ItemHeight = ((int)(manager.GetObject("SrcTableListBox.ItemHeight")));
            this.SrcTableListBox.Location = ((System.Drawing.Point)(manager.GetObject("SrcTableListBox.Location")));
            this.SrcTableListBox.Name = "SrcTableListBox";
            this.SrcTableListBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("SrcTableListBox.RightToLeft")));
            this.SrcTableListBox.ScrollAlwaysVisible = ((bool)(manager.GetObject("SrcTableListBox.ScrollAlwaysVisible")));
            this.SrcTableListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SrcTableListBox.Size = ((System.Drawing.Size)(manager.GetObject("SrcTableListBox.Size")));
            this.SrcTableListBox.TabIndex = ((int)(manager.GetObject("SrcTableListBox.TabIndex")));
            this.SrcTableListBox.Visible = ((bool)(manager.GetObject("SrcTableListBox.Visible")));
            this.DestComboBox.AccessibleDescription = manager.GetString("DestComboBox.AccessibleDescription");
            this.DestComboBox.AccessibleName = manager.GetString("DestComboBox.AccessibleName");
            this.DestComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("DestComboBox.Anchor")));
            this.DestComboBox.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("DestComboBox.BackgroundImage")));
            this.DestComboBox.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("DestComboBox.Dock")));
            this.DestComboBox.Enabled = ((bool)(manager.GetObject("DestComboBox.Enabled")));
            this.DestComboBox.Font = ((System.Drawing.Font)(manager.GetObject("DestComboBox.Font")));
            this.DestComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("DestComboBox.ImeMode")));
            this.DestComboBox.IntegralHeight = ((bool)(manager.GetObject("DestComboBox.IntegralHeight")));
            this.DestComboBox.ItemHeight = ((int)(manager.GetObject("DestComboBox.ItemHeight")));
            this.DestComboBox.Location = ((System.Drawing.Point)(manager.GetObject("DestComboBox.Location")));
            this.DestComboBox.MaxDropDownItems = ((int)(manager.GetObject("DestComboBox.MaxDropDownItems")));
            this.DestComboBox.MaxLength = ((int)(manager.GetObject("DestComboBox.MaxLength")));
            this.DestComboBox.Name = "DestComboBox";
            this.DestComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("DestComboBox.RightToLeft")));
            this.DestComboBox.Size = ((System.Drawing.Size)(manager.GetObject("DestComboBox.Size")));
            this.DestComboBox.TabIndex = ((int)(manager.GetObject("DestComboBox.TabIndex")));
            this.DestComboBox.Text = manager.GetString("DestComboBox.Text");
            this.DestComboBox.Visible = ((bool)(manager.GetObject("DestComboBox.Visible")));
            this.DestComboBox.SelectedIndexChanged += new System.EventHandler(this.DestComboBox_SelectedIndexChanged);
            this.DestLabel.AccessibleDescription = manager.GetString("DestLabel.AccessibleDescription");
            this.DestLabel.AccessibleName = manager.GetString("DestLabel.AccessibleName");
            this.DestLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("DestLabel.Anchor")));
            this.DestLabel.AutoSize = ((bool)(manager.GetObject("DestLabel.AutoSize")));
            this.DestLabel.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("DestLabel.Dock")));
            this.DestLabel.Enabled = ((bool)(manager.GetObject("DestLabel.Enabled")));
            this.DestLabel.Font = ((System.Drawing.Font)(manager.GetObject("DestLabel.Font")));
            this.DestLabel.Image = ((System.Drawing.Image)(manager.GetObject("DestLabel.Image")));
            this.DestLabel.ImageAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("DestLabel.ImageAlign")));
            this.DestLabel.ImageIndex = ((int)(manager.GetObject("DestLabel.ImageIndex")));
            this.DestLabel.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("DestLabel.ImeMode")));
            this.DestLabel.Location = ((System.Drawing.Point)(manager.GetObject("DestLabel.Location")));
            this.DestLabel.Name = "DestLabel";
            this.DestLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("DestLabel.RightToLeft")));
            this.DestLabel.Size = ((System.Drawing.Size)(manager.GetObject("DestLabel.Size")));
            this.DestLabel.TabIndex = ((int)(manager.GetObject("DestLabel.TabIndex")));
            this.DestLabel.Text = manager.GetString("DestLabel.Text");
            this.DestLabel.TextAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("DestLabel.TextAlign")));
            this.DestLabel.Visible = ((bool)(manager.GetObject("DestLabel.Visible")));
            this.SrcComboBox.AccessibleDescription = manager.GetString("SrcComboBox.AccessibleDescription");
            this.SrcComboBox.AccessibleName = manager.GetString("SrcComboBox.AccessibleName");
            this.SrcComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("SrcComboBox.Anchor")));
            this.SrcComboBox.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("SrcComboBox.BackgroundImage")));
            this.SrcComboBox.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("SrcComboBox.Dock")));
            this.SrcComboBox.Enabled = ((bool)(manager.GetObject("SrcComboBox.Enabled")));
            this.SrcComboBox.Font = ((System.Drawing.Font)(manager.GetObject("SrcComboBox.Font")));
            this.SrcComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("SrcComboBox.ImeMode")));
            this.SrcComboBox.IntegralHeight = ((bool)(manager.GetObject("SrcComboBox.IntegralHeight")));
            this.SrcComboBox.ItemHeight = ((int)(manager.GetObject("SrcComboBox.ItemHeight")));
            this.SrcComboBox.Location = ((System.Drawing.Point)(manager.GetObject("SrcComboBox.Location")));
            this.SrcComboBox.MaxDropDownItems = ((int)(manager.GetObject("SrcComboBox.MaxDropDownItems")));
            this.SrcComboBox.MaxLength = ((int)(manager.GetObject("SrcComboBox.MaxLength")));
            this.SrcComboBox.Name = "SrcComboBox";
            this.SrcComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("SrcComboBox.RightToLeft")));
            this.SrcComboBox.Size = ((System.Drawing.Size)(manager.GetObject("SrcComboBox.Size")));
            this.SrcComboBox.TabIndex = ((int)(manager.GetObject("SrcComboBox.TabIndex")));
            this.SrcComboBox.Text = manager.GetString("SrcComboBox.Text");
            this.SrcComboBox.Visible = ((bool)(manager.GetObject("SrcComboBox.Visible")));
            this.SrcComboBox.SelectedIndexChanged += new System.EventHandler(this.SrcComboBox_SelectedIndexChanged);
            this.SrcLabel.AccessibleDescription = manager.GetString("SrcLabel.AccessibleDescription");
            this.SrcLabel.AccessibleName = manager.GetString("SrcLabel.AccessibleName");
            this.SrcLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("SrcLabel.Anchor")));
            this.SrcLabel.AutoSize = ((bool)(manager.GetObject("SrcLabel.AutoSize")));
            this.SrcLabel.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("SrcLabel.Dock")));
            this.SrcLabel.Enabled = ((bool)(manager.GetObject("SrcLabel.Enabled")));
            this.SrcLabel.Font = ((System.Drawing.Font)(manager.GetObject("SrcLabel.Font")));
            this.SrcLabel.Image = ((System.Drawing.Image)(manager.GetObject("SrcLabel.Image")));
            this.SrcLabel.ImageAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("SrcLabel.ImageAlign")));
            this.SrcLabel.ImageIndex = ((int)(manager.GetObject("SrcLabel.ImageIndex")));
            this.SrcLabel.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("SrcLabel.ImeMode")));
            this.SrcLabel.Location = ((System.Drawing.Point)(manager.GetObject("SrcLabel.Location")));
            this.SrcLabel.Name = "SrcLabel";
            this.SrcLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("SrcLabel.RightToLeft")));
            this.SrcLabel.Size = ((System.Drawing.Size)(manager.GetObject("SrcLabel.Size")));
            this.SrcLabel.TabIndex = ((int)(manager.GetObject("SrcLabel.TabIndex")));
            this.SrcLabel.Text = manager.GetString("SrcLabel.Text");
            this.SrcLabel.TextAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("SrcLabel.TextAlign")));
            this.SrcLabel.Visible = ((bool)(manager.GetObject("SrcLabel.Visible")));
            this.ToDestButton.AccessibleDescription = manager.GetString("ToDestButton.AccessibleDescription");
            this.ToDestButton.AccessibleName = manager.GetString("ToDestButton.AccessibleName");
            this.ToDestButton.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("ToDestButton.Anchor")));
            this.ToDestButton.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("ToDestButton.BackgroundImage")));
            this.ToDestButton.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("ToDestButton.Dock")));
            this.ToDestButton.Enabled = ((bool)(manager.GetObject("ToDestButton.Enabled")));
            this.ToDestButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(manager.GetObject("ToDestButton.FlatStyle")));
            this.ToDestButton.Font = ((System.Drawing.Font)(manager.GetObject("ToDestButton.Font")));
            this.ToDestButton.Image = ((System.Drawing.Image)(manager.GetObject("ToDestButton.Image")));
            this.ToDestButton.ImageAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("ToDestButton.ImageAlign")));
            this.ToDestButton.ImageIndex = ((int)(manager.GetObject("ToDestButton.ImageIndex")));
            this.ToDestButton.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("ToDestButton.ImeMode")));
            this.ToDestButton.Location = ((System.Drawing.Point)(manager.GetObject("ToDestButton.Location")));
            this.ToDestButton.Name = "ToDestButton";
            this.ToDestButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("ToDestButton.RightToLeft")));
            this.ToDestButton.Size = ((System.Drawing.Size)(manager.GetObject("ToDestButton.Size")));
            this.ToDestButton.TabIndex = ((int)(manager.GetObject("ToDestButton.TabIndex")));
            this.ToDestButton.Text = manager.GetString("ToDestButton.Text");
            this.ToDestButton.TextAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("ToDestButton.TextAlign")));
            this.ToDestButton.Visible = ((bool)(manager.GetObject("ToDestButton.Visible")));
            this.ToDestButton.Click += new System.EventHandler(this.ToDestButton_Click);
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.Savemenu, this.ClearmenuItem });
            this.contextMenu1.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("contextMenu1.RightToLeft")));
            this.Savemenu.Enabled = ((bool)(manager.GetObject("Savemenu.Enabled")));
            this.Savemenu.Index = 0;
            this.Savemenu.Shortcut = ((System.Windows.Forms.Shortcut)(manager.GetObject("Savemenu.Shortcut")));
            this.Savemenu.ShowShortcut = ((bool)(manager.GetObject("Savemenu.ShowShortcut")));
            this.Savemenu.Text = manager.GetString("Savemenu.Text");
            this.Savemenu.Visible = ((bool)(manager.GetObject("Savemenu.Visible")));
            this.Savemenu.Click += new System.EventHandler(this.SaveMenuItem_Click);
            this.ClearmenuItem.Enabled = ((bool)(manager.GetObject("ClearmenuItem.Enabled")));
            this.ClearmenuItem.Index = 1;
            this.ClearmenuItem.Shortcut = ((System.Windows.Forms.Shortcut)(manager.GetObject("ClearmenuItem.Shortcut")));
            this.ClearmenuItem.ShowShortcut = ((bool)(manager.GetObject("ClearmenuItem.ShowShortcut")));
            this.ClearmenuItem.Text = manager.GetString("ClearmenuItem.Text");
            this.ClearmenuItem.Visible = ((bool)(manager.GetObject("ClearmenuItem.Visible")));
            this.ClearmenuItem.Click += new System.EventHandler(this.ClearmenuItem_Click);
            this.dataMigrationResults1.DataSetName = "DataMigrationResults";
            this.dataMigrationResults1.Locale = new System.Globalization.CultureInfo("en-US");
            this.splitter1.AccessibleDescription = manager.GetString("splitter1.AccessibleDescription");
            this.splitter1.AccessibleName = manager.GetString("splitter1.AccessibleName");
            this.splitter1.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("splitter1.Anchor")));
            this.splitter1.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("splitter1.BackgroundImage")));
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("splitter1.Dock")));
            this.splitter1.Enabled = ((bool)(manager.GetObject("splitter1.Enabled")));
            this.splitter1.Font = ((System.Drawing.Font)(manager.GetObject("splitter1.Font")));
            this.splitter1.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("splitter1.ImeMode")));
            this.splitter1.Location = ((System.Drawing.Point)(manager.GetObject("splitter1.Location")));
            this.splitter1.MinExtra = ((int)(manager.GetObject("splitter1.MinExtra")));
            this.splitter1.MinSize = ((int)(manager.GetObject("splitter1.MinSize")));
            this.splitter1.Name = "splitter1";
            this.splitter1.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("splitter1.RightToLeft")));
            this.splitter1.Size = ((System.Drawing.Size)(manager.GetObject("splitter1.Size")));
            this.splitter1.TabIndex = ((int)(manager.GetObject("splitter1.TabIndex")));
            this.splitter1.TabStop = false;
            this.splitter1.Visible = ((bool)(manager.GetObject("splitter1.Visible")));
            this.panelBottom.AccessibleDescription = manager.GetString("panelBottom.AccessibleDescription");
            this.panelBottom.AccessibleName = manager.GetString("panelBottom.AccessibleName");
            this.panelBottom.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("panelBottom.Anchor")));
            this.panelBottom.AutoScroll = ((bool)(manager.GetObject("panelBottom.AutoScroll")));
            this.panelBottom.AutoScrollMargin = ((System.Drawing.Size)(manager.GetObject("panelBottom.AutoScrollMargin")));
            this.panelBottom.AutoScrollMinSize = ((System.Drawing.Size)(manager.GetObject("panelBottom.AutoScrollMinSize")));
            this.panelBottom.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("panelBottom.BackgroundImage")));
            this.panelBottom.Controls.Add(this.CancelButton);
            this.panelBottom.Controls.Add(this.UploadButton);
            this.panelBottom.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("panelBottom.Dock")));
            this.panelBottom.Enabled = ((bool)(manager.GetObject("panelBottom.Enabled")));
            this.panelBottom.Font = ((System.Drawing.Font)(manager.GetObject("panelBottom.Font")));
            this.panelBottom.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("panelBottom.ImeMode")));
            this.panelBottom.Location = ((System.Drawing.Point)(manager.GetObject("panelBottom.Location")));
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("panelBottom.RightToLeft")));
            this.panelBottom.Size = ((System.Drawing.Size)(manager.GetObject("panelBottom.Size")));
            this.panelBottom.TabIndex = ((int)(manager.GetObject("panelBottom.TabIndex")));
            this.panelBottom.Text = manager.GetString("panelBottom.Text");
            this.panelBottom.Visible = ((bool)(manager.GetObject("panelBottom.Visible")));
            this.CancelButton.AccessibleDescription = manager.GetString("CancelButton.AccessibleDescription");
            this.CancelButton.AccessibleName = manager.GetString("CancelButton.AccessibleName");
            this.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("CancelButton.Anchor")));
            this.CancelButton.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("CancelButton.BackgroundImage")));
            this.CancelButton.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("CancelButton.Dock")));
            this.CancelButton.Enabled = ((bool)(manager.GetObject("CancelButton.Enabled")));
            this.CancelButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(manager.GetObject("CancelButton.FlatStyle")));
            this.CancelButton.Font = ((System.Drawing.Font)(manager.GetObject("CancelButton.Font")));
            this.CancelButton.Image = ((System.Drawing.Image)(manager.GetObject("CancelButton.Image")));
            this.CancelButton.ImageAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("CancelButton.ImageAlign")));
            this.CancelButton.ImageIndex = ((int)(manager.GetObject("CancelButton.ImageIndex")));
            this.CancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("CancelButton.ImeMode")));
            this.CancelButton.Location = ((System.Drawing.Point)(manager.GetObject("CancelButton.Location")));
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("CancelButton.RightToLeft")));
            this.CancelButton.Size = ((System.Drawing.Size)(manager.GetObject("CancelButton.Size")));
            this.CancelButton.TabIndex = ((int)(manager.GetObject("CancelButton.TabIndex")));
            this.CancelButton.Text = manager.GetString("CancelButton.Text");
            this.CancelButton.TextAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("CancelButton.TextAlign")));
            this.CancelButton.Visible = ((bool)(manager.GetObject("CancelButton.Visible")));
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.UploadButton.AccessibleDescription = manager.GetString("UploadButton.AccessibleDescription");
            this.UploadButton.AccessibleName = manager.GetString("UploadButton.AccessibleName");
            this.UploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("UploadButton.Anchor")));
            this.UploadButton.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("UploadButton.BackgroundImage")));
            this.UploadButton.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("UploadButton.Dock")));
            this.UploadButton.Enabled = ((bool)(manager.GetObject("UploadButton.Enabled")));
            this.UploadButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(manager.GetObject("UploadButton.FlatStyle")));
            this.UploadButton.Font = ((System.Drawing.Font)(manager.GetObject("UploadButton.Font")));
            this.UploadButton.Image = ((System.Drawing.Image)(manager.GetObject("UploadButton.Image")));
            this.UploadButton.ImageAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("UploadButton.ImageAlign")));
            this.UploadButton.ImageIndex = ((int)(manager.GetObject("UploadButton.ImageIndex")));
            this.UploadButton.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("UploadButton.ImeMode")));
            this.UploadButton.Location = ((System.Drawing.Point)(manager.GetObject("UploadButton.Location")));
            this.UploadButton.Name = "UploadButton";
            this.UploadButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("UploadButton.RightToLeft")));
            this.UploadButton.Size = ((System.Drawing.Size)(manager.GetObject("UploadButton.Size")));
            this.UploadButton.TabIndex = ((int)(manager.GetObject("UploadButton.TabIndex")));
            this.UploadButton.Text = manager.GetString("UploadButton.Text");
            this.UploadButton.TextAlign = ((System.Drawing.ContentAlignment)(manager.GetObject("UploadButton.TextAlign")));
            this.UploadButton.Visible = ((bool)(manager.GetObject("UploadButton.Visible")));
            this.UploadButton.Click += new System.EventHandler(this.UploadButton_Click);
            this.panelMiddle.AccessibleDescription = manager.GetString("panelMiddle.AccessibleDescription");
            this.panelMiddle.AccessibleName = manager.GetString("panelMiddle.AccessibleName");
            this.panelMiddle.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("panelMiddle.Anchor")));
            this.panelMiddle.AutoScroll = ((bool)(manager.GetObject("panelMiddle.AutoScroll")));
            this.panelMiddle.AutoScrollMargin = ((System.Drawing.Size)(manager.GetObject("panelMiddle.AutoScrollMargin")));
            this.panelMiddle.AutoScrollMinSize = ((System.Drawing.Size)(manager.GetObject("panelMiddle.AutoScrollMinSize")));
            this.panelMiddle.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("panelMiddle.BackgroundImage")));
            this.panelMiddle.Controls.Add(this.progressBar1);
            this.panelMiddle.Controls.Add(this.dataGrid1);
            this.panelMiddle.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("panelMiddle.Dock")));
            this.panelMiddle.Enabled = ((bool)(manager.GetObject("panelMiddle.Enabled")));
            this.panelMiddle.Font = ((System.Drawing.Font)(manager.GetObject("panelMiddle.Font")));
            this.panelMiddle.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("panelMiddle.ImeMode")));
            this.panelMiddle.Location = ((System.Drawing.Point)(manager.GetObject("panelMiddle.Location")));
            this.panelMiddle.Name = "panelMiddle";
            this.panelMiddle.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("panelMiddle.RightToLeft")));
            this.panelMiddle.Size = ((System.Drawing.Size)(manager.GetObject("panelMiddle.Size")));
            this.panelMiddle.TabIndex = ((int)(manager.GetObject("panelMiddle.TabIndex")));
            this.panelMiddle.Text = manager.GetString("panelMiddle.Text");
            this.panelMiddle.Visible = ((bool)(manager.GetObject("panelMiddle.Visible")));
            this.progressBar1.AccessibleDescription = manager.GetString("progressBar1.AccessibleDescription");
            this.progressBar1.AccessibleName = manager.GetString("progressBar1.AccessibleName");
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("progressBar1.Anchor")));
            this.progressBar1.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("progressBar1.BackgroundImage")));
            this.progressBar1.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("progressBar1.Dock")));
            this.progressBar1.Enabled = ((bool)(manager.GetObject("progressBar1.Enabled")));
            this.progressBar1.Font = ((System.Drawing.Font)(manager.GetObject("progressBar1.Font")));
            this.progressBar1.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("progressBar1.ImeMode")));
            this.progressBar1.Location = ((System.Drawing.Point)(manager.GetObject("progressBar1.Location")));
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("progressBar1.RightToLeft")));
            this.progressBar1.Size = ((System.Drawing.Size)(manager.GetObject("progressBar1.Size")));
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = ((int)(manager.GetObject("progressBar1.TabIndex")));
            this.progressBar1.Text = manager.GetString("progressBar1.Text");
            this.progressBar1.Visible = ((bool)(manager.GetObject("progressBar1.Visible")));
            this.dataGrid1.AccessibleDescription = manager.GetString("dataGrid1.AccessibleDescription");
            this.dataGrid1.AccessibleName = manager.GetString("dataGrid1.AccessibleName");
            this.dataGrid1.AllowSorting = false;
            this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(manager.GetObject("dataGrid1.Anchor")));
            this.dataGrid1.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("dataGrid1.BackgroundImage")));
            this.dataGrid1.CaptionFont = ((System.Drawing.Font)(manager.GetObject("dataGrid1.CaptionFont")));
            this.dataGrid1.CaptionText = manager.GetString("dataGrid1.CaptionText");
            this.dataGrid1.CaptionVisible = false;
            this.dataGrid1.ContextMenu = this.contextMenu1;
            this.dataGrid1.DataMember = "";
            this.dataGrid1.Dock = ((System.Windows.Forms.DockStyle)(manager.GetObject("dataGrid1.Dock")));
            this.dataGrid1.Enabled = ((bool)(manager.GetObject("dataGrid1.Enabled")));
            this.dataGrid1.Font = ((System.Drawing.Font)(manager.GetObject("dataGrid1.Font")));
            this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGrid1.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("dataGrid1.ImeMode")));
            this.dataGrid1.Location = ((System.Drawing.Point)(manager.GetObject("dataGrid1.Location")));
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.ReadOnly = true;
            this.dataGrid1.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("dataGrid1.RightToLeft")));
            this.dataGrid1.Size = ((System.Drawing.Size)(manager.GetObject("dataGrid1.Size")));
            this.dataGrid1.TabIndex = ((int)(manager.GetObject("dataGrid1.TabIndex")));
            this.dataGrid1.Visible = ((bool)(manager.GetObject("dataGrid1.Visible")));
            this.dataGrid1.BackColor = System.Drawing.Color.White;
            this.dataGrid1.BackgroundColor = System.Drawing.Color.White;
            this.dataGrid1.PreferredColumnWidth = 100;
            this.AccessibleDescription = manager.GetString("$this.AccessibleDescription");
            this.AccessibleName = manager.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(manager.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(manager.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(manager.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(manager.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.panelMiddle);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelTop);
            this.Enabled = ((bool)(manager.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(manager.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(manager.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(manager.GetObject("$this.Location")));
            this.Name = "DataMigrateControl";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(manager.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(manager.GetObject("$this.Size")));
            this.panelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataMigrationResults1)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.panelMiddle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
            this.ResumeLayout(false);
        }

        private void InitNames()
        {
            try
            {
                // The same names go into both combos, so any connection can serve as source or
                // destination.
                string[] providerNames = BdpConnectionManager.GetProviderNames();
                foreach (string providerName in providerNames)
                {
                    string[] connectionNames = BdpConnectionManager.GetConnectionNames(providerName);
                    DestComboBox.Items.AddRange(connectionNames);
                    SrcComboBox.Items.AddRange(connectionNames);
                }
                if (SrcComboBox.Items.Count > 0)
                {
                    // Setting SelectedIndex raises SelectedIndexChanged, which stores the
                    // connection settings and lists its tables.
                    SrcComboBox.SelectedIndex = 0;
                }
                if (DestComboBox.Items.Count > 0)
                {
                    DestComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception exception)
            {
                // A failure here leaves the combos partly or wholly empty and shows only the
                // message.
                DEUtils.ShowMessage(exception.Message);
            }
        }

        /// <summary>
        /// Lists the tables of one connection into the source list (bSrc true) or the destination
        /// list, clearing that list first. Each name is shown quoted or unquoted according to the
        /// driver's preferQuote property, falling back to the raw TableName when that comes back
        /// blank. The connection is opened and closed within the call.
        /// </summary>
        private void PopulateTable(string sConnStr, string sConnOps, bool bSrc)
        {
            BdpConnection connection = null;
            try
            {
                base.Cursor = Cursors.AppStarting;
                if (bSrc)
                {
                    SrcTableListBox.Items.Clear();
                }
                else
                {
                    DestTableListBox.Items.Clear();
                }
                connection = new BdpConnection(sConnStr);
                connection.ConnectionOptions = sConnOps;
                try
                {
                    // An open failure is silent: the list stays cleared and only the cursor is
                    // restored.
                    connection.Open();
                }
                catch (Exception)
                {
                    base.Cursor = Cursors.Default;
                    return;
                }
                ISQLMetaData metaData = connection.GetMetaData();
                if ((connection != null) && (metaData != null))
                {
                    // The empty first argument asks for tables with no name filter.
                    DataTable tables = metaData.GetTables("", TableType.Tables);
                    if (tables != null)
                    {
                        foreach (DataRow row in tables.Rows)
                        {
                            object tableName = row["TableName"];
                            object schemaName = row["SchemaName"];
                            // The schema is set from the row, or cleared when the row has none, so the
                            // quoting below uses this row's schema only.
                            if (((schemaName != null) && (schemaName != DBNull.Value)) && (schemaName.ToString() != ""))
                            {
                                metaData.SetProperty(MetaDataProps.blbSchemaName, schemaName);
                            }
                            else
                            {
                                metaData.SetProperty(MetaDataProps.blbSchemaName, "");
                            }
                            metaData.SetProperty(MetaDataProps.blbTableName, tableName);
                            object quotePrefered;
                            metaData.GetProperty(MetaDataProps.blbPreferQuote, out quotePrefered);
                            object quotedName = null;
                            if ((bool)quotePrefered)
                            {
                                metaData.GetProperty(MetaDataProps.blbQuotedTableName, out quotedName);
                            }
                            else
                            {
                                metaData.GetProperty(MetaDataProps.blbUnquotedTableName, out quotedName);
                            }
                            // A null or whitespace-only formatted name keeps the plain TableName
                            // from the row.
                            if ((quotedName != null) && (quotedName.ToString().Trim() != string.Empty))
                            {
                                tableName = quotedName;
                            }
                            if (bSrc)
                            {
                                SrcTableListBox.Items.Add(tableName);
                            }
                            else
                            {
                                DestTableListBox.Items.Add(tableName);
                            }
                        }
                    }
                }
                // Closing here and in the catch means no connection stays open once the method
                // returns.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
                base.Cursor = Cursors.Default;
            }
            catch (Exception exception)
            {
                if ((connection != null) && (connection.State == ConnectionState.Open))
                {
                    connection.Close();
                }
                base.Cursor = Cursors.Default;
                DEUtils.ShowMessage(exception.Message);
            }
        }

        /// <summary>
        /// Stores the chosen connection's string and options for the later upload, then lists that
        /// connection's tables.
        /// </summary>
        private void SrcComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SrcComboBox.SelectedItem != null)
            {
                BdpConnectionString connectionString = BdpConnectionManager.GetConnectionString(SrcComboBox.SelectedItem.ToString());
                SrcConnStr = connectionString.ConnectionString;
                SrcConnOpts = connectionString.ConnectionOptions;
                this.PopulateTable(SrcConnStr, SrcConnOpts, true);
            }
        }

        /// <summary>
        /// Same as the source handler, but fills the destination list and its stored settings.
        /// </summary>
        private void DestComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DestComboBox.SelectedItem != null)
            {
                BdpConnectionString connectionString = BdpConnectionManager.GetConnectionString(DestComboBox.SelectedItem.ToString());
                DestConnStr = connectionString.ConnectionString;
                DestConnOpts = connectionString.ConnectionOptions;
                this.PopulateTable(DestConnStr, DestConnOpts, false);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Disposes the hosting parent, so the control and its siblings go away with it.
            this.Parent.Dispose();
        }

        /// <summary>
        /// Copies the selected source names into the destination list, warning for each name that
        /// is already there. The upload itself reads the source list's selection, not this list.
        /// </summary>
        private void ToDestButton_Click(object sender, EventArgs e)
        {
            if (SrcTableListBox.SelectedItems != null)
            {
                foreach (object table in SrcTableListBox.SelectedItems)
                {
                    // IndexOf compares items with Equals; added items are strings, so a match
                    // relies on the source item comparing equal to its string.
                    if (DestTableListBox.Items.IndexOf(table) != -1)
                    {
                        DEUtils.ShowMessage(string.Format(BdpResources.GetString("DataMigration.TableInDestination"), table.ToString()));
                    }
                    else
                    {
                        DestTableListBox.Items.Add(table.ToString());
                        DestTableListBox.SelectedItem = table;
                    }
                }
            }
        }

        /// <summary>
        /// Worker-thread body for one table. Every path sets finished so the polling loop in
        /// UploadButton_Click ends; a thread abort is not reported, other errors are shown as a
        /// message.
        /// </summary>
        public void ThreadProcCopyTable()
        {
            try
            {
                this.CopyTable.Copy();
                this.finished = true;
            }
            catch (Exception exception)
            {
                if (exception is System.Threading.ThreadAbortException)
                {
                    this.finished = true;
                }
                else
                {
                    this.finished = true;
                    DEUtils.ShowMessage(exception.Message);
                }
            }
        }

        /// <summary>
        /// Mirrors the copier's Trace table into the results table and returns how many trace rows
        /// have been mirrored for the current table. With new rows it appends each one, overwrites
        /// column 0 with the next RowIndex and selects the last row; with none it refreshes the
        /// last shown row from the last trace row. Example: called with 0 while Trace has 3 rows,
        /// it adds rows numbered RowIndex+1 to +3 and returns 3; a later call with 3 while Trace is
        /// still at 3 refreshes the last row and returns 3.
        /// </summary>
        private int CopyAndShowRow(int in_rowIndex)
        {
            int count = this.CopyTable.Trace.Rows.Count;
            if (in_rowIndex < count)
            {
                for (int i = in_rowIndex; i <= (count - 1); i++)
                {
                    DataRow traceRow = this.dataMigrationResults1.Tables[0].NewRow();
                    // Columns are copied by position, so the results table needs at least as many
                    // columns as the trace.
                    for (int k = 0; k < this.CopyTable.Trace.Columns.Count; k++)
                    {
                        traceRow[k] = this.CopyTable.Trace.Rows[i][k];
                    }
                    this.RowIndex++;
                    traceRow[0] = Convert.ToString(this.RowIndex);
                    this.dataMigrationResults1.Tables[0].Rows.Add(traceRow);
                    // The data source is reassigned for each added row so the grid shows the table
                    // and can select the new last row.
                    this.dataGrid1.DataSource = this.dataMigrationResults1;
                    this.dataGrid1.DataMember = this.dataMigrationResults1.Tables[0].TableName;
                    this.dataGrid1.Select(this.dataMigrationResults1.Tables[0].Rows.Count - 1);
                }
                in_rowIndex = count;
            }
            else if (in_rowIndex > 0)
            {
                // Reached when no rows were added; the last trace row may have changed in place,
                // so its values are copied again over the last shown row, keeping the number it
                // already has.
                DataRow row = this.dataMigrationResults1.Tables[0].Rows[this.dataMigrationResults1.Tables[0].Rows.Count - 1];
                for (int j = 0; j < this.CopyTable.Trace.Columns.Count; j++)
                {
                    row[j] = this.CopyTable.Trace.Rows[count - 1][j];
                }
                row[0] = Convert.ToString(this.RowIndex);
                this.dataGrid1.Select(this.dataMigrationResults1.Tables[0].Rows.Count - 1);
            }
            // Returns the input unchanged when nothing was added, including 0 when the trace is
            // still empty.
            return in_rowIndex;
        }

        /// <summary>
        /// Copies each source table selected into the destination connection, one worker thread per
        /// table, while keeping the UI responsive and the trace grid current. One command object is
        /// reused for every table. After all tables, the destination list is reloaded so new tables
        /// appear.
        /// </summary>
        private void UploadButton_Click(object sender, EventArgs e)
        {
            BdpConnection srcConnection = new BdpConnection(SrcConnStr);
            BdpConnection dstConnection = new BdpConnection(DestConnStr);
            BdpCommand srcCmd = new BdpCommand();
            srcConnection.ConnectionOptions = SrcConnOpts;
            dstConnection.ConnectionOptions = DestConnOpts;
            try
            {
                base.Cursor = Cursors.AppStarting;
                this.EnableControls(false);
                srcConnection.Open();
                dstConnection.Open();
                foreach (object table in SrcTableListBox.SelectedItems)
                {
                    this.CopyTable = new BdpCopyTable();
                    srcCmd.Connection = srcConnection;
                    srcCmd.CommandText = table.ToString();
                    srcCmd.CommandType = CommandType.TableDirect;
                    this.CopyTable.SourceCommand = srcCmd;
                    this.CopyTable.Destination = dstConnection;
                    ISQLMetaData dstMetaData = dstConnection.GetMetaData();
                    ISQLMetaData srcMetaData = srcConnection.GetMetaData();
                    // A name with exactly one dot keeps only its second part, so "HR.EMP" becomes
                    // "EMP"; names with no dot or several dots pass through whole. The schema
                    // argument is always empty.
                    string[] nameParts = table.ToString().Split(new char[] { '.' });
                    if (2 == nameParts.Length)
                    {
                        this.CopyTable.DestinationTable = BdpMetaDataHelper.GetQuotedName(srcMetaData, dstMetaData, "", nameParts[1]);
                    }
                    else
                    {
                        this.CopyTable.DestinationTable = BdpMetaDataHelper.GetQuotedName(srcMetaData, dstMetaData, "", table.ToString());
                    }
                    
                    this.progressBar1.Value = 0;
                    // Maximum 10000 with Step 1 makes the bar a busy indicator: it climbs once per
                    // poll and wraps to 0, not a measure of copied rows.
                    this.progressBar1.Maximum = 10000;
                    Thread t = new Thread(new ThreadStart(this.ThreadProcCopyTable));
                    t.Start();
                    // Yields the rest of this time slice so the worker can start before polling
                    // begins.
                    Thread.Sleep(0);
                    int rowIndex = 0;
                    while (false == this.finished)
                    {
                        rowIndex = this.CopyAndShowRow(rowIndex);
                        this.progressBar1.PerformStep();
                        if (this.progressBar1.Value >= this.progressBar1.Maximum)
                        {
                            this.progressBar1.Value = 0;
                        }
                        // Messages are pumped only while the bar is above 1000, so after each wrap
                        // the first 1000 polls run without processing UI events.
                        if (this.progressBar1.Value > 1000)
                        {
                            Application.DoEvents();
                        }
                    }
                    // Reset before the next table, since the same flag serves every worker.
                    this.finished = false;
                    t.Join();
                    // A final pass picks up trace rows written between the last poll and the end
                    // of the copy.
                    this.CopyAndShowRow(rowIndex);
                    this.progressBar1.Value = 0;
                }
                this.PopulateTable(DestConnStr, DestConnOpts, false);
            }
            catch (Exception exception)
            {
                DEUtils.ShowMessage(exception.Message);
            }
            finally
            {
                // Runs on success and failure, including when either Open throws, so both
                // connections close and the controls come back.
                srcConnection.Close();
                dstConnection.Close();
                this.EnableControls(true);
                base.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Cancel and the grid's context menu are left out, so they stay usable during an upload.
        /// </summary>
        private void EnableControls(bool enable)
        {
            SrcComboBox.Enabled = enable;
            DestComboBox.Enabled = enable;
            SrcTableListBox.Enabled = enable;
            DestTableListBox.Enabled = enable;
            ToDestButton.Enabled = enable;
            UploadButton.Enabled = enable;
        }

        private void SaveMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = BdpResources.GetString("DataMigration.TraceFilter");
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Writes the whole dataset, that is the trace table, as XML to the chosen file.
                this.dataMigrationResults1.WriteXml(dialog.FileName);
            }
            dialog.Dispose();
        }

        private void ClearmenuItem_Click(object sender, EventArgs e)
        {
            this.dataMigrationResults1.Tables[0].Rows.Clear();
            this.dataMigrationResults1.AcceptChanges();
            this.dataGrid1.Refresh();
            // Numbering restarts at 1 with the next result row.
            this.RowIndex = 0;
        }

        private void panelTop_Resize(object sender, EventArgs e)
        {
            // Both lists get half the panel width minus the button width plus 4; e.g. a 600-pixel
            // panel and a 40-pixel button give 264. The button sits 4 pixels right of the source
            // list and is centred on its height, and the destination controls start 4 pixels right
            // of the button.
            this.SrcTableListBox.Width = ((this.panelTop.Width / 2) - this.ToDestButton.Width) + 4;
            this.DestTableListBox.Width = this.SrcTableListBox.Width;
            this.SrcComboBox.Width = this.SrcTableListBox.Width;
            this.DestComboBox.Width = this.SrcTableListBox.Width;
            this.SrcLabel.Width = this.SrcTableListBox.Width;
            this.DestLabel.Width = this.SrcTableListBox.Width;
            this.ToDestButton.Left = this.SrcTableListBox.Left + this.SrcTableListBox.Width + 4;
            this.ToDestButton.Top = this.SrcTableListBox.Top + ((this.SrcTableListBox.Height / 2) - (this.ToDestButton.Height / 2));
            this.DestComboBox.Left = this.ToDestButton.Left + this.ToDestButton.Width + 4;
            this.DestLabel.Left = this.DestComboBox.Left;
            this.DestTableListBox.Left = this.DestComboBox.Left;
        }
    }
}
