using System;
using System.Drawing;
using System.Windows.Forms;
using Elrevia.Data.Common;
using Elrevia.Data.Design;

namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// Main window: the explorer on the left, three Parent levels below the form, and the workspace tabs on the right.
	/// </summary>
	public class DataExplore : Form
	{
		private SplitContainer splitContainer;
		private DataExplorerControl explorer;
		private TabControl tabControl;

		public DataExplore()
		{
			this.Text = BdpResources.GetString("Explorer.Caption");
			this.ClientSize = new Size(900, 600);
			this.splitContainer = new SplitContainer();
			this.splitContainer.Dock = DockStyle.Fill;
			this.tabControl = new WorkspaceTabControl();
			this.tabControl.Dock = DockStyle.Fill;
			this.explorer = new DataExplorerControl();
			this.explorer.Dock = DockStyle.Fill;
			this.splitContainer.Panel1.Controls.Add(this.explorer);
			this.splitContainer.Panel2.Controls.Add(this.tabControl);
			this.Controls.Add(this.splitContainer);
			this.splitContainer.SplitterDistance = 280;
			// The explorer listens for ConnectionsChanged, which the load raises; that adds the BDP root.
			BdpConnectionManager.Load();
		}

		public TabControl GetTabControl()
		{
			return this.tabControl;
		}

		/// <summary>
		/// Mono moves the focus to the tab control while a focused page is being disposed, before the selected
		/// index follows; entering then would read a page that is gone. When the removed page was not the last,
		/// Mono keeps the selected index on the page that takes its place but leaves that page hidden.
		/// </summary>
		private class WorkspaceTabControl : TabControl
		{
			protected override void OnEnter(EventArgs e)
			{
				if (this.SelectedIndex < this.TabCount)
					base.OnEnter(e);
			}

			protected override Control.ControlCollection CreateControlsInstance()
			{
				return new PageCollection(this);
			}

			private class PageCollection : TabControl.ControlCollection
			{
				public PageCollection(TabControl owner) : base(owner)
				{
				}

				public override void Remove(Control value)
				{
					base.Remove(value);
					// TabPage hides its own Visible setter, so the control's one is called.
					Control selected = ((TabControl)this.Owner).SelectedTab;
					if (selected != null)
						selected.Visible = true;
				}
			}
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new DataExplore());
		}
	}
}
