/*
 * Hands out the explorer's events object. Only one DataExplorerEventsImpl is ever created, on the
 * first GetDataExplorerEvents call, for the owner control.
 */
using System;

using Elrevia.Data.Provider;

using System.Windows.Forms;
using Elrevia.Data.Common;

namespace Elrevia.Data.Explorer
{
    public class DataExplorerImpl	: IDataExplorerImpl
    {
        private IDataExplorerEvents	m_events;
		private DataExplorerControl m_owner;
        public DataExplorerImpl() : base() {}

        public DataExplorerImpl(DataExplorerControl Owner) : this()
        {
	        m_owner = Owner;
        }

        public void DragDrop(Object Sender, ItemDragEventArgs Event)
        {}

        public IDataExplorerEvents GetDataExplorerEvents()
        {
            // Later calls return the same instance and do not create another.
            if (m_events == null)
                m_events = new DataExplorerEventsImpl(m_owner);
            return m_events;
        }
    }
}
