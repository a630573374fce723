/*
 * Holds the data attached to one tree node: its context menu, node type, optional connection, name
 * and schema. When a connection is assigned, the object subscribes to that connection's state
 * changes. On each change it sets the node's icon to image 0 when the connection is open and image
 * 9 for any other state.
 */
using System.Windows.Forms;
using Elrevia.Data.Provider;
using System.Data;

namespace Elrevia.Data.Explorer
{
    internal class TVData
    {
        /// <summary>
        /// Assigning through the Connection property also hooks this object's state-change handler
        /// onto the connection.
        /// </summary>
        private BdpConnection connection;

        private ContextMenu contextMenu;

        private TreeNode node;

        private TVNodeType nodeType;

        /// <summary>
        /// Stays 0 until a state-change event arrives while a tree node is attached.
        /// </summary>
        private int imageIndex;

        private string objectName;

        private string parentName;

        internal BdpConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
                // A null value clears the field without subscribing to anything.
                if (connection != null)
                {
                    connection.StateChange += new StateChangeEventHandler(OnConnectionStateChange);
                }
            }
        }

        internal ContextMenu ContextMenu
        {
            get
            {
                return contextMenu;
            }
            set
            {
                contextMenu = value;
            }
        }

        internal TVNodeType DataType
        {
            get
            {
                return nodeType;
            }
            set
            {
                nodeType = value;
            }
        }

        internal int ImageIndex
        {
            get
            {
                return imageIndex;
            }
        }

        internal string Name
        {
            get
            {
                return objectName;
            }
            set
            {
                objectName = value;
            }
        }

        internal string Schema
        {
            get
            {
                return parentName;
            }
            set
            {
                parentName = value;
            }
        }

        public TVData(ContextMenu aContextMenu, TVNodeType aNodeType, BdpConnection aConnection, TreeNode aNode)
        {
            contextMenu = aContextMenu;
            DataType = aNodeType;
            Connection = aConnection;
            // The two shorter constructors pass null here, so for those objects state changes
            // never update the icon.
            node = aNode;
        }

        public TVData(ContextMenu aContextMenu, TVNodeType aNodeType, BdpConnection aConnection) : this(aContextMenu, aNodeType, aConnection, null)
        {
        }

        public TVData(ContextMenu aContextMenu, TVNodeType aNodeType) : this(aContextMenu, aNodeType, null, null)
        {
        }

        internal void OnConnectionStateChange(object sender, StateChangeEventArgs e)
        {
            // Without a node the event is ignored, and imageIndex is left unchanged too.
            if (node != null)
            {
                // For example, Open gives 0, while Closed or Broken gives 9.
                imageIndex = e.CurrentState == ConnectionState.Open ? 0 : 9;
                node.ImageIndex = imageIndex;
                // Setting the selected image as well keeps the icon the same when the node is
                // selected.
                node.SelectedImageIndex = imageIndex;
            }
        }
    }
}
