/*
 * Declares what the explorer tree and its workspace pages share: the kinds of tab and tree node,
 * plus the callback interfaces through which the explorer opens, closes and drag-drops objects and
 * a table designer reports a page's new name.
 */
using System;
using System.Windows.Forms;
using Elrevia.Data.Provider;

namespace Elrevia.Data.Explorer
{
	public enum TabControlType
	{
		TableData,
		TableDesigner,
		StoredProcedure,
		DataMigration
	}

	public enum TVNodeType
	{
		ProviderRoot,
		DbxProviderRoot,
		Connection,
		TableRoot,
		Table,
		View,
		Synonym,
		Procedure
	}

	/// <summary>
	/// Called as the selection of the column type combo changes: the grid row and the text shown.
	/// </summary>
	public delegate void ComboValueChanged(int row, string text);

	public interface IDataExplorerImpl
	{
		void DragDrop(Object Sender, ItemDragEventArgs Event);
		IDataExplorerEvents GetDataExplorerEvents();
	}

	public interface IDataExplorerEvents
	{
		/// <summary>
		/// The tab name and object names describe the page to show; vtype picks which kind of page
		/// it is.
		/// </summary>
		void ShowTabControl(BdpConnection connection, string tabName, string tableName, string prefix, bool showSQL, TabControlType vtype);
		void NewSelection();
		void DoDBXDragDrop(string szNodeName, string szParentNodeName, string szObjectType, string szParams);
		void CloseOpenTabs(string ObjectName);
	}

	public interface ITableDesignerImpl
	{
		ITableDesignerEvents GetTableDesignerEvents();
	}

	public interface ITableDesignerEvents
	{
		void PageNameChanged(string PageName, string ObjectName);
	}
}
