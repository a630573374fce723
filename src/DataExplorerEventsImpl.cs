/*
 * Opens and tracks the explorer's tab pages for table data, table design, stored procedures and
 * data migration, inside the tab control of the owning form. ShowTabControl picks one Show method
 * by TabControlType. Each Show method builds a TabPage around a docked viewer control, then adds
 * and selects it. Tabs are matched by their title, built from the prefix and a name. m_pageArray
 * links recorded pages to the object names that CloseOpenTabs and PageNameChanged search for. A
 * context menu on the tab control disposes the selected page.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Elrevia.Data.Common;
using Elrevia.Data.Provider;

namespace Elrevia.Data.Explorer
{
    public class DataExplorerEventsImpl : IDataExplorerEvents, ITableDesignerEvents
    {
		public DataExplorerEventsImpl() : base()
            {}

        public DataExplorerEventsImpl(DataExplorerControl owner) : this()
        {
			// The tab control is taken from the control three parents up. A cast to DataExplore
			// that fails throws InvalidCastException here.
			this.m_tabControl = ((DataExplore) owner.Parent.Parent.Parent).GetTabControl();
			AddContextMenu(m_tabControl);
			m_pageArray = new System.Collections.Hashtable();
        }

		public void ShowTabControl(BdpConnection connection, string tabName, string tableName, string prefix, bool showSQL, TabControlType vtype)
		{
			// A TabControlType not listed below does nothing.
			switch (vtype)
			{
				case TabControlType.TableData:
					ShowTableData(connection, tabName, tableName, prefix, showSQL);
					break;
				case TabControlType.TableDesigner:
					ShowTableDesignerViewer(connection, tabName, prefix, tableName);
					break;
				case TabControlType.StoredProcedure:
					// tabName is not passed on, so the procedure page is titled from prefix and
					// tableName.
					ShowProcedureViewer(connection, prefix, tableName);
					break;
				case TabControlType.DataMigration:
					ShowDataMigration(prefix, tabName);
					break;
			}
		}

		public void NewSelection()
		{
		}


		public void DoDBXDragDrop(string szNodeName, string szParentNodeName,
			string szObjectType, string szParams)
		{
		}

		public void CloseOpenTabs(string ObjectName)
		{
			// Each recorded page whose object name equals ObjectName is disposed. Pages stored
			// with a null name are skipped. Disposing does not change the Hashtable, so the
			// enumeration can go on.
			IDictionaryEnumerator pages = m_pageArray.GetEnumerator();
			while(pages.MoveNext())
			{
                if (pages.Value != null && 
					pages.Value.ToString() == ObjectName)
					((TabPage)(pages.Key)).Dispose();
			}
		}

		/// <summary>
		/// Relabels the page titled PageName that is recorded with an empty object name. The entry
		/// must be removed and the loop left at once, because changing a Hashtable invalidates its
		/// enumerator. It is re-added after the loop.
		/// </summary>
		public void PageNameChanged(string PageName, string ObjectName)
		{
			IDictionaryEnumerator pages = m_pageArray.GetEnumerator();
			object pageKey = null;
			while(pages.MoveNext())
			{
                // Data migration pages hold null and are passed over by the null check. Only an
                // empty name together with a matching title counts.
                if (pages.Value != null && 
					pages.Value.ToString() == "" &&
					((TabPage)pages.Key).Text == PageName)
				{
					pageKey = pages.Key;
					m_pageArray.Remove(pages.Key);
					break;
				}
			}
			// pageKey stays null when nothing matched. Hashtable.Add would throw on a null key.
			if (pageKey != null)
			{
				m_pageArray.Add(pageKey, ObjectName);
			}
		}

		private void miClose_Popup (Object sender, EventArgs e)
		{
			// The Close item is enabled again each time the menu opens.
			m_miClose.Enabled = true;
		}

		public void miClose_Click (Object sender, System.EventArgs e)
		{
			// Nothing happens when there is no tab control or no selected tab.
			if (m_tabControl != null)
			{
				if (m_tabControl.SelectedTab != null)
				{
					m_tabControl.SelectedTab.Dispose();
				}
			}
		}

		private void AddContextMenu(TabControl tabControl)
		{
			m_tabMenu = new System.Windows.Forms.ContextMenu();
			this.m_miClose = new System.Windows.Forms.MenuItem();
			m_tabMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]{this.m_miClose});
			m_tabMenu.Popup += new System.EventHandler(this.miClose_Popup);
			m_miClose.Enabled = true;
			m_miClose.Index = 0;
			m_miClose.Text = BdpResources.GetString("Explorer.TabClose");
			m_miClose.Visible = true;
			m_miClose.Click += new System.EventHandler(this.miClose_Click);
			// Ctrl+F4 reaches the same miClose_Click handler as a menu click.
			m_miClose.Shortcut = Shortcut.CtrlF4;
			tabControl.ContextMenu = m_tabMenu;
		}
		/// <summary>
		/// For example, prefix "conn1" and name "Orders" give "conn1: Orders", while a null or
		/// empty prefix gives just "Orders". TabAlreadyShown compares against these titles.
		/// </summary>
		private string GetPageTitle(string p_prefix, string p_tabName)
		{
			if (p_prefix == null || p_prefix == "")
				return p_tabName;
			else
				return p_prefix + ": " + p_tabName;
		}


        public void ShowTableData(BdpConnection connection, string tabName, string tableName, string prefix, bool bShowSQL)
        {
			string BaseTitle = GetPageTitle(prefix, tabName);

			// Table data never reuses a tab. A page with the same title is removed, forgotten and
			// disposed, and a fresh viewer runs ShowTable again.
			int intShowIndex = this.TabAlreadyShown(BaseTitle);
			if (-1 != intShowIndex)
			{
				// The page is read before RemoveAt so it can still be removed from m_pageArray and
				// disposed.
				TabPage oldTab = this.m_tabControl.TabPages[intShowIndex];
				this.m_tabControl.TabPages.RemoveAt(intShowIndex);
				m_pageArray.Remove(oldTab);
				oldTab.Dispose();
			}

			TabPage newTab = new TabPage(BaseTitle);
			newTab.Dock = DockStyle.Fill;

            TableViewerControl tableViewer = new TableViewerControl();
            tableViewer.Dock = DockStyle.Fill;
            // The table is loaded before the page joins the tab control.
            tableViewer.ShowTable(connection, tableName, bShowSQL);
            newTab.Controls.Add(tableViewer);

            this.m_tabControl.TabPages.Add(newTab);
            this.m_tabControl.SelectedTab = newTab;
			// The key is the page and the value is tableName, which CloseOpenTabs compares
			// against.
			m_pageArray.Add(newTab, tableName);
		}

		public void ShowDataMigration(string prefix, string tabName)
		{
			string BaseTitle = GetPageTitle(prefix, tabName);

			int intShowIndex = this.TabAlreadyShown(BaseTitle);
			// Only one migration page exists per title. A second request selects the existing
			// page.
			if (-1 == intShowIndex)
			{
				TabPage newTab = new TabPage(BaseTitle);
				newTab.Dock = DockStyle.Fill;

				DataMigrateControl dataMigrate = new DataMigrateControl();
				dataMigrate.Dock = DockStyle.Fill;
				newTab.Controls.Add(dataMigrate);

                this.m_tabControl.TabPages.Add(newTab);
                this.m_tabControl.SelectedTab = newTab;
				// Stored with a null object name, so CloseOpenTabs and PageNameChanged never match
				// it.
				m_pageArray.Add(newTab, null);
			}
			else
			{
				this.m_tabControl.SelectedIndex = intShowIndex;
			}
		}

		public void ShowTableDesignerViewer(BdpConnection connection, string tabName, string prefix, string tableName)
		{
			string BaseTitle = GetPageTitle(prefix, tabName);

			int intShowIndex = this.TabAlreadyShown(BaseTitle);
			if (-1 == intShowIndex)
			{
				TabPage newTab = new TabPage(BaseTitle);
				newTab.Dock = DockStyle.Fill;

				// The designer receives this object, which also implements ITableDesignerEvents,
				// along with the new page.
				TableDesignControl tableDesignControl = new TableDesignControl(this);
				tableDesignControl.Dock = DockStyle.Fill;
				tableDesignControl.ShowTableDesign(newTab, connection, tabName, tableName);

				newTab.Controls.Add(tableDesignControl);
                
                this.m_tabControl.TabPages.Add(newTab);
                this.m_tabControl.SelectedTab = newTab;
				m_pageArray.Add(newTab, tableName);
			}
			else
			{
				this.m_tabControl.SelectedIndex = intShowIndex;
			}
		}

		public void ShowProcedureViewer(BdpConnection connection, string prefix, string procedureName)
		{
			string BaseTitle = GetPageTitle(prefix, procedureName);


			int intShowIndex = this.TabAlreadyShown(BaseTitle);
			if (-1 == intShowIndex)
			{
				TabPage newTab = new TabPage(BaseTitle);
				newTab.Dock = DockStyle.Fill;

				// The connection and procedure name go both to the constructor and to
				// ShowProcedure.
				StoredProcControl procControl = new StoredProcControl(connection, procedureName);
				procControl.Dock = DockStyle.Fill;

				procControl.ShowProcedure(newTab, connection, procedureName);
				newTab.Controls.Add(procControl);
                
                // This page is never added to m_pageArray, so CloseOpenTabs and PageNameChanged
                // cannot find it.
                this.m_tabControl.TabPages.Add(newTab);
                this.m_tabControl.SelectedTab = newTab;
			}
			else
			{
				this.m_tabControl.SelectedIndex = intShowIndex;
			}
		}

		/// <summary>
		/// Scans the pages in order and returns the index of the first whose Text equals p_tabName
		/// under an ordinal, case-sensitive comparison. Returns -1 when none matches or the control
		/// has no tabs.
		/// </summary>
		private int TabAlreadyShown(string p_tabName)
		{
			int tabIndex = -1;
			for (int i = 0; i < m_tabControl.TabCount; i++)
			{
				if (m_tabControl.TabPages[i].Text == p_tabName)
				{
					tabIndex = i;
					break;
				}
			}
			return tabIndex;
		}

		private System.Windows.Forms.TabControl		m_tabControl;
		/// <summary>
		/// Maps each TabPage to the object name it shows: tableName, an empty string, or null for
		/// migration pages.
		/// </summary>
		private Hashtable							m_pageArray;
		private System.Windows.Forms.ContextMenu	m_tabMenu;
		private System.Windows.Forms.MenuItem		m_miClose;
	}
}
