/*
 * List box that reports scrolling to SysUIEventManager as an onscroll custom event. While moving
 * it sends no table, and once scrolling stops it attaches a table with top and bottom flags.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using com.prirovel.client.luaj;
using org.luaj.vm;


namespace dorledex
{
    public partial class VerticalListBox : BaseListBox
    {
        public VerticalListBox()
            : base()
        {
            InitializeComponent();
            // The inner list control becomes listbox, which ScrollingEventHandler reads for its
            // ScrollViewer.
            listbox = LayoutRoot;
            LayoutRoot.ItemsSource = this.data;
            LayoutRoot.OnScrollEvent += ScrollingEventHandler;
        }

        public void ScrollingEventHandler(bool stopped)
        {
            ScrollViewer scroll = this.listbox.ScrollViewer;
            LTable argTbl = null;
            if (stopped)
            {
                argTbl = new LTable();
                // An offset at or below 0 marks the top, and one at or beyond ScrollableHeight
                // marks the bottom. Content that fits has ScrollableHeight 0, so both flags come
                // out true.
                if (scroll.VerticalOffset <= 0)
                {
                    argTbl.put("top", LBoolean.valueOf(true));
                }
                else
                {
                    argTbl.put("top", LBoolean.valueOf(false));
                }
                if (scroll.VerticalOffset >= scroll.ScrollableHeight)
                {
                    argTbl.put("bottom", LBoolean.valueOf(true));
                }
                else
                {
                    argTbl.put("bottom", LBoolean.valueOf(false));
                }
            }
            // The first argument is true while moving, and the table is null in that case.
            SysUIEventManager.CustomEventHandler(this, com.prirovel.client.luaj.SysUIAttribute.onscroll, new object[]{!stopped, argTbl});
        }
    }
}
