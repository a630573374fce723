/*
 * Shows a fixed tool-window dialog that asks for a new table name. InitializeComponent builds a
 * label, a text box and OK/Cancel buttons from localized resources. OK and Cancel set the matching
 * DialogResult and answer Enter and Escape. GetName reads the typed name back.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using Elrevia.Data.Common;
using Elrevia.Data.Provider;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("AE83A154-055A-35B4-8D83-24650C816215")]
	public class NewTableNameDlg : Form
	{		
		System.Windows.Forms.Label label1;
		System.Windows.Forms.Button okaybutton;
		System.Windows.Forms.Button cancelbutton;
		System.Windows.Forms.TextBox TabNametextBox;

		System.ComponentModel.Container components = null;

		public NewTableNameDlg()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(NewTableNameDlg));
			this.label1 = new System.Windows.Forms.Label();
			this.okaybutton = new System.Windows.Forms.Button();
			this.cancelbutton = new System.Windows.Forms.Button();
			this.TabNametextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// okaybutton
			// 
			this.okaybutton.AccessibleDescription = resources.GetString("okaybutton.AccessibleDescription");
			this.okaybutton.AccessibleName = resources.GetString("okaybutton.AccessibleName");
			this.okaybutton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("okaybutton.Anchor")));
			this.okaybutton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("okaybutton.BackgroundImage")));
			this.okaybutton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okaybutton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("okaybutton.Dock")));
			this.okaybutton.Enabled = ((bool)(resources.GetObject("okaybutton.Enabled")));
			this.okaybutton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("okaybutton.FlatStyle")));
			this.okaybutton.Font = ((System.Drawing.Font)(resources.GetObject("okaybutton.Font")));
			this.okaybutton.Image = ((System.Drawing.Image)(resources.GetObject("okaybutton.Image")));
			this.okaybutton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("okaybutton.ImageAlign")));
			this.okaybutton.ImageIndex = ((int)(resources.GetObject("okaybutton.ImageIndex")));
			this.okaybutton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("okaybutton.ImeMode")));
			this.okaybutton.Location = ((System.Drawing.Point)(resources.GetObject("okaybutton.Location")));
			this.okaybutton.Name = "okaybutton";
			this.okaybutton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("okaybutton.RightToLeft")));
			this.okaybutton.Size = ((System.Drawing.Size)(resources.GetObject("okaybutton.Size")));
			this.okaybutton.TabIndex = ((int)(resources.GetObject("okaybutton.TabIndex")));
			this.okaybutton.Text = resources.GetString("okaybutton.Text");
			this.okaybutton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("okaybutton.TextAlign")));
			this.okaybutton.Visible = ((bool)(resources.GetObject("okaybutton.Visible")));
			// 
			// cancelbutton
			// 
			this.cancelbutton.AccessibleDescription = resources.GetString("cancelbutton.AccessibleDescription");
			this.cancelbutton.AccessibleName = resources.GetString("cancelbutton.AccessibleName");
			this.cancelbutton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cancelbutton.Anchor")));
			this.cancelbutton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cancelbutton.BackgroundImage")));
			this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelbutton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cancelbutton.Dock")));
			this.cancelbutton.Enabled = ((bool)(resources.GetObject("cancelbutton.Enabled")));
			this.cancelbutton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("cancelbutton.FlatStyle")));
			this.cancelbutton.Font = ((System.Drawing.Font)(resources.GetObject("cancelbutton.Font")));
			this.cancelbutton.Image = ((System.Drawing.Image)(resources.GetObject("cancelbutton.Image")));
			this.cancelbutton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cancelbutton.ImageAlign")));
			this.cancelbutton.ImageIndex = ((int)(resources.GetObject("cancelbutton.ImageIndex")));
			this.cancelbutton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cancelbutton.ImeMode")));
			this.cancelbutton.Location = ((System.Drawing.Point)(resources.GetObject("cancelbutton.Location")));
			this.cancelbutton.Name = "cancelbutton";
			this.cancelbutton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cancelbutton.RightToLeft")));
			this.cancelbutton.Size = ((System.Drawing.Size)(resources.GetObject("cancelbutton.Size")));
			this.cancelbutton.TabIndex = ((int)(resources.GetObject("cancelbutton.TabIndex")));
			this.cancelbutton.Text = resources.GetString("cancelbutton.Text");
			this.cancelbutton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("cancelbutton.TextAlign")));
			this.cancelbutton.Visible = ((bool)(resources.GetObject("cancelbutton.Visible")));
			// 
			// TabNametextBox
			// 
			this.TabNametextBox.AccessibleDescription = resources.GetString("TabNametextBox.AccessibleDescription");
			this.TabNametextBox.AccessibleName = resources.GetString("TabNametextBox.AccessibleName");
			this.TabNametextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TabNametextBox.Anchor")));
			this.TabNametextBox.AutoSize = ((bool)(resources.GetObject("TabNametextBox.AutoSize")));
			this.TabNametextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("TabNametextBox.BackgroundImage")));
			this.TabNametextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TabNametextBox.Dock")));
			this.TabNametextBox.Enabled = ((bool)(resources.GetObject("TabNametextBox.Enabled")));
			this.TabNametextBox.Font = ((System.Drawing.Font)(resources.GetObject("TabNametextBox.Font")));
			this.TabNametextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TabNametextBox.ImeMode")));
			this.TabNametextBox.Location = ((System.Drawing.Point)(resources.GetObject("TabNametextBox.Location")));
			this.TabNametextBox.MaxLength = ((int)(resources.GetObject("TabNametextBox.MaxLength")));
			this.TabNametextBox.Multiline = ((bool)(resources.GetObject("TabNametextBox.Multiline")));
			this.TabNametextBox.Name = "TabNametextBox";
			this.TabNametextBox.PasswordChar = ((char)(resources.GetObject("TabNametextBox.PasswordChar")));
			this.TabNametextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TabNametextBox.RightToLeft")));
			this.TabNametextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("TabNametextBox.ScrollBars")));
			this.TabNametextBox.Size = ((System.Drawing.Size)(resources.GetObject("TabNametextBox.Size")));
			this.TabNametextBox.TabIndex = ((int)(resources.GetObject("TabNametextBox.TabIndex")));
			this.TabNametextBox.Text = resources.GetString("TabNametextBox.Text");
			this.TabNametextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("TabNametextBox.TextAlign")));
			this.TabNametextBox.Visible = ((bool)(resources.GetObject("TabNametextBox.Visible")));
			this.TabNametextBox.WordWrap = ((bool)(resources.GetObject("TabNametextBox.WordWrap")));
			// 
			// NewTableNameDlg
			// 
			this.AcceptButton = this.okaybutton;
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.cancelbutton;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.TabNametextBox);
			this.Controls.Add(this.cancelbutton);
			this.Controls.Add(this.okaybutton);
			this.Controls.Add(this.label1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "NewTableNameDlg";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}

		override protected void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		public string GetName()
		{
			// Trim(' ') strips only space characters, so tabs or line breaks around the name stay
			// in the result.
			return TabNametextBox.Text.Trim(' ');
		}
	}
}
