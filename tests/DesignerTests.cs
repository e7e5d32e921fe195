/*
 * Drives a GXDesignPanel hosted in a shown Form through its designer. Each test adds forms and
 * dialogs to the panel and creates controls through the form's designer host. The tests then check
 * grab-handle resizing, saving and loading, dialog removal, window ordering, the track bar's value
 * and the edit commands. The constructor registers one GXDeviceList as a service of the panel's
 * main container, and the binding and loading tests rely on that registration. xUnit builds a new
 * instance for each test and disposes it afterwards, so every test starts from an empty panel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;
using Xunit;

namespace Quarinix.Tests
{
    public class DesignerTests : IDisposable
    {
        Form m_Window = new Form();
        GXDesignPanel m_Panel = new GXDesignPanel();
        GXDeviceList m_List = new GXDeviceList();

        /// <summary>
        /// The panel is docked and the window shown before any form is added, so controls get
        /// window handles and a laid-out surface for their grab handles.
        /// </summary>
        public DesignerTests()
        {
            m_Panel.Dock = DockStyle.Fill;
            m_Window.Controls.Add(m_Panel);
            m_Window.Show();
            m_Panel.MainContainer.AddService(typeof(GXDeviceList), m_List);
        }

        public void Dispose()
        {
            // Disposing the window also disposes the panel and any second panel a test adds to its
            // controls.
            m_Window.Dispose();
        }

        /// <summary>
        /// Casts to the concrete DesignerHost because a test reads its Components; a component that
        /// has no site fails here.
        /// </summary>
        static DesignerHost Host(IComponent component)
        {
            return (DesignerHost)component.Site.GetService(typeof(IDesignerHost));
        }

        GXButton AddButton(Form form, string text)
        {
            // Creating the button through the host sites and names it, which the selection, save
            // and edit commands need. It then gets its parent and the fixed location (40, 40) that
            // later asserts compare against.
            GXButton button = (GXButton)Host(form).CreateComponent(typeof(GXButton));
            button.Parent = form;
            button.Location = new Point(40, 40);
            button.Text = text;
            return button;
        }

        /// <summary>
        /// Hands a mouse message to the designer of the control, as the window of the control does.
        /// </summary>
        static void Mouse(Control target, int msg, Point point)
        {
            // The lParam packs the client point as a Windows mouse message does, with Y in the
            // high 16 bits and X in the low 16 bits, so (143, 63) becomes (63 << 16) | 143.
            Message m = Message.Create(target.Handle, msg, IntPtr.Zero, (IntPtr)((point.Y << 16) | point.X));
            // WindowTarget is the designer's message hook on the control, so the message reaches
            // the designer without going through the real window.
            target.WindowTarget.OnMessage(ref m);
        }

        [Fact]
        public void DraggingAGrabHandleResizesTheControl()
        {
            Form form = m_Panel.AddForm();
            GXButton button = AddButton(form, "Resize");
            m_Panel.SelectItems(new object[] { button });
            // The grab handles are placed where they are drawn.
            UI.Pump();
            int width = button.Width;
            // The bottom right grab handle lies just outside the corner of the control.
            Point handle = new Point(button.Right + 3, button.Bottom + 3);
            // 0x201, 0x200 and 0x202 are the Windows left-button-down, mouse-move and
            // left-button-up messages.
            Mouse(form, 0x201, handle);
            // The designer lets the first move after the button goes down pass, and begins the
            // drag at the second.
            for (int pos = -10; pos <= 40; pos += 10)
            {
                // pos runs -10, 0, 10, 20, 30, 40, so Math.Max gives offsets 0, 0, 10, 20, 30, 40.
                // The first move is the one let pass, the second starts the drag at the handle
                // itself, and the rest widen the control by 40.
                Mouse(form, 0x200, new Point(handle.X + Math.Max(pos, 0), handle.Y));
            }
            Mouse(form, 0x202, new Point(handle.X + 40, handle.Y));
            // Releasing at +40 should add about 40 to the width, and the 30 to 50 range leaves 10
            // pixels either way. The location stays put because the bottom-right handle moves only
            // the right and bottom edges.
            Assert.InRange(button.Width, width + 30, width + 50);
            Assert.Equal(new Point(40, 40), button.Location);
        }

        [Fact]
        public void SavedDesignLoadsBackTheSame()
        {
            GXForm form = (GXForm)m_Panel.CreateForm(typeof(GXForm));
            form.Site.Name = "MainForm";
            form.DataIOSource.Target = m_List;
            Form dialog = m_Panel.AddDialog();
            GXButton button = AddButton(form, "Settings");
            button.Command.Target = dialog;
            GXButton ok = AddButton(dialog, "OK");
            ((GXDialog)dialog).AcceptButton = ok;
            // Saves every component of the main container's host, so the forms and their controls
            // are saved together.
            byte[] data = m_Panel.SaveUI(((DesignerHost)m_Panel.MainContainer.GetService(typeof(IDesignerHost))).Components);

            // The second panel needs the same device list service before LoadFile, so that the
            // form's DataIOSource binding comes back as m_List.
            GXDesignPanel panel = new GXDesignPanel();
            m_Window.Controls.Add(panel);
            panel.MainContainer.AddService(typeof(GXDeviceList), m_List);
            ArrayList forms = new ArrayList();
            // OnRefreshItems hands over the loaded forms, and they must come back in save order
            // with the main form first.
            panel.OnRefreshItems += delegate(ICollection items) { forms.AddRange(items); };
            panel.LoadFile(data, m_List);
            Assert.Equal(new string[] { "MainForm", dialog.Name }, new string[] { ((Form)forms[0]).Name, ((Form)forms[1]).Name });
            GXButton loaded = (GXButton)((Form)forms[0]).Controls[0];
            Assert.Equal("Settings", loaded.Text);
            Assert.Equal(new Point(40, 40), loaded.Location);
            // References survive the round trip: the command points at the loaded dialog rather
            // than the original, and the accept button is the loaded dialog's own control.
            Assert.Same(forms[1], loaded.Command.Target);
            Assert.Same(m_List, ((GXForm)forms[0]).DataIOSource.Target);
            // A freshly loaded design is not dirty.
            Assert.False(panel.Dirty);
            Assert.Equal("OK", ((Button)((GXDialog)forms[1]).AcceptButton).Text);
            Assert.Same(((Form)forms[1]).Controls[0], ((GXDialog)forms[1]).AcceptButton);
        }

        [Fact]
        public void RemovedDialogTakesItsOwnControlsAlong()
        {
            Form form = m_Panel.AddForm();
            GXButton kept = AddButton(form, "Kept");
            Form dialog = m_Panel.AddDialog();
            GXButton removed = AddButton(dialog, "Removed");
            m_Panel.SelectedDlg = form;
            System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();
            m_Panel.OnItemRemoved += delegate(object it) { items.Add(it); };
            m_Panel.RemoveDialog(dialog);
            // Controls of the removed dialog are reported through OnItemRemoved; controls of other
            // forms are not.
            Assert.Contains(removed, items);
            Assert.DoesNotContain(kept, items);
        }

        [Fact]
        public void WindowsViewListsTheFormsInTheirSavedOrder()
        {
            GXForm[] forms = new GXForm[3];
            for (int pos = 0; pos != 3; ++pos)
            {
                forms[pos] = (GXForm)m_Panel.AddForm();
                // The view orders forms by Index, so the shuffled input below must come back as 0,
                // 1, 2.
                forms[pos].Index = pos;
            }
            WindowsView view = new WindowsView();
            view.ShowItems(new object[] { forms[2], forms[0], forms[1] });
            Assert.Equal(forms, view.List.Items.Cast<ListViewItem>().Select(it => it.Tag));
        }

        [Fact]
        public void TrackBarInTheDesignerShowsTheMiddleOfItsRange()
        {
            Form form = m_Panel.AddForm();
            GXTrackBar bar = (GXTrackBar)Host(form).CreateComponent(typeof(GXTrackBar));
            bar.Parent = form;
            // The range comes from the bound property, which has no default value.
            bar.DataIOSource.Target = new GXProperty() { Minimum = 4, Maximum = 20 };
            bar.Invalidate();
            // The middle of 4 to 20 is (4 + 20) / 2 = 12.
            Assert.Equal(12, bar.Value);
        }

        [Fact]
        public void EditCommandsActOnTheSelectedControls()
        {
            Form form = m_Panel.AddForm();
            GXButton first = AddButton(form, "First");
            GXButton second = AddButton(form, "Second");
            m_Panel.SelectItems(new object[] { first });
            m_Panel.Copy();
            // Paste puts the copy at the front of the z-order (Controls[0]), offset 8 pixels from
            // the copied (40, 40). The copy gets its own Command object and becomes the only
            // selected control.
            m_Panel.Paste();
            Assert.Equal(3, form.Controls.Count);
            GXButton pasted = (GXButton)form.Controls[0];
            Assert.Equal(new Point(48, 48), pasted.Location);
            Assert.NotSame(first.Command, pasted.Command);
            Assert.Equal(1, m_Panel.SelectionCount);

            m_Panel.SelectItems(new object[] { second });
            // BringToFront moves the selected control to index 0, and SendToBack moves it to the
            // last index, 2.
            m_Panel.BringToFront();
            Assert.Same(second, form.Controls[0]);
            m_Panel.SendToBack();
            Assert.Same(second, form.Controls[2]);
            m_Panel.LockControls();
            Assert.True(m_Panel.IsLocked);
            // Locked is supplied by the designer, so it is read through TypeDescriptor rather than
            // as a member of GXButton.
            Assert.Equal(true, TypeDescriptor.GetProperties(second)["Locked"].GetValue(second));

            // Cut removes and disposes the selected control, leaving two.
            m_Panel.Cut();
            Assert.Equal(2, form.Controls.Count);
            Assert.True(second.IsDisposed);
            m_Panel.SelectAll();
            Assert.Equal(3, m_Panel.SelectionCount);
            m_Panel.SelectItems(new object[] { first });
            m_Panel.Delete();
            Assert.Equal(1, form.Controls.Count);
            // Delete leaves one control and marks the design dirty.
            Assert.True(m_Panel.Dirty);
        }
    }
}
