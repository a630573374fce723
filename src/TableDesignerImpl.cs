/*
 * Implements ITableDesignerImpl around an optional TableDesignControl owner;
 * GetTableDesignerEvents returns null, so callers receive no events object.
 */
using System.Data.Design;
using Elrevia.Data.Design;


namespace Elrevia.Data.Explorer
{
	/// <summary>
	/// implementation class for API
	/// </summary>
	public class TableDesignerImpl : ITableDesignerImpl
	{
        private TableDesignControl owner;

        public TableDesignerImpl()
        {
            
        }

        public TableDesignerImpl(TableDesignControl Owner)
            : this()
        {
            owner = Owner;
        }


        public ITableDesignerEvents GetTableDesignerEvents()
        {
            return null;
        }
    }
}
