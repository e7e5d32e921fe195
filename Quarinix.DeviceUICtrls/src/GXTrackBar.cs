/*
 * A track bar bound to a device property: it reads its range and start value from the property,
 * follows the property's updates and writes the position back when the user scrolls. SetDevice
 * connects the property and sets the range and value. Update events are filtered and posted to the
 * UI thread, where only updates with the Set flag move the slider. Drawing uses the native
 * custom-draw notification: WndProc catches the reflected NM_CUSTOMDRAW, and OnCustomDraw replaces
 * the channel with colour or image bands from the two area collections and can replace the thumb
 * with an image. The Minimum and Maximum getters also copy the target property's range into the
 * base control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Quarinix.Device.Editor;
using Quarinix.Device;
using Quarinix.Win32;

namespace Quarinix.DeviceUICtrls
{
    [GXDataIOSource(false, GXDataIOSourceType.Manual, GXProperty.AvailableTargets.Actions, GXDataIOSourceType.Database, 2)]
    [GXToolboxItemAttribute(14, typeof(TrackBar), typeof(GXTrackBar), "TrackBarTxt", "GeneralTxt", 0)]
    [Designer(typeof(GXDesigner)), ToolboxItem(false)]
    public class GXTrackBar : TrackBar, IGXComponent
    {
        /// <summary>
        /// Track bar window style that makes the thumb length adjustable. Without it,
        /// TBM_SETTHUMBLENGTH has no effect.
        /// </summary>
        private const int TBS_FIXEDLENGTH = 0x40;

        private Bitmap m_SliderImage;
        /// <summary>
        /// BackgroundAreas cover the whole channel, and ValueBackgroundAreas cover only the part up
        /// to the thumb. Both collection objects are created once and kept, and their setters copy
        /// items into them.
        /// </summary>
        private GXTrackBarAreaItemCollection m_BackgroundAreas;
        private GXTrackBarAreaItemCollection m_ValueBackgroundAreas;
        private bool m_ShowChannel = true;

        private GXDevice m_Device;
        private GXProperty m_Property;

        public GXTrackBar()
        {
            DataIOSource = new GXDataIOSource(this);
            m_BackgroundAreas = new GXTrackBarAreaItemCollection(this);
            m_ValueBackgroundAreas = new GXTrackBarAreaItemCollection(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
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
        public bool IsDirty()
        {
            return false;
        }

        /// <summary>
        /// Hides Control.Invalidate instead of overriding it. In the designer the slider is set to
        /// 5 first and then to the target's default value. Every write to base.Value must lie
        /// within the current range. In the else branch, the Minimum and Maximum getters copy the
        /// property's range into the base control before the middle is computed.
        /// </summary>
        public void Invalidate()
        {
            if (DesignMode)
            {
                base.Value = 5;
                //Get minimum, maximum and default values.                
                if (DataIOSource.Target is GXProperty)
                {                    
                    GXProperty tmp = DataIOSource.Target as GXProperty;
                    if (tmp != null)
                    {
                        object value = tmp.Minimum;
                        if (value != null)
                        {
                            Convert.ToInt32(value);
                        }

                        value = tmp.Maximum;
                        if (value != null)
                        {
                            Convert.ToInt32(value);
                        }
                        value = tmp.DefaultValue;
                        if (value != null)
                        {
                            base.Value = Convert.ToInt32(value);
                        }
                        else
                        {
                            // Without a default value, the middle of the range is shown. With
                            // Minimum 4 and Maximum 10 this is 7.
                            base.Value = Minimum + (Maximum - Minimum) / 2;
                        }
                    }
                }                
            }
            base.Invalidate();
        }

        /// <summary>
        /// Specifies source and target data.
        /// </summary>
        [Browsable(true), Category("Data"),
        Description("The data source of the control."), 
        Editor(typeof(UITextTypeEditor), typeof(UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        public void StartListenEvents(bool listen) { }

        public void ClearComponentData() { }

        /// <summary>
        /// The property is looked up only here, so this has to run again after the data source's
        /// target changes. Any earlier subscription is removed first, so one control never follows
        /// two properties. On failure the control is disabled. A dev that is not a GXDevice fails
        /// the cast, which leaves m_Device at its earlier value.
        /// </summary>
        public void SetDevice(object dev)
        {
            try
            {
                // The property of an earlier device is no longer followed.
                if (m_Property != null)
                {
                    m_Property.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                }
				m_Device = (GXDevice)dev;
				m_Property = m_Device.FindItemByID(m_Device.ID + DataIOSource.TargetID) as GXProperty;
                // The control only follows device updates when the action is Actions (read and
                // write). For other actions it starts at whatever value it already has.
                if (m_Property != null && Convert.ToInt64(DataIOSource.Action) == (long)GXProperty.AvailableTargets.Actions)
                {
                    m_Property.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                    // The start value is read with the argument true whatever UseUIValue says,
                    // while later updates and scrolls pass UseUIValue.
                    object val = m_Property.GetValue(true);
                    // The range of the property is taken first: TrackBar.Value throws when the
                    // value lies outside Minimum..Maximum.
                    SetRange(Minimum, Maximum);
                    if (val != null)
                    {
                        base.Value = Convert.ToInt32(val);
                    }
                }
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
        /// Runs on the UI thread. The write goes to base.Value because the public Value has no
        /// setter, so a device value outside Minimum..Maximum throws here.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {            
            GXPropertyEventArgs it = e as GXPropertyEventArgs;
            if ((it.Status & PropertyStates.Set) == 0)
            {
                return;
            }
            object val = it.Item.GetValue(DataIOSource.UseUIValue);            
            base.Value = Convert.ToInt32(val);
        }

        /// <summary>
        /// The same filter as in GXPanel: OutOfSync updates are skipped, and nothing is posted
        /// before the window handle exists.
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

        /// <summary>
        /// The base handler runs first, so Value already holds the new position when it is written
        /// to the property with the ReadOnly state. Errors appear in a plain message box.
        /// </summary>
        protected override void OnScroll(EventArgs e)
        {
            base.OnScroll(e);
            try
            {
                if (m_Property != null)
                {
                    m_Property.SetValue(Value, DataIOSource.UseUIValue, PropertyStates.ReadOnly);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Image used for Slider.
        /// </summary>
        [Browsable(true), Category("Appearance"),
        DefaultValue(null), Description("Image displayed in the slider.")]
        public System.Drawing.Image SliderImage
        {
            get
            {
                return m_SliderImage;
            }
            // Reading Handle creates the window if it does not exist yet. The thumb length follows
            // the image along the slider axis: its width when horizontal, its height when
            // vertical. Assigning null leaves the style and thumb length unchanged, and
            // OnCustomDraw then draws the native thumb again.
            set
            {
                m_SliderImage = (Bitmap)value;
                if (m_SliderImage != null)
                {
                    int nStyle = User32.GetWindowLong(Handle, User32.GWL_STYLE);
                    User32.SetWindowLong(Handle, User32.GWL_STYLE, nStyle | TBS_FIXEDLENGTH);
                    m_SliderImage.MakeTransparent();
                    uint dwWidth = (uint)((Orientation == Orientation.Horizontal) ? m_SliderImage.Width : m_SliderImage.Height);
                    User32.SendMessage(Handle, User32.TBM_SETTHUMBLENGTH, dwWidth, 0);
                }
            }
        }

        [Browsable(true), Category("Appearance"), DefaultValue(true), 
        Description("Determines if slider channel is shown.")]
        public bool ShowChannel
        {
            get
            {
                return m_ShowChannel;
            }
            set
            {
                // Calls base.Invalidate to repaint without the design-time value reset that this
                // class's Invalidate performs.
                m_ShowChannel = value;
                base.Invalidate();
            }
        }

        [Browsable(true), DefaultValue(null), 
        Description("Collection of background items that are shown in background."), 
        Category("Appearance")]
        public GXTrackBarAreaItemCollection BackgroundAreas
        {
            get
            {
                return m_BackgroundAreas;
            }
            // The collection object is never replaced. The setter copies the items in, so the
            // owner link given in the constructor stays.
            set
            {
                m_BackgroundAreas.Copy(value);
            }
        }

        [Category("Appearance"), DefaultValue(null), 
        Description("Collection of color and images for background of slider channel. These are shown up to current value only."), 
        Browsable(true)]
        public GXTrackBarAreaItemCollection ValueBackgroundAreas
        {
            get
            {
                return m_ValueBackgroundAreas;
            }
            set
            {
                m_ValueBackgroundAreas.Copy(value);
            }
        }

        /// <summary>
        /// Read-only in the property grid, because the range comes from the target property.
        /// Reading it also sets base.Minimum when the two differ. Without a GXProperty target it
        /// returns 0 and leaves the base range alone.
        /// </summary>
        [Category("Data"), Browsable(true), ReadOnly(true)]
        public new int Minimum
        {
            get
            {
                if (DataIOSource.Target is GXProperty)
                {
                    int val = Convert.ToInt32((DataIOSource.Target as GXProperty).Minimum);
                    if (val != base.Minimum)
                    {
                        base.Minimum = val;
                    }
                    return val;
                }
                return 0;
            }
        }
        /// <summary>
        /// Without a GXProperty target the getter returns 10. The setter writes base.Maximum
        /// directly, but with a GXProperty target the next read overwrites it with the property's
        /// Maximum.
        /// </summary>
        [Category("Data"), Browsable(true), ReadOnly(true)]
        public new int Maximum
        {
            get
            {
                if (DataIOSource.Target is GXProperty)
                {
                    int val = Convert.ToInt32((DataIOSource.Target as GXProperty).Maximum);
                    if (val != base.Maximum)
                    {
                        base.Maximum = val;
                    }
                    return val;
                }
                return 10;
            }
            set
            {
                base.Maximum = value;
            }
        }

        /// <summary>
        /// Hides TrackBar.Value with only a getter, so code outside this class cannot move the
        /// slider. Inside the class, writes go to base.Value.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public new int Value
        {
            get
            {
                return base.Value;
            }            
        }

        int DrawTics(Graphics g)
        {
            const int nTicSpace = 4;
            return nTicSpace;
        }

        /// <summary>
        /// Draws each item as a band between the tic positions of its Minimum and Maximum, filled
        /// with its colour or image. Positions come from TBM_GETTICPOS with index value - 1. A
        /// start value of 0 begins at the edge of rc, and an end value at Maximum ends at the other
        /// edge.
        /// </summary>
        void DrawBackgroundArea(GXTrackBarAreaItemCollection items, Graphics g, Rectangle rc)
        {
            bool rightToLeft = RightToLeft == RightToLeft.Yes;
            bool vertical = Orientation == Orientation.Vertical;
            foreach (GXTrackBarAreaItem it in items)
            {
                int leftValue = it.Minimum;
                int rightValue = it.Maximum;
                int left = rc.Left;
                int right = rc.Right;
                // For right-to-left or vertical bars the item range is mirrored: with Maximum 10,
                // an item 2..5 becomes 5..8.
                if (rightToLeft || vertical)
                {
                    leftValue = Maximum - it.Maximum;
                    rightValue = Maximum - it.Minimum;
                    if (!vertical)
                    {
                        if (rightToLeft)
                        {
                            left = rc.Right;
                        }
                    }
                }
                // Vertical bands run along the height of rc, so top and bottom take the place of
                // left and right.
                if (vertical)
                {
                    left = rc.Top;
                    right = rc.Bottom;
                }
                if (leftValue > 0)
                {
                    left = User32.SendMessage(Handle, User32.TBM_GETTICPOS, (uint)(leftValue - 1), 0);
                }
                if (rightValue < Maximum)
                {
                    right = User32.SendMessage(Handle, User32.TBM_GETTICPOS, (uint)(rightValue - 1), 0);
                }
                // TBM_GETTICPOS returns -1 for an index that has no tic, and the item is then not
                // drawn.
                if (right != -1)
                {
                    if (vertical || rightToLeft || rc.Width > left)
                    {
                        if ((!rightToLeft) || rc.Width >= Width - right)
                        {
                            if (!vertical || rc.Y < right)
                            {
                                Rectangle itemRc = rc;
                                if (Orientation == Orientation.Horizontal)
                                {
                                    if (!rightToLeft)
                                    {
                                        itemRc.X = left;
                                        itemRc.Width = Math.Min(rc.Width - left, right - left);
                                    }
                                    else
                                    {
                                        // An item ending at the bar's Maximum mirrors to leftValue
                                        // 0, so left stays at rc.Right. It is reset here so that
                                        // the band starts at rc.X.
                                        if (rightToLeft && left == rc.Right)
                                        {
                                            left = 0;
                                        }
                                        itemRc.X = Math.Max(rc.X, left);
                                        itemRc.Width = right - itemRc.X;
                                    }
                                }
                                else
                                {
                                    itemRc.Y = Math.Max(rc.Y, left);
                                    itemRc.Height = right - itemRc.Y;
                                }
                                if (it.Image != null)
                                {
                                    if (it.StrechImage)
                                    {
                                        g.DrawImage(it.Image, itemRc);
                                    }
                                    else
                                    {
                                        // Without stretching, the image is repeated at its own
                                        // size. tileCount is the band length over the image size,
                                        // e.g. a 100-pixel band with a 16-pixel image gives 6.
                                        int length = itemRc.Width;
                                        int tileCount = itemRc.Height;
                                        if (vertical)
                                        {
                                            length = itemRc.Height;
                                            tileCount = (int)Math.Floor((double)length / it.Image.Height);
                                            itemRc.Height = it.Image.Height;
                                        }
                                        else
                                        {
                                            tileCount = (int)Math.Floor((double)length / it.Image.Width);
                                            itemRc.Width = it.Image.Width;
                                        }
                                        // The loop runs tileCount + 1 times so that a remainder
                                        // shorter than one image is still covered: 100 pixels with
                                        // 16-pixel tiles gives 7 draws.
                                        for (int pos = 0; pos <= tileCount; ++pos)
                                        {
                                            g.DrawImage(it.Image, itemRc);
                                            if (vertical)
                                            {
                                                itemRc.Y += it.Image.Height;
                                                if (itemRc.Height * pos > rc.Height)
                                                {
                                                    itemRc.Height = rc.Height - itemRc.Height * pos;
                                                }
                                            }
                                            else
                                            {
                                                itemRc.X += it.Image.Width;
                                                if (itemRc.X > length)
                                                {
                                                    itemRc.Width = length - itemRc.X;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // An item without an image is filled with its Color, which
                                    // defaults to Transparent.
                                    using (SolidBrush brush = new SolidBrush(it.Color))
                                    {
                                        g.FillRectangle(brush, itemRc);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Custom draw arrives as a notification reflected back to the control. Only NM_CUSTOMDRAW
        /// from this control's own window is answered, and other reflected notifications are not
        /// passed to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == User32.WM_REFLECT_NOTIFY)
            {
                NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
                if (hdr.code == User32.NM_CUSTOMDRAW && hdr.hwndFrom == Handle)
                {
                    NMCUSTOMDRAW cd = (NMCUSTOMDRAW)m.GetLParam(typeof(NMCUSTOMDRAW));
                    m.Result = (IntPtr)OnCustomDraw(m.WParam.ToInt32(), ref cd);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Returns the custom-draw result code. At prepaint it asks for notifications for each
        /// part. For the channel part it always returns CDRF_SKIPDEFAULT, so the native channel is
        /// never drawn, even when ShowChannel is false. The thumb is replaced only when a slider
        /// image is set, and everything else keeps native drawing with result 0.
        /// </summary>
        int OnCustomDraw(int idCtrl, ref NMCUSTOMDRAW nmcd)
        {
            int result = 0;
            // The Graphics wraps the device context of this one notification and is disposed
            // before returning.
            Graphics g = Graphics.FromHdcInternal(nmcd.hdc);
            Rectangle rc = new Rectangle(nmcd.rc.left, nmcd.rc.top,
                nmcd.rc.right - nmcd.rc.left, nmcd.rc.bottom - nmcd.rc.top);
            switch (nmcd.dwDrawStage)
            {
                case User32.CDDS_PREPAINT:
                    result = User32.CDRF_NOTIFYITEMDRAW;
                    break;
                case User32.CDDS_PREPAINT | User32.CDDS_ITEM:
                    if (nmcd.dwItemSpec == User32.TBCD_CHANNEL)
                    {
                        if (m_ShowChannel)
                        {
                            if (m_BackgroundAreas.Count == 0)
                            {
                                //Draw channel if not user defined.
                                ControlPaint.DrawBorder3D(g, rc, Border3DStyle.Sunken);
                            }
                            else
                            {
                                // For right-to-left horizontal bars, the band area is widened by
                                // the channel's left offset.
                                if (RightToLeft == RightToLeft.Yes && Orientation == Orientation.Horizontal)
                                {
                                    rc.Width = rc.Width + rc.Left;
                                }
                                DrawBackgroundArea(m_BackgroundAreas, g, rc);
                            }
                            if (m_ValueBackgroundAreas.Count > 0)
                            {
                                // The thumb rectangle from TBM_GETTHUMBRECT narrows rc to the
                                // value side of the thumb.
                                Rectangle rcThumb = new Rectangle();
								User32.SendMessage(Handle, User32.TBM_GETTHUMBRECT, 0, ref rcThumb);
								if (Orientation == Orientation.Vertical)
								{
									// The top moves to the thumb height while the bottom stays
									// where it was: rc top 10 and height 100 with thumb height 20
									// give Y 20 and height 90, so the bottom is still 110.
									int top = rc.Y;
									rc.Y = rcThumb.Height;
									rc.Height = (rc.Height - rc.Y) + top;
								}
								else
								{
									if (RightToLeft == RightToLeft.Yes)
									{											
										int left = rc.X;
										rc.X = rcThumb.Width;
										rc.Width = Width - rcThumb.Width - left;                                        
									}
									else
									{
                                        // Left to right, the band ends at the thumb's left edge.
                                        rc.Width = rcThumb.Left;											
									}
								}
                                DrawBackgroundArea(m_ValueBackgroundAreas, g, rc);
                            }
                        }
                        result = User32.CDRF_SKIPDEFAULT;
                    }
                    else
                    {
                        if (nmcd.dwItemSpec == User32.TBCD_THUMB)
                        {
                            if (m_SliderImage != null)
                            {
								g.DrawImage(m_SliderImage, rc);
                                result = User32.CDRF_SKIPDEFAULT;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            g.Dispose();
            return result;
        }
    }
}
