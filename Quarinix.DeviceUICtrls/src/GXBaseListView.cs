using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Quarinix.Win32;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Column of a list view that is found by its id, whatever its position is.
    /// </summary>
    public class GXColumnHeader : ColumnHeader
    {
        int m_ID, m_InitialWidth;
        Type m_DataType;

        public GXColumnHeader(int id, string text, int width) : this(id, text, width, typeof(string))
        {
        }

        /// <param name="dataType">Type of the values of the column; they are sorted as this type.</param>
        public GXColumnHeader(int id, string text, int width, Type dataType)
        {
            m_ID = id;
            m_DataType = dataType;
            m_InitialWidth = width;
            Text = text;
            Width = width;
        }

        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        public Type DataType
        {
            get
            {
                return m_DataType;
            }
        }

        /// <summary>
        /// The width that the column was made with; -2 sizes it to its header.
        /// </summary>
        public int InitialWidth
        {
            get
            {
                return m_InitialWidth;
            }
        }
    }

    /// <summary>
    /// A row that remembers the position it was added at.
    /// </summary>
    public class GXListViewItem : ListViewItem
    {
        int m_OriginalIndex;

        public int OriginalIndex
        {
            get
            {
                return m_OriginalIndex;
            }
            set
            {
                m_OriginalIndex = value;
            }
        }
    }

    /// <summary>
    /// A row with the progress of a transaction: Position items of Maximum are done.
    /// </summary>
    public class GXListViewItem2 : GXListViewItem
    {
        int m_Maximum, m_Position;

        public int Maximum
        {
            get
            {
                return m_Maximum;
            }
            set
            {
                m_Maximum = value;
            }
        }

        public new int Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        /// <summary>
        /// Share of the transaction that is done, from 0 to 1; 0 when there is nothing to do.
        /// </summary>
        public double Progress()
        {
            return m_Maximum == 0 ? 0 : (double)m_Position / m_Maximum;
        }
    }

    /// <summary>
    /// List view that sorts its rows by the clicked column, ascending first and then descending.
    /// The values of a GXColumnHeader are compared as its data type.
    /// </summary>
    public class GXSortedListView : ListView
    {
        int m_SortedColumn = -1;
        bool m_Descending;

        /// <summary>
        /// Index of the column that the rows are sorted by, or -1.
        /// </summary>
        [Browsable(false)]
        public int SortedColumn
        {
            get
            {
                return m_SortedColumn;
            }
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            m_Descending = e.Column == m_SortedColumn && !m_Descending;
            m_SortedColumn = e.Column;
            //A new sorter sorts the rows.
            ListViewItemSorter = new RowComparer(this);
            base.OnColumnClick(e);
        }

        class RowComparer : IComparer
        {
            GXSortedListView m_List;

            public RowComparer(GXSortedListView list)
            {
                m_List = list;
            }

            object GetValue(object row, Type type)
            {
                ListViewItem item = (ListViewItem)row;
                string text = m_List.m_SortedColumn < item.SubItems.Count ? item.SubItems[m_List.m_SortedColumn].Text : string.Empty;
                try
                {
                    return type == null || text == string.Empty ? text : Convert.ChangeType(text, type);
                }
                catch (Exception)
                {
                    return text;
                }
            }

            public int Compare(object x, object y)
            {
                GXColumnHeader header = m_List.m_SortedColumn < m_List.Columns.Count ? m_List.Columns[m_List.m_SortedColumn] as GXColumnHeader : null;
                Type type = header == null ? null : header.DataType;
                object a = GetValue(x, type), b = GetValue(y, type);
                int ret = a.GetType() == b.GetType() ? System.Collections.Comparer.Default.Compare(a, b) : string.Compare(a.ToString(), b.ToString());
                return m_List.m_Descending ? -ret : ret;
            }
        }
    }

    /// <summary>
    /// Base of the device list views: a context menu with Copy, Clear, Pause and Follow last,
    /// columns that are found by their ids, rows with a cell for each column and the custom
    /// drawing of the cells.
    /// </summary>
    public class GXBaseListView : GXSortedListView
    {
        ContextMenu m_Menu;
        MenuItem m_CopyMenuItem, m_ClearMenuItem, m_PauseMenuItem, m_FollowLastMenuItem, m_SeparatorMenuItem;
        bool m_ShowPopUpMenu = true, m_VerticalHeader;
        int m_MaximumRowCount;

        public GXBaseListView()
        {
            m_CopyMenuItem = new MenuItem(Properties.Resources.CopyTxt, new EventHandler(OnCopy));
            m_CopyMenuItem.Visible = false;
            m_ClearMenuItem = new MenuItem(Properties.Resources.ClearTxt, new EventHandler(OnClear));
            m_SeparatorMenuItem = new MenuItem("-");
            m_PauseMenuItem = new MenuItem(Properties.Resources.PauseTxt, new EventHandler(OnCheck));
            m_FollowLastMenuItem = new MenuItem(Properties.Resources.FollowLastTxt, new EventHandler(OnCheck));
            m_FollowLastMenuItem.Checked = true;
            m_Menu = new ContextMenu(new MenuItem[] { m_CopyMenuItem, m_ClearMenuItem, m_SeparatorMenuItem, m_PauseMenuItem, m_FollowLastMenuItem });
            m_Menu.Popup += new EventHandler(OnContextMenuPopup);
            ContextMenu = m_Menu;
        }

        [Browsable(false)]
        public MenuItem CopyMenuItem
        {
            get
            {
                return m_CopyMenuItem;
            }
        }

        [Browsable(false)]
        public MenuItem ClearMenuItem
        {
            get
            {
                return m_ClearMenuItem;
            }
        }

        [Browsable(false)]
        public MenuItem PauseMenuItem
        {
            get
            {
                return m_PauseMenuItem;
            }
        }

        [Browsable(false)]
        public MenuItem FollowLastMenuItem
        {
            get
            {
                return m_FollowLastMenuItem;
            }
        }

        [Browsable(false)]
        public MenuItem SeparatorMenuItem
        {
            get
            {
                return m_SeparatorMenuItem;
            }
        }

        /// <summary>
        /// Is the last added row scrolled into view.
        /// </summary>
        [Browsable(false)]
        public bool FollowLast
        {
            get
            {
                return m_FollowLastMenuItem.Checked;
            }
        }

        /// <summary>
        /// Is the context menu shown.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        public virtual bool ShowPopUpMenu
        {
            get
            {
                return m_ShowPopUpMenu;
            }
            set
            {
                m_ShowPopUpMenu = value;
                ContextMenu = value ? m_Menu : null;
            }
        }

        /// <summary>
        /// How many rows the view keeps; zero or less keeps all.
        /// </summary>
        [DefaultValue(0)]
        [Category("Behavior")]
        public virtual int MaximumRowCount
        {
            get
            {
                return m_MaximumRowCount;
            }
            set
            {
                m_MaximumRowCount = value;
            }
        }

        /// <summary>
        /// Are the column headers written vertically (when the view is drawn by its owner).
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool VerticalHeader
        {
            get
            {
                return m_VerticalHeader;
            }
            set
            {
                m_VerticalHeader = value;
                Invalidate();
            }
        }

        public virtual void OnContextMenuPopup(object sender, EventArgs e)
        {
            m_CopyMenuItem.Enabled = SelectedItems.Count != 0;
        }

        /// <summary>
        /// Clears the rows.
        /// </summary>
        public virtual void OnClear(object sender, EventArgs e)
        {
            Items.Clear();
        }

        void OnCheck(object sender, EventArgs e)
        {
            ((MenuItem)sender).Checked = !((MenuItem)sender).Checked;
        }

        /// <summary>
        /// Copies the selected rows to the clipboard, a line a row and a tab between the cells.
        /// </summary>
        void OnCopy(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ListViewItem it in SelectedItems)
            {
                for (int pos = 0; pos != it.SubItems.Count; ++pos)
                {
                    sb.Append(pos == 0 ? string.Empty : "\t").Append(it.SubItems[pos].Text);
                }
                sb.AppendLine();
            }
            if (sb.Length != 0)
            {
                Clipboard.SetText(sb.ToString());
            }
        }

        /// <summary>
        /// The column with the id, or null.
        /// </summary>
        public GXColumnHeader GetColumn(int id)
        {
            int pos = FindColumnIndex(id);
            return pos == -1 ? null : (GXColumnHeader)Columns[pos];
        }

        /// <summary>
        /// Position of the column with the id, or -1.
        /// </summary>
        public int FindColumnIndex(int id)
        {
            for (int pos = 0; pos != Columns.Count; ++pos)
            {
                if (Columns[pos] is GXColumnHeader && ((GXColumnHeader)Columns[pos]).ID == id)
                {
                    return pos;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes the column with the id and its cells; a missing column is ignored.
        /// </summary>
        public void RemoveColumn(int id)
        {
            int pos = FindColumnIndex(id);
            if (pos != -1)
            {
                foreach (ListViewItem it in Items)
                {
                    if (pos < it.SubItems.Count)
                    {
                        it.SubItems.RemoveAt(pos);
                    }
                }
                Columns.RemoveAt(pos);
            }
        }

        /// <summary>
        /// Sizes the columns again as they were made, after their texts have changed.
        /// </summary>
        public void UpdateColumns()
        {
            foreach (ColumnHeader it in Columns)
            {
                if (it is GXColumnHeader && ((GXColumnHeader)it).InitialWidth < 0)
                {
                    it.Width = ((GXColumnHeader)it).InitialWidth;
                }
            }
        }

        /// <summary>
        /// Stops or starts drawing, the column headers included, while the columns are changed.
        /// </summary>
        public void SetColumnHeaderRedraw(bool redraw)
        {
            if (redraw)
            {
                EndUpdate();
            }
            else
            {
                BeginUpdate();
            }
        }

        /// <summary>
        /// Sets the text of the cell of the column with the id; a missing column is ignored.
        /// </summary>
        public void SetSubItemText(ListViewItem item, int columnId, string text)
        {
            int pos = FindColumnIndex(columnId);
            if (pos != -1)
            {
                FillRow(item);
                item.SubItems[pos].Text = text == null ? string.Empty : text;
            }
        }

        /// <summary>
        /// Adds a cell for each column.
        /// </summary>
        ListViewItem FillRow(ListViewItem item)
        {
            while (item.SubItems.Count < Columns.Count)
            {
                item.SubItems.Add(string.Empty);
            }
            return item;
        }

        /// <summary>
        /// A new row with a cell for each column, not added to the view.
        /// </summary>
        public ListViewItem CreateFullRow()
        {
            return FillRow(new GXListViewItem());
        }

        /// <summary>
        /// Inserts a new row with a cell for each column at the index; -1 adds it last.
        /// </summary>
        public ListViewItem InsertRow(ListView.ListViewItemCollection items, int index)
        {
            ListViewItem item = FillRow(new GXListViewItem());
            return index == -1 ? items.Add(item) : items.Insert(index, item);
        }

        /// <summary>
        /// Makes a new row of the item type with a cell for each column and inserts it into rows
        /// at the index (-1 adds it last). The row is not added to the view.
        /// </summary>
        public ListViewItem InsertRowTempl(ArrayList rows, int index, Type itemType)
        {
            ListViewItem item = FillRow((ListViewItem)Activator.CreateInstance(itemType));
            if (index == -1)
            {
                rows.Add(item);
            }
            else
            {
                rows.Insert(index, item);
            }
            return item;
        }

        /// <summary>
        /// Custom drawing before anything is drawn. CDRF_NOTIFYITEMDRAW asks for the items.
        /// </summary>
        protected virtual int OnPrePaint(int idCtrl, ref NMCUSTOMDRAW nmcd)
        {
            return (int)ListViewAPI.CDRF.CDRF_DODEFAULT;
        }

        /// <summary>
        /// Custom drawing of an item. CDRF_NOTIFYSUBITEMDRAW asks for its cells.
        /// </summary>
        protected virtual int OnItemPrePaint(int idCtrl, ref NMCUSTOMDRAW nmcd)
        {
            return (int)ListViewAPI.CDRF.CDRF_DODEFAULT;
        }

        /// <summary>
        /// Custom drawing of a cell. CDRF_SKIPDEFAULT tells that the cell is drawn.
        /// </summary>
        protected virtual int OnDrawSubItem(int idCtrl, ref NMLVCUSTOMDRAW nmlvcd)
        {
            return (int)ListViewAPI.CDRF.CDRF_DODEFAULT;
        }

        /// <summary>
        /// The custom drawing notification of an item or a cell, on the device context of the
        /// drawing.
        /// </summary>
        static NMLVCUSTOMDRAW CreateCustomDraw(Graphics g, Rectangle bounds, int item, int subItem)
        {
            NMLVCUSTOMDRAW cd = new NMLVCUSTOMDRAW();
            cd.nmcd.hdc = g.GetHdc();
            cd.nmcd.rc.left = bounds.Left;
            cd.nmcd.rc.top = bounds.Top;
            cd.nmcd.rc.right = bounds.Right;
            cd.nmcd.rc.bottom = bounds.Bottom;
            cd.nmcd.dwItemSpec = item;
            cd.iSubItem = subItem;
            return cd;
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            if (m_VerticalHeader)
            {
                e.DrawBackground();
                using (StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical))
                {
                    e.Graphics.DrawString(e.Header.Text, Font, SystemBrushes.ControlText, e.Bounds, format);
                }
            }
            e.DrawDefault = !m_VerticalHeader;
            base.OnDrawColumnHeader(e);
        }

        /// <summary>
        /// When the view is drawn by its owner, the items and cells go through the custom drawing
        /// methods as the custom draw notifications do.
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            NMLVCUSTOMDRAW cd = CreateCustomDraw(e.Graphics, e.Bounds, e.ItemIndex, 0);
            try
            {
                int ret = OnPrePaint(0, ref cd.nmcd);
                if ((ret & (int)ListViewAPI.CDRF.CDRF_NOTIFYITEMDRAW) != 0)
                {
                    ret = OnItemPrePaint(0, ref cd.nmcd);
                }
                //Cells are drawn one by one only in the details view.
                e.DrawDefault = View != View.Details || (ret & (int)ListViewAPI.CDRF.CDRF_NOTIFYSUBITEMDRAW) == 0;
            }
            finally
            {
                e.Graphics.ReleaseHdc(cd.nmcd.hdc);
            }
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            NMLVCUSTOMDRAW cd = CreateCustomDraw(e.Graphics, e.Bounds, e.ItemIndex, e.ColumnIndex);
            try
            {
                e.DrawDefault = OnDrawSubItem(e.ColumnIndex, ref cd) != (int)ListViewAPI.CDRF.CDRF_SKIPDEFAULT;
            }
            finally
            {
                e.Graphics.ReleaseHdc(cd.nmcd.hdc);
            }
            base.OnDrawSubItem(e);
        }
    }
}
