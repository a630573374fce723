/*
 * Provides two custom DataGrid column styles and a combo box helper. DataGridComboBoxColumn lays a
 * NoKeyUpCombo over the grid's text box while a cell is edited, and writes the chosen text back
 * when the combo loses focus or the grid commits. BooleanGridCheck shows a real CheckBox control
 * in each row's cell, created as the cell is painted. A user click marks a pending change, and the
 * next Commit writes it to the data row. Grid columns 4 and 5 are linked, so checking one can
 * clear or refuse the other.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Elrevia.Data.Common;

namespace Elrevia.Data.Explorer
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("9889BB67-22A6-3962-85F9-AFDCEF26A5D0")]
	public class DataGridComboBoxColumn : DataGridTextBoxColumn
	{
		internal NoKeyUpCombo			m_Combo;
		CurrencyManager			m_CurrencyManager;
		int						m_Row;
		/// <summary>
		/// Set only by a committed combo selection and cleared by whichever of OnComboLeave or
		/// Commit stores the value first, so each change is written once.
		/// </summary>
		bool					m_Changed;
		/// <summary>
		/// Called with row and text on every selected-index change, including changes that are
		/// never committed.
		/// </summary>
		ComboValueChanged		m_ValueChanging;

		public DataGridComboBoxColumn( ComboValueChanged valueChanging )
		{
			m_ValueChanging = valueChanging;
			m_Combo = new NoKeyUpCombo();
			m_Combo.Leave += new System.EventHandler(this.OnComboLeave );
			m_Combo.SelectedIndexChanged += new System.EventHandler(this.OnCboChanged );
			m_Combo.SelectionChangeCommitted += new System.EventHandler(this.OnCboSelectionChangeCommitted);
		}
		void OnCboSelectionChangeCommitted(object sender, System.EventArgs e)
		{			
			m_Changed = true;
			// Marks the cell as being edited so the grid later calls Commit for it.
			base.ColumnStartedEditing( (Control)sender );			
		}
		void OnCboChanged( object sender, System.EventArgs e )
		{			
			m_ValueChanging( m_Row, m_Combo.Text );
		}

		void OnComboLeave( object sender, System.EventArgs e )
		{
			if ( m_Changed )
			{
				SetColumnValueAtRow( m_CurrencyManager, m_Row, m_Combo.Text );
				m_Changed = false;
				Invalidate();
			}
						
			m_Combo.Hide();
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			m_Row = rowNum;
			m_CurrencyManager = source;
			// Lays the combo exactly over the grid's edit box, at the box's width but with the
			// combo's own height.
			m_Combo.Parent = TextBox.Parent;
			m_Combo.Location = TextBox.Location;
			m_Combo.Size     = new Size( TextBox.Size.Width, m_Combo.Size.Height );
			// The handler is detached while the cell's current text is loaded, so loading it does
			// not reach m_ValueChanging as a user change.
			m_Combo.SelectedIndexChanged -= new System.EventHandler(this.OnCboChanged );
			m_Combo.Text = TextBox.Text;
			m_Combo.SelectedIndexChanged += new System.EventHandler(this.OnCboChanged );
			TextBox.Visible = false;
			m_Combo.Visible = true;
			m_Combo.BringToFront();
			m_Combo.Focus();
		}
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if ( m_Changed )
			{
				m_Changed = false;
				SetColumnValueAtRow( dataSource, rowNum, m_Combo.Text );
			}
			// Always reports success, whether or not a value was written.
			return true;
		}		
	}

	internal class NoKeyUpCombo : ComboBox 
	{
		protected override void WndProc(ref Message m)
		{
			// Ignore the Up key messages
			if (m.Msg == 0x0101)
				return;
			// message passed on 
		
			base.WndProc(ref m);
		}
	}

	internal class BooleanGridCheck : DataGridColumnStyle
	{

		DataGrid			m_DataGrid;
		bool				m_AllowChanges;
		bool				m_eventHookup;
		/// <summary>
		/// True while Commit turns a box back, so the resulting CheckStateChanged is not taken as a
		/// new user change.
		/// </summary>
		bool				m_synching = false;
		/// <summary>
		/// Serves both as this column's grid index in DataGridCell and as the switch for the column
		/// 4 and 5 rules.
		/// </summary>
		int					m_checkType = -1;
		/// <summary>
		/// Holds one CheckBox per view row, indexed by row position; boxes are added only at the
		/// end, in getCheckBox.
		/// </summary>
		ArrayList			m_checks = new ArrayList();
											

		public BooleanGridCheck( int column )
		{
			m_checkType = column;
		}
		protected override void Abort(int rowNum)
		{
			m_AllowChanges = false;
			Invalidate();
		}
		/// <summary>
		/// Writes the check state only after OnCheckChanged has set m_AllowChanges; a failed write
		/// turns the box back, rolls back through Abort and reports failure.
		/// </summary>
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			CheckBox c = getCheckBox(rowNum);
									
			if ( m_AllowChanges == false )
				return true;

			m_AllowChanges = false;

			try
			{
				SetColumnValueAtRow( dataSource, rowNum, c.Checked );
			}
			catch(Exception)
			{
				m_synching = true;
				// Setting Checked raises CheckStateChanged, and m_synching keeps OnCheckChanged
				// from flagging it.
				c.Checked = !c.Checked;
				m_synching = false;
				Abort(rowNum);
				return false;
			}
			DataGridTableStyle.DataGrid.Invalidate(c.Bounds);		
			return true;
		}

		/// <summary>
		/// Left empty because the check boxes take mouse input themselves, so there is no edit
		/// control to show.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
		}
		protected override Size GetPreferredSize(Graphics g, object value)
		{
			return new Size(10,10);
		}
		protected override int GetMinimumHeight()
		{
			return 10;
		}
		protected override int GetPreferredHeight(Graphics g, object value)
		{
			return 10;
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum)
		{
			Paint (g, bounds, source, rowNum, false);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight)
		{
			Paint(g, bounds, source, rowNum, Brushes.White, Brushes.Blue, alignToRight);
		}


		public void removeCheckBox( int rowNum )
		{
			if ( rowNum < m_checks.Count )
			{
				CheckBox cb = (CheckBox)m_checks[rowNum];
				if ( cb != null )
				{
					m_checks.RemoveAt(rowNum);
					cb.Dispose();				
				}

			}
		}
		public CheckBox getCheckBox( int rowNum )
		{
			CheckBox c = null;
			// A missing box is created and appended, so m_checks grows as rows are first painted.
			if ( rowNum >= m_checks.Count )
			{
				c = new CheckBox();
				c.ThreeState = false;								
				
				// on reopen of the Data area needed for columns
				DataRow dr = null;
				// Rows past the end of the view, and deleted rows, have no data. In that case
				// column 4 starts checked and other columns start cleared. Otherwise the box
				// copies the row's MappingName value.
				if ( rowNum < ((DataSet)m_DataGrid.DataSource).Tables[0].DefaultView.Count )
					dr = ((DataSet)m_DataGrid.DataSource).Tables[0].DefaultView[rowNum].Row;
								
				if ( dr != null && dr.RowState == DataRowState.Deleted )
					dr = null;

				if ( dr == null )
				{
					if ( m_checkType == 4 ) // "needed" column
						c.Checked = true;
				}else if ( Convert.ToBoolean(dr[ this.MappingName ]) == true )
				{
					c.Checked = true;
				}
				if ( this.ReadOnly )
					c.Enabled = false;
							
				// Hooked only after the starting state is set, so that setting it does not
				// register as a user change.
				c.CheckStateChanged+=new System.EventHandler(this.OnCheckChanged);
				// As a child of the grid, the box draws itself over the cell.
				c.Parent = m_DataGrid;
				c.Visible = true;				
				m_checks.Add(c);
				return c;
			}
			else
				return (CheckBox)m_checks[rowNum];
		}
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{

			CheckBox c = getCheckBox( rowNum );			    
			// Painting only moves the box onto the cell; the CheckBox draws its own face.
			c.Bounds = new Rectangle( bounds.X, bounds.Y, bounds.Width, bounds.Height );
			c.Invalidate( bounds );
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			base.SetDataGridInColumn (value);
			m_DataGrid = value;			
			// The flag keeps the row events from being hooked twice if the grid is set again.
			// DataSource must be a DataSet, or the cast throws.
			if ( m_DataGrid != null && ((DataSet)m_DataGrid.DataSource).Tables[0] != null && m_eventHookup == false )
				{
					((DataSet)m_DataGrid.DataSource).Tables[0].RowDeleting += new DataRowChangeEventHandler(OnDataRowDeleting);
					((DataSet)m_DataGrid.DataSource).Tables[0].RowChanging += new DataRowChangeEventHandler(OnDataRowChanging);
					m_eventHookup = true;
				}
		}

		void OnDataRowDeleting(object sender, DataRowChangeEventArgs e)
		{
			// The box at the deleted row's place in the view goes, whichever row is current.
			DataView view = ((DataSet)m_DataGrid.DataSource).Tables[0].DefaultView;
			// Removing a box moves every later box down one place, so the boxes still line up with
			// the view rows that remain.
			for ( int row = 0; row < view.Count; row++ )
				if ( view[row].Row == e.Row )
					removeCheckBox( row );
		}

		void OnDataRowChanging(object sender, DataRowChangeEventArgs e)
		{
		}

		void OnCheckChanged(object sender, System.EventArgs e)
		{
			// Ignores state changes made by Commit's rollback and changes on disabled (read-only)
			// boxes.
			if ( m_synching || ((CheckBox)sender).Enabled == false )
				return;
			for ( int i=0; i<m_checks.Count; i++ )
			{
				// Compares references to find which row the clicked box belongs to.
				if ( m_checks[i] == sender ) // check box
				{					
					m_AllowChanges = true;
					// Moves the grid's current cell to the clicked box, so the grid commits this
					// column and row.
					m_DataGrid.CurrentCell =  new DataGridCell( i, m_checkType );
					
					// if changing field types can only have one true, do the others so they don't come up as both
					if ( m_checkType == 5 && ((CheckBox)sender).Checked )
					{
						((BooleanGridCheck)m_DataGrid.TableStyles[0].GridColumnStyles[4]).getCheckBox(i).Checked = false;
					}
					else if ( m_checkType == 4 ) // must have autoinc or null
					{
						if ( ((CheckBox)sender).Checked == true )
						{
							// Column 4 cannot be checked while column 5 is checked. Such a click
							// shows a warning, and the box is turned back off.
							if ( ((BooleanGridCheck)m_DataGrid.TableStyles[0].GridColumnStyles[5]).getCheckBox(i).Checked == true )
							{
								MessageBox.Show( BdpResources.GetString( "TableDesign.Nullable" ), BdpResources.GetString("Explorer.Caption"), MessageBoxButtons.OK, MessageBoxIcon.Stop );
								((CheckBox)sender).Checked = false;
							}
						}
						// Finds the TableDesignControl three parents up from the box. Column 4's
						// state is then written straight into that control's table row, not only
						// through Commit.
						TableDesignControl tdc = (TableDesignControl)((CheckBox)sender).Parent.Parent.Parent;
						if ( tdc.dataTable1.DefaultView.Count > i )
						{
							tdc.dataTable1.DefaultView[i].Row[4] = ((CheckBox)sender).Checked;
						}
					}
					// Puts the column into edit mode so the grid calls Commit, which writes the
					// value because m_AllowChanges is now set.
					base.ColumnStartedEditing ((CheckBox)sender);

				
					return;
				}
			}
		}
	}
}
