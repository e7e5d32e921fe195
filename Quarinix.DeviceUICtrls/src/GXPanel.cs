/*
 * A panel for device forms that shows text chosen by its data source and can paint one bitmap
 * behind its child controls. SetDevice looks up the target property on the device, subscribes to
 * its updates and sets the first text. Each later update is filtered on the thread that raised it,
 * then posted to the UI thread with BeginInvoke, where the property status picks the text. The
 * Image and SizeMode setters share the stored bitmap and mode, and OnPaint reads both.
 */
using System;
using Quarinix.Device.Editor;
using System.Drawing;
using System.ComponentModel;
using Quarinix.Device;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Quarinix.DeviceUICtrls
{
    [GXToolboxItemAttribute(8, typeof(System.Windows.Forms.Panel), typeof(GXPanel), "PanelTxt", "GeneralTxt", 0)]
    [GXDataIOSource(true, GXDataIOSourceType.Manual, null, GXDataIOSourceType.Database | GXDataIOSourceType.UITable | GXDataIOSourceType.SystemTable | GXDataIOSourceType.Initialize, 2)]
    [Designer(typeof(GXContainerDesigner)), ToolboxItem(false)]
    [ToolboxBitmap(typeof(Panel))]
    public class GXPanel : Panel, IGXComponent
    {
        private PictureBoxSizeMode m_SizeMode;
        private Bitmap m_Image;
        private GXDevice m_Device;
        private GXProperty m_Property;

        public GXPanel()
        {
            DataIOSource = new GXDataIOSource(this);
            // AllPaintingInWmPaint, DoubleBuffer and UserPaint together make the control paint
            // itself through an off-screen buffer. ResizeRedraw repaints on every size change,
            // which centred and stretched images need because their placement follows the client
            // size.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// This method is called when devices are actived in controller. This method can do final validation change tasks.   
        /// </summary>
        /// <param name="tasks"></param>
        public void Validate(GXTaskCollection tasks)
        {
        }

        public void BeforeLoad(object device)
        {
        }

        public void AfterLoad(object device)
        {
        }
        /// <summary>
        /// Dirty when a direct child component reports dirty, also in a hidden dialog. Deeper
        /// children count only through their own IsDirty.
        /// </summary>
        public bool IsDirty()
        {
            foreach (Control it in Controls)
            {
                //It's a composite control.
                if (it is IGXComponent)
                {
                    IGXComponent comp = (IGXComponent)it;
                    if (comp != null && comp.IsDirty())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Hides Control.Invalidate instead of overriding it, so only calls made through a GXPanel
        /// reference reach it. In the designer it first refreshes Text with status -1, the same
        /// value SetDevice uses.
        /// </summary>
        public void Invalidate()
        {
            if (DesignMode)
            {              
                Text = DataIOSource.GetDefaultText(-1);                
            }
            base.Invalidate();
        }

        /// <summary>
        /// Specifies source and target data.
        /// </summary>
        [Browsable(true), Category("Data"),
        Description("The data source of the control."), 
        Editor(typeof(UITextTypeEditor),
        typeof(UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        public void StartListenEvents(bool listen) { }

        public void ClearComponentData() { }

        /// <summary>
        /// The target is found by adding the data source's TargetID to the device ID. Text is set
        /// even when no property is found, and then no updates are followed. A dev that is not a
        /// GXDevice fails the cast, so m_Device keeps its earlier value and only that device gets
        /// the error.
        /// </summary>
        public void SetDevice(object dev)
        {
            try
            {
				m_Device = (GXDevice)dev;
				m_Property = m_Device.FindItemByID(m_Device.ID + DataIOSource.TargetID) as GXProperty;
                if (m_Property != null)
                {
                    m_Property.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                }
                Text = DataIOSource.GetDefaultText(-1);
            }
            catch (Exception ex)
            {
                Enabled = false;
                if (m_Device != null)
                {
                    m_Device.NotifyError(dev, ex);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. The property's status flags, cast to int, choose the text, so the
        /// shown text can change with the state alone.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {            
            GXPropertyEventArgs it = e as GXPropertyEventArgs;            
            Text = DataIOSource.GetDefaultText((int)it.Status);
        }

        /// <summary>
        /// Updates marked OutOfSync are ignored. Before the window handle exists an update is
        /// dropped, because BeginInvoke needs a handle to post to.
        /// </summary>
        private void OnPropertyChanged(object sender, EventArgs e)
        {
            try
            {
                GXPropertyEventArgs it = e as GXPropertyEventArgs;
                if ((it.Status & PropertyStates.OutOfSync) != 0)
                {
                    return;
                }
                if (IsHandleCreated)
                {
                    BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[] { sender, e });
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        [Category("Behavior"), DefaultValue(PictureBoxSizeMode.Normal), Description("Controls how the picture box will handle image placement and control sizing.")]
        public PictureBoxSizeMode SizeMode
        {
            get
            {
                return m_SizeMode;
            }
            set
            {
                // Switching to AutoSize resizes the panel at once to the current image, so the
                // result is the same whichever of Image and SizeMode is set first.
                m_SizeMode = value;
                if (m_Image != null && m_SizeMode == PictureBoxSizeMode.AutoSize)
                {
                    Width = m_Image.Width;
                    Height = m_Image.Height;
                }
                Invalidate();
            }
        }

        [Description("The image displayed in the PictureBox."), Category("Appearance"), 
        DefaultValue(null)]
        public Image Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                // Only Bitmap values are accepted, and other Image types throw
                // InvalidCastException. The cast keeps the same object, so MakeTransparent changes
                // the caller's bitmap itself.
                m_Image = (Bitmap)value;
                if (m_Image != null)
                {
                    m_Image.MakeTransparent();
                }
                if (m_Image != null && m_SizeMode == PictureBoxSizeMode.AutoSize)
                {
                    Width = m_Image.Width;
                    Height = m_Image.Height;
                }
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // CenterImage and StretchImage get their own placement. Every other mode, AutoSize and
            // Zoom included, draws the image at its own size from the top-left corner.
            if (m_Image != null)
            {
                if (m_SizeMode == PictureBoxSizeMode.CenterImage)
                {
                    // pt holds the free space on each axis, and half of it becomes the offset. A
                    // 200x100 panel with a 50x40 image gives pt (150, 60) and a draw at (75, 30).
                    // A larger image gives negative offsets, which crop it equally on both sides.
                    Point pt = new Point(Width - m_Image.Width, Height - m_Image.Height);
                    e.Graphics.DrawImage(m_Image, new Rectangle(pt.X / 2, pt.Y / 2, m_Image.Width, m_Image.Height), 0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
                else if (m_SizeMode == PictureBoxSizeMode.StretchImage)
                {
                    e.Graphics.DrawImage(m_Image, ClientRectangle, 0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    e.Graphics.DrawImage(m_Image, new Rectangle(0, 0, m_Image.Width, m_Image.Height), 0, 0, m_Image.Width, m_Image.Height, GraphicsUnit.Pixel);
                }
            }
        }        

        private void OnClick(object sender, EventArgs e)
        {
            MessageBox.Show("OnClick");
        }

    }
}
