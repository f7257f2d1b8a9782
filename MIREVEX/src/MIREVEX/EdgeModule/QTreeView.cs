/*
 * A WPF TreeView with static helpers that walk the TreeViewItem parent chain, plus a check-box
 * state query built on the Win32 tree-view message TVM_GETITEM. The helpers use only each item's
 * Parent, counting or climbing until the parent is no longer a TreeViewItem. GetTreeNodeState
 * fills a TVITEM that asks for the state image bits, sends it, and maps the returned bits to a
 * CheckBoxState.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.EdgeModule
{
    /// <summary>
    /// Summary description for QTreeView.
    /// </summary>
    public class QTreeView : System.Windows.Controls.TreeView
    {
        private System.ComponentModel.Container components = null;

        #region TreeView Check Box Get State

        /// <summary>
        /// Win32 mask that selects the state image index bits of a tree item's state.
        /// </summary>
        private const int TVIS_STATEIMAGEMASK     = 0xF000;
        private const int TVIF_TEXT               = 0x0001;
        private const int TVIF_IMAGE              = 0x0002;
        private const int TVIF_STATE              = 0x0008;
        private const int TVIF_HANDLE             = 0x0010;
        private const int TVIF_SELECTEDIMAGE      = 0x0020;
        private const int TVM_GETITEM             = 0x110C;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd,
                                                  int msg,
                                                  IntPtr wParam,
                                                  [In, Out, MarshalAs( UnmanagedType.AsAny )] object lParam );
        /// <summary>
        /// Sequential layout matches the start of the Win32 TVITEM. The object is marshalled in and
        /// out, so SendMessage can write state back into it.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private class TVITEM
        {
            public int    mask           = 0;
            public IntPtr hItem          = IntPtr.Zero;
            public int    state          = 0;
            public int    stateMask      = 0;
        }

        #endregion // TreeView Check Box Get State

        #region Constructor and Destructor and Initialization

        public QTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void Dispose( bool disposing )
        {
            // Disposes the component container only when disposing is true.
            if (disposing)
            {
                if(components!=null)
                    {
                        components.Dispose();
                    }
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        #endregion // Constructor and Destructor and Initialization

        #region Public methods

        // <summary>
        // Returns The Level Of This Node
        // </summary>
        // <param name="tn">TreeNode</param>
        // <returns></returns>
        public static int GetTreeNodeLevel(TreeViewItem tn)
        {
            // Root items give 0 because their Parent is not a TreeViewItem. Each level below adds
            // one, so a grandchild gives 2. A null item also gives 0.
            int retVal = 0;
            if(tn != null)
            {
                if(tn.Parent is TreeViewItem)
                {
                    retVal = GetTreeNodeLevel((TreeViewItem)tn.Parent) + 1;
                }
            }

            return retVal;
        }

        // <summary>
        // Returns The Topmost Ancestor Of This Node
        // </summary>
        // <param name="tn">TreeNode</param>
        // <returns></returns>
        public static TreeViewItem GetTreeNodeGrandParent(TreeViewItem tn)
        {
            // Climbs to the topmost TreeViewItem. A root item returns itself, and null returns
            // null.
            if(tn != null)
            {
                if(tn.Parent is TreeViewItem)
                {
                    return GetTreeNodeGrandParent((TreeViewItem)tn.Parent);
                }
            }

            return tn;
        }

        /// <summary>
        /// Returns None unless SendMessage returns nonzero.
        /// </summary>
        public CheckBoxState GetTreeNodeState(TreeViewItem tn)
        {
            CheckBoxState retVal = CheckBoxState.None;
            IntPtr hTreeView = IntPtr.Zero;

            TVITEM item = new TVITEM();
            // The handle and state flags ask only for the state, and stateMask limits that to the
            // state image bits.
            item.mask = TVIF_HANDLE | TVIF_STATE;
            item.stateMask = TVIS_STATEIMAGEMASK;
            item.state = 0;

            if (SendMessage(hTreeView, TVM_GETITEM, IntPtr.Zero, item) != IntPtr.Zero)
            {
                int state = item.state;
                // Integer division maps the state image bits to a small index. For example, 0x1000
                // (4096) gives 1, Unchecked, and 0x2000 (8192) gives 2, Checked. A quotient above
                // 4 matches no case and leaves None.
                state = (state / 4095);

                switch (state)
                {
                    case 0:   // Node: No Check Box
                        retVal = CheckBoxState.None;
                        break;

                    case 1:   // Node: Unchecked
                        retVal = CheckBoxState.Unchecked;
                        break;

                    case 2:   // Node: Checked
                        retVal = CheckBoxState.Checked;
                        break;

                    case 3:   // Node: Indeterminate
                        retVal = CheckBoxState.Indeterminate;
                        break;

                    case 4:   // Node: Path To Check Children
                        retVal = CheckBoxState.Path;
                        break;
                }
            }

            return retVal;
        }
        #endregion // Public methods
    }
}
