// Stand-in for a theme of the docking library DockPanelSuite 3.1.1 (the served package ships no
// concrete theme, and its theme packages are not served; without a theme a DockPanel shows no
// pane). A plain theme: captions, tabs that switch the contents, splitters that size the dock
// windows and simple dock indicators; no auto-hide strip and no drag outline.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockTheme : ThemeBase
    {
        public DockTheme()
        {
            Factory factory = new Factory();
            Extender.AutoHideStripFactory = factory;
            Extender.AutoHideWindowFactory = factory;
            Extender.DockPaneCaptionFactory = factory;
            Extender.DockPaneStripFactory = factory;
            Extender.DockPaneSplitterControlFactory = factory;
            Extender.WindowSplitterControlFactory = factory;
            Extender.DockWindowFactory = factory;
            Extender.PaneIndicatorFactory = factory;
            Extender.PanelIndicatorFactory = factory;
            Extender.DockOutlineFactory = factory;
            Extender.DockIndicatorFactory = factory;
        }

        class Factory : DockPanelExtender.IAutoHideStripFactory, DockPanelExtender.IAutoHideWindowFactory,
            DockPanelExtender.IDockPaneCaptionFactory, DockPanelExtender.IDockPaneStripFactory,
            DockPanelExtender.IDockPaneSplitterControlFactory, DockPanelExtender.IWindowSplitterControlFactory,
            DockPanelExtender.IDockWindowFactory, DockPanelExtender.IPaneIndicatorFactory,
            DockPanelExtender.IPanelIndicatorFactory, DockPanelExtender.IDockOutlineFactory,
            DockPanelExtender.IDockIndicatorFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                return new AutoHideStrip(panel);
            }

            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel)
            {
                return new DockPanel.AutoHideWindowControl(panel);
            }

            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
            {
                return new Caption(pane);
            }

            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new Strip(pane);
            }

            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane)
            {
                return new DockPane.SplitterControlBase(pane);
            }

            public SplitterBase CreateSplitterControl(ISplitterHost host)
            {
                return new Splitter(host);
            }

            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState)
            {
                return new Window(dockPanel, dockState);
            }

            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme)
            {
                return new PaneIndicator();
            }

            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme)
            {
                return new PanelIndicator(style);
            }

            public DockOutlineBase CreateDockOutline()
            {
                return new Outline();
            }

            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler)
            {
                return new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);
            }
        }

        class Window : DockWindow
        {
            public Window(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState)
            {
            }
        }

        /// <summary>
        /// The caption of a pane: its text on the colour of an active or inactive caption.
        /// </summary>
        class Caption : DockPaneCaptionBase
        {
            public Caption(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw, true);
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 6;
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                bool active = DockPane.IsActivated;
                using (Brush back = new SolidBrush(active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption))
                {
                    e.Graphics.FillRectangle(back, ClientRectangle);
                }
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, new Rectangle(4, 0, Width - 4, Height),
                    active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText, TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// The tabs of a pane, side by side; a click on a tab shows its content.
        /// </summary>
        class Strip : DockPaneStripBase
        {
            public Strip(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 8;
            }

            Rectangle GetTabRectangle(int index)
            {
                int x = 0;
                for (int pos = 0; pos != Tabs.Count; ++pos)
                {
                    int width = TextRenderer.MeasureText(Tabs[pos].Content.DockHandler.TabText ?? string.Empty, Font).Width + 12;
                    if (pos == index)
                    {
                        return new Rectangle(x, 0, width, Height);
                    }
                    x += width;
                }
                return Rectangle.Empty;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return GetTabRectangle(Tabs.IndexOf(tab));
            }

            protected override int HitTest(Point point)
            {
                for (int pos = 0; pos != Tabs.Count; ++pos)
                {
                    if (GetTabRectangle(pos).Contains(point))
                    {
                        return pos;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Empty here: the tabs are never scrolled, so tabs past the strip's width are cut off
            /// instead of being brought into view as the library's own strips do.
            /// </summary>
            protected override void EnsureTabVisible(IDockContent content)
            {
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(GetTabRectangle(index)));
                return path;
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(SystemColors.Control);
                for (int pos = 0; pos != Tabs.Count; ++pos)
                {
                    Rectangle rc = GetTabRectangle(pos);
                    IDockContent content = Tabs[pos].Content;
                    if (content == DockPane.ActiveContent)
                    {
                        e.Graphics.FillRectangle(SystemBrushes.Window, rc);
                    }
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
                    TextRenderer.DrawText(e.Graphics, content.DockHandler.TabText, Font, rc, SystemColors.ControlText,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
            }
        }

        class AutoHideStrip : AutoHideStripBase
        {
            public AutoHideStrip(DockPanel panel) : base(panel)
            {
            }

            /// <summary>
            /// The panel gives the strip its whole area; with no strip to show it takes none, so
            /// that it covers no dock window.
            /// </summary>
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                // The requested width and height are ignored, so the strip always has no size,
                // unlike the library's auto-hide strips, which size themselves to their tabs.
                base.SetBoundsCore(x, y, 0, 0, specified);
            }

            protected override int MeasureHeight()
            {
                return 0;
            }

            /// <summary>
            /// Always null, so no point on the strip is ever a hit.
            /// </summary>
            protected override IDockContent HitTest(Point point)
            {
                return null;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return Rectangle.Empty;
            }
        }

        class Outline : DockOutlineBase
        {
            /// <summary>
            /// Empty, like OnClose: nothing is drawn while a content is dragged.
            /// </summary>
            protected override void OnShow()
            {
            }

            protected override void OnClose()
            {
            }
        }

        /// <summary>
        /// A 4 pixel bar between a dock window and the document area; dragging it sizes the window.
        /// </summary>
        class Splitter : SplitterBase
        {
            ISplitterHost m_Host;

            public Splitter(ISplitterHost host)
            {
                m_Host = host;
            }

            protected override int SplitterSize
            {
                get
                {
                    return 4;
                }
            }

            protected override void StartDrag()
            {
                ISplitterDragSource source = m_Host as ISplitterDragSource;
                if (source != null)
                {
                    m_Host.DockPanel.BeginDrag(source, Parent.RectangleToScreen(Bounds));
                }
            }
        }

        /// <summary>
        /// The cross of five squares over a pane while a content is dragged: where it docks.
        /// </summary>
        class PaneIndicator : Control, DockPanel.IPaneIndicator
        {
            const int Cell = 24;
            static readonly DockStyle[] Styles = { DockStyle.None, DockStyle.Top, DockStyle.None, DockStyle.Left, DockStyle.Fill,
                DockStyle.Right, DockStyle.None, DockStyle.Bottom, DockStyle.None };
            DockStyle m_Status = DockStyle.None;

            public PaneIndicator()
            {
                Size = new Size(3 * Cell, 3 * Cell);
                Region = new Region(DisplayingGraphicsPath);
            }

            public DockStyle Status
            {
                get
                {
                    return m_Status;
                }
                set
                {
                    m_Status = value;
                    Invalidate();
                }
            }

            public GraphicsPath DisplayingGraphicsPath
            {
                get
                {
                    GraphicsPath path = new GraphicsPath();
                    for (int pos = 0; pos != Styles.Length; ++pos)
                    {
                        if (Styles[pos] != DockStyle.None)
                        {
                            path.AddRectangle(new Rectangle(pos % 3 * Cell, pos / 3 * Cell, Cell, Cell));
                        }
                    }
                    return path;
                }
            }

            public DockStyle HitTest(Point pt)
            {
                if (!Visible)
                {
                    return DockStyle.None;
                }
                pt = PointToClient(pt);
                if (!ClientRectangle.Contains(pt))
                {
                    return DockStyle.None;
                }
                // Example: with 24-pixel cells, point (30, 50) falls in row 2, column 1, index 7,
                // which gives Bottom. The corner cells give None.
                return Styles[pt.Y / Cell * 3 + pt.X / Cell];
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                for (int pos = 0; pos != Styles.Length; ++pos)
                {
                    if (Styles[pos] != DockStyle.None)
                    {
                        Rectangle rc = new Rectangle(pos % 3 * Cell, pos / 3 * Cell, Cell - 1, Cell - 1);
                        e.Graphics.FillRectangle(Styles[pos] == m_Status ? SystemBrushes.Highlight : SystemBrushes.ControlLight, rc);
                        e.Graphics.DrawRectangle(SystemPens.ControlDark, rc);
                    }
                }
            }
        }

        /// <summary>
        /// A square at an edge of the dock panel while a content is dragged: dock to that edge.
        /// </summary>
        class PanelIndicator : Control, DockPanel.IPanelIndicator
        {
            DockStyle m_Style, m_Status = DockStyle.None;

            public PanelIndicator(DockStyle style)
            {
                m_Style = style;
                Size = new Size(24, 24);
            }

            public DockStyle Status
            {
                get
                {
                    return m_Status;
                }
                set
                {
                    m_Status = value;
                    Invalidate();
                }
            }

            public DockStyle HitTest(Point pt)
            {
                return Visible && ClientRectangle.Contains(PointToClient(pt)) ? m_Style : DockStyle.None;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.FillRectangle(m_Status == m_Style ? SystemBrushes.Highlight : SystemBrushes.ControlLight, ClientRectangle);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            }
        }
    }
}
