/*
 * Draws a Windows Forms dial gauge: a main arc from a start angle through a clockwise sweep,
 * coloured band arcs inside it, tick images, numeric labels, optional limiter images at both ends,
 * and a rotated pointer image that shows Value within the Minimum to Maximum range. SetDevice
 * takes a GXProperty from DataIOSource and copies its range. StartListenEvents then subscribes
 * OnPropertyChanged, which filters each event and runs PropertyChanged, either directly or through
 * BeginInvoke, to convert and store the new Value. Setters store their value and call UpdateView,
 * which invalidates at once when UpdateFrequency is 0 and otherwise leaves repainting to the
 * timer. Layout setters (angles, widths, center, tick frequency) try the candidate value with
 * TestDraw, an offscreen paint, and restore the old value and throw when that fails.
 * OnPaintBackground computes m_ArcDiagonal and m_Scaler, and OnPaint uses both, so the background
 * pass has to run first.
 */
using System;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.Device.Editor;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Globalization;
using System.Drawing.Design;
using System.Drawing;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Gauge control.
    /// </summary>
    [Serializable]
    [ToolboxItem(false)]
    [GXDataIOSourceAttribute(false, GXDataIOSourceType.Activity, GXProperty.AvailableTargets.All, GXDataIOSourceType.Activity | GXDataIOSourceType.Property, 2)]
    [GXToolboxItem(16, typeof(GXGauge), typeof(GXGauge), "GaugeTxt", "GeneralTxt", 0)]
    [Designer(typeof(GXDesigner))]
    [ToolboxBitmap(typeof(GXGauge))]
	public class GXGauge : UserControl, IGXComponent
    {
        /// <summary>
        /// The data source of the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        [Description("The data source of the control.")]
        [Editor(typeof(UITextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        public GXDataIOSource DataIOSource
        {
            // The constructor assigns this. SetDevice reads its Action and Target, and the Maximum
            // and Value getters read its Target in design mode, so it is expected to stay non-null
            // for the life of the control.
            get;
            set;
        }

        /// <summary>
        /// Validate component.
        /// </summary>
        public void Validate(GXTaskCollection tasks)
        {   
            // Both checks read the public getters, so the bounds are already multiplied by
            // TickMultiplier and, in design mode, come from the bound property. The checks are
            // independent: a Maximum of 0 with a Minimum of 5 adds two tasks.
            if (this.Maximum == 0)
            {
                tasks.Add(new GXTask(this, "Maximum", "Value is not set."));
            }
            if (this.Maximum < this.Minimum)
            {
                tasks.Add(new GXTask(this, "Maximum", "Maximum is smaller than minimum."));
            }
            UpdateView();
        }

        //Called before load.
        public void BeforeLoad(object device)
        {
            // While m_Loading is true, the Minimum and Maximum setters skip their ordering checks,
            // so stored settings can be applied in either order. For example, Minimum 20 can be
            // loaded while m_Maximum still holds the default 10. Only AfterLoad clears the flag.
            this.m_Loading = true;
        }

        /// <summary>
        /// Called after load. 
        /// </summary>
        public void AfterLoad(object device)
        {
            this.m_Loading = false;
        }

        /// <summary>
        /// Is item modified.
        /// </summary>
        /// <returns>Returns true if item is dirty.</returns>
        public bool IsDirty()
        {
            // The gauge keeps no modified state of its own, so it reports false unconditionally.
            return false;
        }

        /// <summary>
        /// Start listen events.
        /// </summary>
        /// <param name="listen">Is class listen or not.</param>
        public void StartListenEvents(bool listen)
        {
            // m_Property is filled by SetDevice only when the data source targets a GXProperty, so
            // SetDevice has to run before StartListenEvents(true). Without a bound property both
            // subscribing and unsubscribing do nothing.
            if (m_Property == null)
            {
                return;
            }
            if (listen)
            {
                m_Property.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                // Feeds the handler once at subscription time with the All status, through the
                // same filters as a real update, so the gauge can take the property's current
                // value without waiting for the next change.
                OnPropertyChanged(this, new GXPropertyEventArgs(m_Property, PropertyStates.All));
            }
            else
            {
                // Unsubscribing with a fresh delegate works because delegate equality compares the
                // target object and method, not the delegate instance.
                m_Property.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
            }

        }

        /// <summary>
        /// This method is called when application is closed.
        /// </summary>
        public void ClearComponentData()
        {            
        }

        /// <summary>
        /// Set device target.
        /// </summary>
        /// <param name="target"></param>
        public void SetDevice(object target)
        {            
            // The timer is created on the first call only. Later calls reuse it and do not attach
            // a second Tick handler.
            if (m_UpdateTimer == null)
            {
                m_UpdateTimer = new System.Windows.Forms.Timer();
                m_UpdateTimer.Tick += new EventHandler(m_UpdateTimer_Tick);
                UpdateFrequency = m_UpdateFrequency;
            }

            // Timer setup is done lazily here. UpdateFrequency only starts it if it already
            // exists, so a frequency set before SetDevice starts it above.
            if(Convert.ToInt64(DataIOSource.Action) == (long)GXProperty.AvailableTargets.All)
            {
                // If the target is not a GXProperty, the cast yields null, so m_Property is
                // cleared and StartListenEvents will not subscribe. When Action does not match,
                // m_Property keeps whatever an earlier call assigned.
                m_Property = DataIOSource.Target as GXProperty;
                if (m_Property != null)
                {
                    // Minimum is applied before Maximum, and each setter compares against the
                    // other stored bound unless m_Loading is set. A property range lying wholly
                    // above the current maximum, such as 20..30 against the default 0..10, is
                    // therefore accepted only while loading.
                    Object tmp = m_Property.Minimum;
                    if(tmp != null)
                        Minimum = Convert.ToDouble(tmp);
                    tmp = m_Property.Maximum;
                    if (tmp != null)
                        Maximum = Convert.ToDouble(tmp);
                }
            }
        }

        /// <summary>
        /// Property is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyChanged(object sender, EventArgs e)
        {
            try
            {
                // Any failure here, including event args of another type (the cast gives null), a
                // failed read or a value that will not convert to double, is caught below. The
                // error goes to the property's device when both exist and is otherwise dropped.
                GXPropertyEventArgs it = e as GXPropertyEventArgs;                
                // UseUIValue on the data source decides which form of the property's value
                // GetValue returns.
                object tmp = it.Item.GetValue(this.DataIOSource.UseUIValue);
                // The Value setter multiplies by TickMultiplier and clamps to the scaled range, so
                // an out-of-range reading moves the pointer to the nearest end instead of failing.
                this.Value = Convert.ToDouble(tmp);
            }
            catch (Exception ex)
            {
                //Notify user if implemented.
                if (m_Property != null && m_Property.Device != null)
                {
                    if (m_Property.Device != null)
                    {
                        m_Property.Device.NotifyError(this, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Property is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChanged(object sender, EventArgs e)
        {
            try
            {
                GXPropertyEventArgs it = e as GXPropertyEventArgs;                
                // Events that only report a read, a request or an update status are ignored, so
                // the pointer moves only when the property signals a value change.
                if ((it.Status & (PropertyStates.Read | PropertyStates.Request | PropertyStates.Update)) != 0)
                {
                    return;
                }
                // BeginInvoke needs a window handle, so changes that arrive before the handle
                // exists are dropped rather than queued.
                if (!IsHandleCreated)
                {
                    return;
                }
                if ((it.Status & PropertyStates.ValueChanged) == 0)
                {
                    return;
                }
                // A visible control, or a change raised on another thread, is updated on the UI
                // thread asynchronously. A hidden one is set directly on its own thread.
                if (this.Visible || InvokeRequired)
                {
                    BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[] { sender, e });
                }
                else
                {
                    PropertyChanged(sender, e);
                }
            }
            catch (Exception ex)
            {
                // Failures while filtering or dispatching are shown through GXCommon.ShowError.
                // Failures inside PropertyChanged itself are reported to the device instead.
                GXCommon.ShowError(ex);
            }
        }

        #region Enabled
        /// <summary>
        /// This wrapper and the ones below it, through RightToLeft, only delegate to the base
        /// member; their Browsable(false) attribute keeps them out of the property grid.
        /// </summary>
        [Browsable(false)]
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }
        #endregion
        #region TabStop
        [Browsable(false)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }
        #endregion
        #region TabIndex
        [Browsable(false)]
        public new int TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                base.TabIndex = value;
            }
        }
        #endregion
        #region AutoScroll
        [Browsable(false)]
        public override bool AutoScroll
        {
            get
            {
                return base.AutoScroll;
            }
            set
            {
                base.AutoScroll = value;
            }
        }
        #endregion
        #region AutoScrollMargin
        [Browsable(false)]
        public new Size AutoScrollMargin
        {
            get
            {
                return base.AutoScrollMargin;
            }
            set
            {
                base.AutoScrollMargin = value;
            }
        }
        #endregion
        #region AutoScrollMinSize
        [Browsable(false)]
        public new Size AutoScrollMinSize
        {
            get
            {
                return base.AutoScrollMinSize;
            }
            set
            {
                base.AutoScrollMinSize = value;
            }
        }
        #endregion
        #region Text
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        #endregion
        #region ForeColor
        [Browsable(false)]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }
        #endregion
        #region RightToLeft
        [Browsable(false)]
        public override RightToLeft RightToLeft
        {
            get
            {
                return base.RightToLeft;
            }
            set
            {
                base.RightToLeft = value;
            }
        }
        #endregion
        /// <summary>
        /// The designer and any list that shows this control display its Name rather than the type
        /// name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #region Colors
        /// <summary>
        /// BackgroundColors-property.
        /// </summary>
        [Category("Background Areas")]
        [Browsable(true)]
        [Description("Collection of colors for value range arc inside the main arc.")]
        [DefaultValue(null)]
        public GXGaugeItemCollection BackgroundAreas
        {
            get
            {
                return m_BackgroundAreas;
            }
            set
            {
                // The value is handed to Copy on the collection built in the constructor instead
                // of replacing the field, so the instance that DrawInnerArcs enumerates stays the
                // same object.
                m_BackgroundAreas.Copy(value);
            }
        }

        /// <summary>
        /// ValueBackgroundAreas-property.
        /// </summary>
        [Category("Background Areas")]
        [Browsable(true)]
        [Description("Collection of colors for value range arc inside the main arc. These are shown up to current value only.")]
        [DefaultValue(null)]
        public GXGaugeItemCollection ValueBackgroundAreas
        {
            get
            {
                return m_ValueBackgroundAreas;
            }
            set
            {
                // Same copy-into-existing pattern as BackgroundAreas. These areas are drawn only
                // up to the current Value.
                m_ValueBackgroundAreas.Copy(value);
            }
        }

        /// <summary>
        /// BackgroundAreaWidth-property.
        /// </summary>
        [Category("Background Areas")]
        [Description("Width of the background color area.")]
        public int BackgroundAreaWidth
        {
            get
            {
                return m_BackgroundAreaWidth;
            }
            set
            {
                // The range check needs the computed diagonal, so it applies only once the control
                // is created. The width must then be above 0 and at most half of m_ArcDiagonal:
                // with a 200 px diagonal, 100 is the largest accepted width. Before creation,
                // TestDraw also passes, so any width is stored.
                if (Created)
                {
                    if (value > m_ArcDiagonal / 2f || value <= 0)
                    {
                        throw new Exception("Invalid inner arc width.");
                    }
                }
                int oldValue = m_BackgroundAreaWidth;
                m_BackgroundAreaWidth = value;
                // The candidate width is stored first so that TestDraw paints with it. If painting
                // throws, the previous width is put back before the exception is raised.
                if (!TestDraw())
                {
                    m_BackgroundAreaWidth = oldValue;
                    throw new Exception("Invalid inner arc width.");
                }
                UpdateView();
            }
        }
        #endregion

        #region TickTextPos
        /// <summary>
        /// TickTextPos-property.
        /// </summary>
        [Category("Tick")]
        [Description("Position of the tick text related to the main arc.")]
        public TickTextType TickTextPosition
        {
            get
            {
                return m_TickTextPosition;
            }
            set
            {
                m_TickTextPosition = value;
                UpdateView();
            }
        }
        #endregion

        #region TickImagePosition
        /// <summary>
        /// TickImagePosition-property.
        /// </summary>
        [Category("Tick")]
        [Description("Position of the tick related to the main arc.")]
        public TickImageType TickImagePosition
        {
            get
            {
                return m_TickImagePosition;
            }
            set
            {
                m_TickImagePosition = value;
                UpdateView();
            }
        }
        #endregion
         
        #region CenterPoint
        /// <summary>
        /// CenterPoint-property.
        /// </summary>
        [Category("Layout")]
        [Description("Center point of the gauge. (X%, Y%)")]
        public Point CenterPoint
        {
            get
            {
                // Converts the pixel center back to percent of the current size, rounded. For
                // example, X 136 in a 272 px wide control reads as 50.
                return new Point(
                    (int) Math.Round(((double) m_CenterPoint.X / (double)Width) * 100),
                    (int) Math.Round(((double) m_CenterPoint.Y / (double)Height) * 100)
                );
            }
            set
            {
                // When the control is too small, the setter returns silently and keeps the old
                // center.
                if (Width <= 1 || Height <= 0)
                {
                    return;
                }
                if (value.X > 100 || value.X < 0 || value.Y > 100 || value.Y < 0)
                {
                    throw new Exception("Invalid center point value. Remember to set center point in percentage (0-100).");
                }
                Point oldValue = m_CenterPoint;
                // Percent becomes pixels with truncation: 50% of 272 is 136, and 33% of 264 is
                // 87.12, which becomes 87.
                m_CenterPoint = new Point(
                    (int) ((float) value.X * (float) Width / 100f),
                    (int) ((float) value.Y * (float) Height / 100f)
                );
                if (!TestDraw())
                {
                    m_CenterPoint = oldValue;
                    throw new Exception("Invalid center point value. Remember to set center point in percentage (0-100).");
                }
                // OnResize sets m_Resizing before reapplying the saved percent, so a resize-driven
                // call leaves m_OldCenterPoint alone and clears the flag. A direct assignment
                // records the new percent there, and later resizes reapply it so the center keeps
                // its relative position.
                if(!m_Resizing)
                {
                    m_OldCenterPoint = CenterPoint;
                }
                else
                {
                    m_Resizing = false;
                }
                // A non-empty m_CenterProcPoint tells OnResize that a center has been set. Because
                // Point(0, 0) equals Point.Empty, a center of 0%, 0% reads as unset, and a resize
                // then moves the center back to the middle.
                m_CenterProcPoint = CenterPoint;
                UpdateView();
            }
        }
        #endregion

        #region Minimum
        /// <summary>
        /// Minimum-property.
        /// </summary>
        [Category("Data")]
        [Description("Minimum value of the gauge")]
        [ReadOnly(false)]
        public double Minimum
        {
            get
            {
                // In design mode with a bound GXProperty, the property's own Minimum is shown,
                // scaled by TickMultiplier. A value that will not convert shows as 0. Otherwise
                // the stored m_Minimum is scaled: 2 with a multiplier of 10 reads as 20.
                if (this.DesignMode && DataIOSource != null)
                {
                    GXProperty prop = DataIOSource.Target as GXProperty;
                    if (prop != null)
                    {
                        try
                        {
                            if (prop.Minimum == null)
                            {
                                return m_Minimum * TickMultiplier;
                            }
                            return Convert.ToDouble(prop.Minimum) * TickMultiplier;
                        }
                        catch
                        {
                            return 0 * TickMultiplier;
                        }
                    }
                }
                return m_Minimum * TickMultiplier;
            }
            set
            {
                double newMin = value;
                // In design mode the grid works in scaled units, so the entry is divided back: 20
                // with a multiplier of 10 stores 2 and reads back as 20. At runtime the value is
                // stored as given, and the getter returns it multiplied.
                if (this.DesignMode)
                {
                    newMin = value / TickMultiplier;
                }
                // The comparison uses the stored, unscaled m_Maximum, not the Maximum getter.
                if (!this.m_Loading && newMin >= m_Maximum)
                {
                    throw new Exception("Minimum value must be lower that maximum.");
                }
                m_Minimum = newMin;
                UpdateView();
            }
        }
        #endregion

        #region Maximum
        /// <summary>
        /// Maximum-property.
        /// </summary>
        /// <remarks>
        /// If maximum is smaller than minimum exception is thrown.
        /// </remarks>
        [Category("Data")]
        [Description("Maximum value of the gauge")]
        [ReadOnly(false)]
        public double Maximum
        {
            get
            {
                // Mirrors the Minimum getter, except that a conversion failure falls back to 10,
                // the default maximum, before scaling.
                if (this.DesignMode)
                {
                    GXProperty prop = DataIOSource.Target as GXProperty;
                    if (prop != null)                    
                    {
                        try
                        {
                            if (prop.Maximum == null)
                            {
                                return m_Maximum * TickMultiplier;
                            }
                            return Convert.ToDouble(prop.Maximum) * TickMultiplier;
                        }
                        catch
                        {
                            return 10 * TickMultiplier;
                        }
                    }
                }
                return m_Maximum * TickMultiplier;
            }
            set
            {
                double newMax = value;
                if (this.DesignMode)
                {
                    newMax = value / TickMultiplier;
                }
                // The new maximum must exceed the stored m_Minimum unless m_Loading is set. Equal
                // bounds are rejected because OnPaint and the tick math divide by the range.
                if (!this.m_Loading && newMax <= m_Minimum)
                {
                    throw new Exception("Maximum value must be higher than minimum.");
                }
                m_Maximum = newMax;
                UpdateView();
            }
        }
        #endregion

        #region Value
        /// <summary>
        /// Value-property.
        /// </summary>
        /// <remarks>
        /// If value does not fit into maximum or minimum range it will
        /// rounded to maximum or minumum value accordingly.
        /// </remarks>
        [Browsable(false)]
        public double Value
        {
            get
            {
                // The designer shows the bound property's DefaultValue, scaled. Failing that, it
                // shows the midpoint of the current range, so 0..10 places the pointer at 5.
                if (this.DesignMode)
                {
                    GXProperty prop = DataIOSource.Target as GXProperty;
                    if (prop != null)
                    {
                        try
                        {
                            if (prop.DefaultValue != null)
                            {
                                return Convert.ToDouble(prop.DefaultValue) * TickMultiplier;
                            }
                        }
                        catch
                        {
                        }
                    }
                    return (Minimum + Maximum) / 2;
                }
                // At runtime the stored value is returned as is, because the setter has already
                // multiplied it by TickMultiplier.
                return m_Value;
            }
            set
            {
                // The input is scaled first and then clamped against the scaled bounds. With
                // multiplier 1 and range 0..10, 12 becomes 10 and -3 becomes 0. A NaN input fails
                // every comparison, so m_Value keeps its previous value, though the view is still
                // refreshed.
                double newValue = (value * TickMultiplier);
                if (newValue <= Maximum && newValue >= Minimum)
                {
                    m_Value = newValue;
                }
                else if (newValue >= this.Maximum)
                {
                    m_Value = this.Maximum;
                }
                else if (newValue <= this.Minimum)
                {
                    m_Value = this.Minimum;
                }                
                UpdateView();
            }
        }
        #endregion

        #region UpdateFrequency
        /// <summary>
        /// UpdateFrequency-property.
        /// </summary>
        [Category("Behavior")]
        [Description("How ofter image is updated in milliseconds. 0 means that image is updated instantly.")]
        [DefaultValue(0)]
        [TypeConverter(typeof(GXNumberEnumeratorConverter))]
        [GXNumberEnumeratorConverter(typeof(GXUpdateEnum))]
        public int UpdateFrequency
        {
            get
            {
                return m_UpdateFrequency;
            }
            set
            {
                // Zero means repaint on every change through UpdateView. A positive value is a
                // timer interval in milliseconds, and UpdateView then stops invalidating, so
                // repaints happen only on timer ticks.
                if (value < 0)
                {
                    throw new Exception("Value must be over zero.");
                }
                m_UpdateFrequency = value;
                // Until SetDevice creates the timer, only the field is stored. SetDevice later
                // reassigns the stored frequency to start the timer.
                if (m_UpdateTimer != null)
                {
                    if (value == 0)
                    {
                        m_UpdateTimer.Stop();
                    }
                    else
                    {
                        // Timer.Interval must be positive, which the zero branch above guarantees.
                        m_UpdateTimer.Interval = value;
                        m_UpdateTimer.Start();
                    }
                }
            }
        }
        #endregion        

        #region StartAngle
        /// <summary>
        /// StartAngle-property.
        /// </summary>
        [Category("Layout")]
        [Description("Starting angle of the gauge. Zero point is at positive X-axis and ascending direction counterclockwise.")]
        public double StartAngle
        {
            get
            {
                return m_StartAngle;
            }
            set
            {
                // The candidate angle is stored before TestDraw so that the offscreen paint uses
                // it. The 0 to 359 range is checked after drawing, and both kinds of failure
                // restore the previous angle.
                double oldValue = m_StartAngle;
                m_StartAngle = value;
                if (!TestDraw() || m_StartAngle < 0 || m_StartAngle > 359)
                {
                    m_StartAngle = oldValue;
                    throw new Exception("Invalid start angle value.");
                }
                UpdateView();
            }
        }
        #endregion

        #region SweepAngle
        /// <summary>
        /// SweepAngle-property.
        /// </summary>
        [Category("Layout")]
        [Description("Sweep angle of the gauge. Ascending direction is clockwise.")]
        public double SweepAngle
        {
            get
            {
                return m_SweepAngle;
            }
            set
            {
                // The sweep runs clockwise from StartAngle and is limited to 0 to 360. A full 360
                // makes the maximum label coincide with the minimum label, so OnPaintBackground
                // omits it.
                double oldValue = m_SweepAngle;
                m_SweepAngle = value;
                if (!TestDraw() || m_SweepAngle < 0 || m_SweepAngle > 360)
                {
                    m_SweepAngle = oldValue;
                    throw new Exception("Invalid sweep angle value.");
                }
                UpdateView();
            }
        }
        #endregion

        #region ArcColor
        /// <summary>
        /// ArcColor-property.
        /// </summary>
        [Category("Appearance")]
        [Description("Color of the main arc.")]
        public System.Drawing.Color ArcColor
        {
            get
            {
                return m_ArcPen.Color;
            }
            set
            {
                // A new Pen is built rather than changing the existing one, because the initial
                // pen is the shared stock Pens.Black, whose properties cannot be changed.
                m_ArcPen = new Pen(value, m_ArcPen.Width);
                UpdateView();
            }
        }
        #endregion

        #region ArcWidth
        /// <summary>
        /// ArcWidth-property.
        /// </summary>
        [Category("Appearance")]
        [Description("Width of the main arc.")]
        public double ArcWidth
        {
            get
            {
                return m_ArcPen.Width;
            }
            set
            {
                // The range check runs only once the control is created and has a diagonal larger
                // than 1 px. Within it, the width must be above 0 and no larger than the full
                // diagonal. Otherwise only TestDraw decides.
                if (Created)
                {
                    if (m_ArcDiagonal <= 1)
                    {
                    }
                    else if (value > m_ArcDiagonal || value <= 0)
                    {
                        throw new Exception("Invalid arc width");
                    }
                }
                double oldValue = m_ArcPen.Width;
                m_ArcPen = new Pen(m_ArcPen.Color, (float)value);
                if (!TestDraw())
                {
                    // The restore keeps the colour from the rejected pen and only puts back the
                    // old width.
                    m_ArcPen = new Pen(m_ArcPen.Color, (float)oldValue);
                    throw new Exception("Invalid arc width.");
                }
                UpdateView();
            }
        }
        #endregion

        #region BackgroundImage
        [Browsable(true)]
        public override Image BackgroundImage
        {
            get
            {
                return m_BackgroundImage;
            }
            set
            {
                // Any Image that is not a Bitmap fails this cast with InvalidCastException.
                // MakeTransparent changes the caller's bitmap in place.
                m_BackgroundImage = (Bitmap)value;
                if (m_BackgroundImage != null)
                {
                    m_BackgroundImage.MakeTransparent();
                }
                UpdateView();
            }
        }
        #endregion

        #region BackgroundImageLayout
        /// <summary>
        /// The gauge stretches its own background image in OnPaintBackground, so the layout setting
        /// stays hidden from the grid.
        /// </summary>
        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                base.BackgroundImageLayout = value;
            }
        }
        #endregion

        #region PointerImage
        /// <summary>
        /// PointerImage-property.
        /// </summary>
        [DefaultValue(typeof(Image), null)]
        [Category("Appearance")]
        [Description("Image used as pointer.")]
        public Bitmap PointerImage
        {
            get
            {
                return m_PointerImage;
            }
            set
            {
                // Null falls back to the built-in pointer. If that is missing, a 7 by 100 bitmap
                // holding a red vertical line is drawn instead. A pointer image is always kept
                // because the paint code divides by its Height.
                m_PointerImage = value;
                if (m_PointerImage != null)
                {
                    m_PointerImage.MakeTransparent();
                }
                else if (m_DummyPointer != null)
                {
                    m_PointerImage = m_DummyPointer;
                }
                else
                {
                    Bitmap image = new Bitmap(7, 100);
                    Graphics g = Graphics.FromImage(image);
                    g.DrawLine(new Pen(Brushes.Red, 4), 4, 0, 4, 100);
                    m_PointerImage = image;
                }
                UpdateView();
            }
        }
        #endregion        

        #region LimiterImage
        /// <summary>
        /// LimiterImage-property.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Image), null)]
        [Description("Image used as limiter at minimum and maximum.")]
        public System.Drawing.Image LimiterImage
        {
            get
            {
                return m_LimiterImage;
            }
            set
            {
                // Null is allowed and simply means no limiter images are drawn at the arc ends.
                m_LimiterImage = (Bitmap)value;
                if (m_LimiterImage != null)
                {
                    m_LimiterImage.MakeTransparent();
                }
                UpdateView();
            }
        }
        #endregion

        #region TickImage
        /// <summary>
        /// TickImage-property.
        /// </summary>
        [DefaultValue(typeof(Image), null)]
        [Category("Tick")]
        [Description("Image used as tick.")]
        public System.Drawing.Image TickImage
        {
            get
            {
                return m_TickImage;
            }
            set
            {
                // Null falls back to the built-in tick. Without one, tick drawing is switched off,
                // because the tick code draws m_TickImage directly.
                m_TickImage = (Bitmap)value;
                if (m_TickImage != null)
                {
                    m_TickImage.MakeTransparent();
                }
                else if (m_DummyTick != null)
                {
                    m_TickImage = m_DummyTick;
                }
                else
                {
                    m_TickImagePosition = TickImageType.Off;
                }
                UpdateView();
            }
        }
        #endregion

        #region TickFrequency
        /// <summary>
        /// TickFrequency-property.
        /// </summary>
        [Category("Tick")]
        [Description("Frequency of ticks on the main arc.")]
        public double TickFrequency
        {
            get
            {
                return m_TickFrequency;
            }
            set
            {
                // Zero or negative values make OnPaintBackground throw, so once the control is
                // created TestDraw rejects them and the old frequency returns. Before creation any
                // value is stored.
                double oldValue = m_TickFrequency;
                m_TickFrequency = value;
                if (!TestDraw())
                {
                    m_TickFrequency = oldValue;
                    throw new Exception("Invalid tick frequency.");
                }
                UpdateView();
            }
        }
        #endregion

        #region TickDecimalCount
        /// <summary>
        /// TickDecimalCount-property.
        /// </summary>
        [Category("Tick")]
        [Description("Decimal count of tick values.")]
        public int TickDecimalCount
        {
            get
            {
                return m_TickDecimalCount;
            }
            set
            {
                m_TickDecimalCount = value;
                // The "f" format used for every label takes its digit count from this provider.
                // With 2 decimals, a tick at 3 prints as 3.00. NumberFormatInfo accepts only 0 to
                // 99.
                m_TickDecimalProvider.NumberDecimalDigits = m_TickDecimalCount;
                UpdateView();
            }
        }
        #endregion

        #region TickMultiplier
        /// <summary>
        /// TickMultiplier-property.
        /// </summary>
        [Category("Tick")]
        [Description("Multiplier to scale tick values.")]
        public double TickMultiplier
        {
            get
            {
                return m_TickMultiplier;
            }
            set
            {        
                // The bounds reported by Minimum and Maximum change with the multiplier, so every
                // area edge below is rescaled by the ratio of new to old. Going from 1 to 10 turns
                // an area from 2 to 4 into one from 20 to 40.
                double oldMultiplier = m_TickMultiplier;
                if (value <= 0)
                {
                    throw new Exception("TickMultiplier must be over zero.");
                }
                m_TickMultiplier = value;
                UpdateView();                
                foreach (GXGaugeArc arc in this.ValueBackgroundAreas)
                {
                    arc.Start = arc.Start * (value /oldMultiplier);
                    arc.End = arc.End * (value / oldMultiplier);
                }
                foreach (GXGaugeArc arc in this.BackgroundAreas)
                {
                    arc.Start = arc.Start * (value / oldMultiplier);
                    arc.End = arc.End * (value / oldMultiplier);
                }
                UpdateView();
            }
        }
        #endregion
                
        #region CounterClockwise
        /// <summary>
        /// CounterClockwise-property.
        /// </summary>
        [Category("Layout")]
        [Description("The ascension direction of values.")]
        public bool CounterClockwise
        {
            get
            {
                return m_CounterClockwise;
            }
            set
            {
                // Reverses where values lie along the arc: Minimum moves to the sweep's end and
                // Maximum to StartAngle. The pointer, ticks, labels and bands all read this flag.
                m_CounterClockwise = value;
                UpdateView();
            }
        }
        #endregion           

        #region Font
        /// <summary>
        /// Font-property.
        /// </summary>
        [Category("Tick")]
        [Browsable(true)]
        [Description("The font of number characters around the gauge control.")]
        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The same font draws the tick labels and is measured by CalculateSafetyMargin to
                // reserve room for outside labels.
                base.Font = value;
            }
        }        
        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Before any center has been set, the center follows the middle of the new size.
            // Otherwise the saved percent is reapplied through the CenterPoint setter, which
            // recomputes pixels for the new size and, seeing m_Resizing, leaves the saved percent
            // unchanged.
            if (m_CenterProcPoint == Point.Empty)
            {
                m_CenterPoint = new Point(Width / 2, Height / 2);
            }
            else
            {
                m_Resizing = true;
                this.CenterPoint = m_OldCenterPoint;
            }
        }

        /// <summary>
        /// OnPaint-method (override).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // OnPaintBackground clears this flag after a complete background pass.
            if (m_BackPaintFailed)
            {
                return;
            }

            try
            {
                // Calculate the angle that the pointer has to turn.
                double turnAngle = 0;
                // The result is a Graphics rotation in degrees, applied to a pointer image that
                // points up from the center. Clockwise, with start 202.5, sweep 225 and range
                // 0..10: Value 0 gives -112.5 (lower left), 5 gives 0 (straight up) and 10 gives
                // 112.5 (lower right). The counterclockwise branch swaps the two ends.
                if (this.Maximum - Minimum != 0)
                {
                    if (m_CounterClockwise)
                    {
                        turnAngle = -m_SweepAngle / (this.Maximum - Minimum);
                        turnAngle *= this.Value - Minimum;
                        turnAngle -= (m_StartAngle - 90) - m_SweepAngle;
                    }
                    else
                    {
                        turnAngle = m_SweepAngle / (this.Maximum - Minimum);
                        turnAngle *= this.Value - Minimum;
                        turnAngle += 90 - m_StartAngle;
                    }
                }
                m_OldTurnAngle = turnAngle;

                // Create a graphics variable to draw gauge pointer
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // Rotate is prepended to the translation, so points are rotated about the origin
                // before being moved, which turns the pointer around the gauge center.
                Matrix mat = new Matrix();
                mat.Translate((float)m_CenterPoint.X, (float)m_CenterPoint.Y, MatrixOrder.Append);
                mat.Rotate((float)turnAngle);
                g.Transform = mat;

                // m_Scaler comes from the last background pass, so the pointer's height equals
                // half the arc diagonal. With a 180 px diagonal, the 7 by 100 fallback becomes 6
                // by 90 px after Convert.ToInt32 rounding.
                int height = Convert.ToInt32(m_PointerImage.Height * m_Scaler);
                int width = Convert.ToInt32(m_PointerImage.Width * m_Scaler);
                // With a custom pointer image, a black line from the center out to 90% of the arc
                // radius is drawn under it. The image is drawn after this branch in both cases.
                if (m_PointerImage.Equals(m_DummyPointer))
                {
                    // The image rectangle ends at the origin, so its bottom edge sits on the
                    // center and it extends outward along the rotated up direction.
                    g.DrawImage(m_PointerImage, -width / 2,
                        -height,
                        width, height);
                }
                else
                {
                    g.DrawLine(Pens.Black, 0, 0, 0, -m_ArcDiagonal * 0.9f / 2);
                }
                
                g.DrawImage(m_PointerImage, -width / 2,
                    -height,
                    width, height);
            }
            catch
            {
                // Any paint failure hides the control instead of propagating. As a result,
                // TestDraw detects failures only from OnPaintBackground, because OnPaint never
                // throws.
                Hide();
            }
        }

        /// <summary>
        /// OnPaintBackground-method (override).
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {

            // Create a graphics variable to draw background and gauge
            Graphics g = pevent.Graphics;
            // The surface is cleared to BackColor before the image or the base background is drawn
            // over it.
            g.Clear(this.BackColor);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Draw background image if it exists.
            if (m_BackgroundImage != null)
            {
                g.DrawImage(
                    m_BackgroundImage,
                    new Rectangle(0, 0, this.Width, this.Height),
                    0,
                    0,
                    m_BackgroundImage.Width,
                    m_BackgroundImage.Height,
                    GraphicsUnit.Pixel
                    );
            }
            else
            {
                base.OnPaintBackground(pevent);
            }

            // The diagonal is recomputed on every background paint from the current size, center
            // and angles, and every later step depends on it.
            CalculateArcDiagonal();
            // When no room remains, the surface is cleared to white and the main arc is skipped,
            // but labels and ticks are still attempted.
            if (m_ArcDiagonal <= 0)
            {
                g.Clear(Color.White);
            }
            // Calculate the scaler value for pointer image.
            m_Scaler = (m_ArcDiagonal / 2);
            m_Scaler /= m_PointerImage.Height;

            // Update the areas of rectangle with new diagonal.
            int distanceFromTop = m_CenterPoint.Y - (m_ArcDiagonal / 2);
            int distanceFromLeft = m_CenterPoint.X - (m_ArcDiagonal / 2);

            // The angles are rounded in place to two decimals, so painting also changes the stored
            // StartAngle and SweepAngle.
            m_StartAngle = Math.Round(m_StartAngle, 2);
            m_SweepAngle = Math.Round(m_SweepAngle, 2);

            // Draw the arc
            if (m_ArcDiagonal > 0)
            {
                // GDI+ measures arc angles clockwise, so the counterclockwise StartAngle is
                // negated. A positive sweep then runs clockwise toward the arc's end.
                g.DrawArc(m_ArcPen, new Rectangle(distanceFromLeft, distanceFromTop, m_ArcDiagonal, m_ArcDiagonal), -(float)m_StartAngle, (float)m_SweepAngle);
            }
            DrawInnerArcs(g, distanceFromLeft, distanceFromTop);

            Matrix mat = new Matrix();
            int height, width;
            // Limiters are drawn pointing up and rotated by 90 minus StartAngle to reach the arc
            // start. The prepended extra sweep rotation then carries the second one to the arc
            // end. Their placement does not depend on CounterClockwise.
            if (m_LimiterImage != null)
            {
                height = Convert.ToInt32(m_LimiterImage.Height * m_Scaler);
                width = Convert.ToInt32(m_LimiterImage.Width * m_Scaler);
                mat.Translate((float)m_CenterPoint.X, (float)m_CenterPoint.Y, MatrixOrder.Append);
                mat.Rotate(90 - (float)m_StartAngle);
                g.Transform = mat;
                g.DrawImage(m_LimiterImage, -width / 2,
                    -height,
                    width, height);
                mat.Rotate((float)m_SweepAngle);
                g.Transform = mat;
                g.DrawImage(m_LimiterImage, -width / 2,
                    -height,
                    width, height);
            }
            // Check test frequency validity so to avoid endless loop.
            if (m_TickFrequency <= 0)
            {
                throw new Exception("Tick Frequency too low");
            }
            // Tick images scale with the pointer factor. Without a tick image both sizes stay 0.
            int tickHeight = 0, tickWidth = 0;
            if (m_TickImage != null)
            {
                tickHeight = Convert.ToInt32(m_TickImage.Height * m_Scaler);
                tickWidth = Convert.ToInt32(m_TickImage.Width * m_Scaler);
            }
            int distOffTick = 0;
            // distOffTick is how far the tick image reaches past the arc radius, because ticks are
            // drawn from radius plus distOffTick inward. Inside keeps the tick within the arc,
            // Middle centres it on the arc and Outside places it wholly outside.
            switch (m_TickImagePosition)
            {
                case TickImageType.Inside:                    
                    distOffTick = 0;
                    break;                
                case TickImageType.Middle: 
                    distOffTick = tickHeight / 2;
                    break;
                case TickImageType.Outside: 
                    distOffTick = tickHeight;
                    break;
                case TickImageType.Off:                
                    distOffTick = 0;
                    break;
            }            
            // The label offset from the arc radius clears whichever reaches farther: half the arc
            // pen or the tick. Inside labels also clear the band width. With pen 4, band 4 and a
            // 10 px Middle tick: inside gives 5 - 10 - 4 = -9, and outside gives 5.
            int additDistTxt = 0;
            if (m_TickTextPosition == TickTextType.Inside)
            {                
                if (tickHeight - distOffTick < m_ArcPen.Width / 2f)
                {
                    additDistTxt = -(int)(m_ArcPen.Width / 2f + m_BackgroundAreaWidth);
                }
                else
                {
                    additDistTxt = distOffTick - tickHeight - m_BackgroundAreaWidth;
                }
            }
            else if (m_TickTextPosition == TickTextType.Outside)
            {                                
                if (distOffTick < m_ArcPen.Width / 2f)
                {
                    additDistTxt = (int)(m_ArcPen.Width / 2f);
                }
                else
                {
                    additDistTxt = distOffTick;
                }
            }
            // The matrix is reset to a pure translation because labels are placed with explicit
            // trigonometry, not by rotating the text.
            mat.Reset();
            mat.Translate((float)m_CenterPoint.X, (float)m_CenterPoint.Y, MatrixOrder.Append);
            g.Transform = mat;
            double turnAngle = 0;
            // Angles here are in degrees, and dividing by this constant converts them to the
            // radians that Math.Cos and Math.Sin expect.
            double degreesPerRadian = 57.29577951308232;
            double tmpValue = m_TickFrequency;
            // Intermediate labels sit at each multiple of the frequency strictly inside the range;
            // the two ends are labelled separately below. With 0..10 and frequency 1, the values
            // are 1 through 9. Accumulating the frequency in floating point can drift slightly,
            // which the "f" format hides.
            while (tmpValue < (Maximum - Minimum))
            {
                if (m_CounterClockwise)
                {
                    // In screen coordinates, where positive angles turn clockwise, -StartAngle
                    // points at the arc start. Clockwise with start 202.5, sweep 225, range 10 and
                    // offset 5: 112.5 - 202.5 = -90 degrees, which is straight up.
                    turnAngle = ((-m_SweepAngle / (Maximum - Minimum)) * tmpValue
                        - (m_StartAngle - m_SweepAngle)) / degreesPerRadian;
                }
                else
                {
                    turnAngle = ((m_SweepAngle / (Maximum - Minimum)) * tmpValue
                        - m_StartAngle) / degreesPerRadian;
                }
                // The new NumberFormatInfo carries invariant separators, so labels do not follow
                // the machine's culture. With 1 decimal, 2.5 prints as 2.5.
                string valueText = (Minimum + tmpValue).ToString("f", m_TickDecimalProvider);                                
                WriteTextByAngle(valueText, turnAngle, additDistTxt, g);

                tmpValue += m_TickFrequency;
            }
            // Finally print minimum and maximum values.
            {
                string valueText;
                double angle;
                valueText = Minimum.ToString("f", m_TickDecimalProvider);
                angle = 0;
                // The minimum label sits at the arc start when clockwise and at its end when
                // counterclockwise. The maximum label below takes the opposite end.
                if (m_CounterClockwise)
                {
                    angle = (m_SweepAngle - m_StartAngle) / degreesPerRadian;
                }
                else
                {
                    angle = -m_StartAngle / degreesPerRadian;
                }                
                WriteTextByAngle(valueText, angle, additDistTxt, g);

                valueText = Maximum.ToString("f", m_TickDecimalProvider);
                if (m_CounterClockwise)
                {
                    angle = -m_StartAngle / degreesPerRadian;
                }
                else
                {
                    angle = (m_SweepAngle - m_StartAngle) / degreesPerRadian;
                }
                // A full 360-degree sweep puts the maximum at the same spot as the minimum, so its
                // label is skipped there.
                if (m_SweepAngle < 360)
                {
                    WriteTextByAngle(valueText, angle, additDistTxt, g);
                }
            }

            if (m_TickImagePosition != TickImageType.Off)
            {
                // Counterclockwise ticks start from the arc end (90 - start + sweep) and step
                // backward; clockwise ticks start at the arc start and step forward. The step is
                // sweep / range * frequency, so 225 / 10 * 1 = 22.5 degrees, and the loop covers
                // only values strictly between the ends.
                if (m_CounterClockwise)
                {                    
                    mat.Rotate((float)(90 - m_StartAngle + m_SweepAngle));
                    mat.Rotate(-(float)(m_SweepAngle / (Maximum - Minimum) * m_TickFrequency));
                    for (double tmpValue2 = Minimum + m_TickFrequency; tmpValue2 < Maximum; tmpValue2 += m_TickFrequency)
                    {
                        g.Transform = mat;
                        g.DrawImage(
                            m_TickImage,
                            -tickWidth / 2,
                            -distOffTick - m_ArcDiagonal / 2,
                            tickWidth,
                            tickHeight);
                        mat.Rotate(-(float)(m_SweepAngle / (Maximum - Minimum) * m_TickFrequency));
                    }
                }
                else
                {
                    mat.Rotate(-(float)m_StartAngle + 90);
                    mat.Rotate((float)(m_SweepAngle / (Maximum - Minimum) * m_TickFrequency));                
                    for (double tmpValue2 = Minimum + m_TickFrequency; tmpValue2 < Maximum; tmpValue2 += m_TickFrequency)
                    {
                        g.Transform = mat;
                        g.DrawImage(
                            m_TickImage,
                            -tickWidth / 2,
                            -distOffTick - m_ArcDiagonal / 2,
                            tickWidth,
                            tickHeight);
                        mat.Rotate((float)(m_SweepAngle / (Maximum - Minimum) * m_TickFrequency));
                    }
                }

                // After a reset to the center, one tick is drawn at the arc start and, after
                // rotating by the full sweep, one at the arc end, whatever the direction.
                mat.Reset();
                mat.Translate((float)m_CenterPoint.X, (float)m_CenterPoint.Y, MatrixOrder.Append);
                mat.Rotate(-(float)m_StartAngle + 90);
                g.Transform = mat;
                g.DrawImage(
                    m_TickImage,
                    -tickWidth / 2,
                    -distOffTick - m_ArcDiagonal / 2,
                    tickWidth,
                    tickHeight);
                mat.Rotate((float)m_SweepAngle);
                g.Transform = mat;
                g.DrawImage(
                    m_TickImage,
                    -tickWidth / 2,
                    -distOffTick - m_ArcDiagonal / 2,
                    tickWidth,
                    tickHeight);
            }
            m_BackPaintFailed = false;
        }
        // Timer's Tick-event
        private void m_UpdateTimer_Tick(object sender, EventArgs e)
        {
            // Each tick repaints unconditionally, whether or not Value has changed since the last
            // frame.
            this.Invalidate();
        }

        #region Methods

        /// <summary>
        /// CalculateArcDiagonal-method.
        /// </summary>
        private void CalculateArcDiagonal()
        {
            try
            {
                // fromQuadrant is the quarter that contains the start angle, and toQuadrant counts
                // how many axis directions the clockwise sweep crosses. Default start 202.5 and
                // sweep 225: from 2, to 2, then the remainder test 67.5 + 45 >= 90 raises it to 3.
                int fromQuadrant = (int)m_StartAngle / 90;
                int toQuadrant = (int)m_SweepAngle / 90;
                if (m_StartAngle % 90 == 0)
                {
                    // A start exactly on an axis also touches that axis, so it is counted. Start
                    // 180 with sweep 180 checks left, top and right.
                    toQuadrant++;
                }
                // If sweep angle goes into new quadrant add 1 to toQuadrant.
                if (
                    Math.Abs(m_StartAngle % 90 - 90) % 90 +
                    m_SweepAngle % 90
                    >= 90)
                {
                    toQuadrant++;
                }
                // Width plus Height is larger than any edge distance, so the first case checked
                // always replaces it.
                int shortestRadius = Width + Height;
                int quad = 0;

                for (int i = 0; i < toQuadrant; i++)
                {
                    quad = 0;
                    if (fromQuadrant - i >= 0)
                    {
                        quad = fromQuadrant - i;
                    }
                    else
                    {
                        // Walking clockwise below quadrant 0 wraps around: fromQuadrant 0 with i =
                        // 1 checks quadrant 3.
                        quad = 4 + (fromQuadrant - i);
                    }
                    switch (quad)
                    {
                        // Each case is the distance from the center to the edge along the axis at
                        // quad × 90 degrees: 0 is right, 1 is top, 2 is left and 3 is bottom. For
                        // 272 by 264 centred at (136, 132), the axes 180, 90 and 0 give 136, 132
                        // and 136, so 132 wins.
                        case 0:
                            if (Width - m_CenterPoint.X < shortestRadius)
                            {
                                shortestRadius = Width - m_CenterPoint.X;
                            }
                            break;
                        case 1:
                            if (m_CenterPoint.Y < shortestRadius)
                            {
                                shortestRadius = m_CenterPoint.Y;
                            }
                            break;
                        case 2:
                            if (m_CenterPoint.X < shortestRadius)
                            {
                                shortestRadius = m_CenterPoint.X;
                            }
                            break;
                        case 3:
                            if (Height - m_CenterPoint.Y < shortestRadius)
                            {
                                shortestRadius = Height - m_CenterPoint.Y;
                            }
                            break;
                        default:
                            throw new Exception("Unknown direction in CalculateArcDiagonal()");
                    }
                }
                // Check the impact of the start of the arc
                if (m_StartAngle % 90 != 0)
                {
                    // Arc ends that are not on an axis can hit a side between the axes, so the
                    // distance along the end's own angle is also checked. The default end at -22.5
                    // degrees is measured this way.
                    int dist = CalculateDistanceByAngle(m_StartAngle);
                    if (dist < shortestRadius)
                    {
                        shortestRadius = dist;
                    }
                }
                // Check the impact of the end of the arc
                if ((m_StartAngle - m_SweepAngle) % 90 != 0)
                {
                    int dist = CalculateDistanceByAngle(m_StartAngle - m_SweepAngle);
                    if (dist < shortestRadius)
                    {
                        shortestRadius = dist;
                    }
                }
                // Next, calculate some safety margin because the bottom 
                // of the pointer could be out of the image.                            
                int safetyPx = CalculateSafetyMargin(shortestRadius);
                // The safety margin is removed from the radius before doubling. A radius of 132
                // with a 30 px margin gives a diagonal of 204.
                m_ArcDiagonal = 2 * (shortestRadius - safetyPx);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: CalculateArcDiagonal");
            }
        }

        /// <summary>
        /// CalculateSafetyMargin-method.
        /// </summary>
        private int CalculateSafetyMargin(int shortestRadius)
        {
            int margin = 0;
            try
            {
                double count = shortestRadius;
                // This predicts the factor OnPaintBackground will use if the diagonal is twice the
                // given radius, before the diagonal is known.
                double scaler = count / m_PointerImage.Height;
                // The width of the maximum label, which is measured only when labels are outside,
                // is the amount of room reserved for text beyond the arc.
                string tmp = this.Maximum.ToString("f", m_TickDecimalProvider);
                // Graphics is used only to count sufficient distance margin
                int textWidth = 0;
                if (m_TickTextPosition == TickTextType.Outside)
                {
                    using (Graphics g = this.CreateGraphics())
                    {
                        textWidth = Convert.ToInt32(g.MeasureString(tmp, this.Font).Width);
                    }
                }                
                int tickDist = 0;
                // Without a tick image, positioned ticks cannot be drawn, so the position is
                // switched to Off through the property before it is used below.
                if (m_TickImage == null && TickImagePosition != TickImageType.Off)
                {
                    TickImagePosition = TickImageType.Off;
                }
                // The tick term is the larger of the scaled tick extent outside the radius and
                // half the arc pen. Middle counts half the tick height, Outside counts all of it,
                // and the other positions count only the pen.
                if (TickImagePosition == TickImageType.Middle)
                {
                    if (scaler * m_TickImage.Height / 2 > m_ArcPen.Width / 2f)
                    {
                        tickDist = (int)(scaler * m_TickImage.Height / 2);
                    }
                    else
                    {
                        tickDist = (int)(m_ArcPen.Width / 2f);
                    }
                }
                else if (TickImagePosition == TickImageType.Outside)
                {
                    tickDist = m_TickImage.Height;
                    if (scaler * m_TickImage.Height > m_ArcPen.Width / 2f)
                    {
                        tickDist = (int)(scaler * m_TickImage.Height);
                    }
                    else
                    {
                        tickDist = (int)(m_ArcPen.Width / 2f);
                    }
                }
                else
                {
                    tickDist = (int)(m_ArcPen.Width / 2f);
                }                
                // The margin is the tick term plus the label width plus 4 px. A 13 px tick extent
                // and a 15 px label reserve 32 px.
                int point1 = tickDist + textWidth + 4;
                int point2 = tickDist + textWidth + 4;
                margin = Math.Max(point1, point2);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: CalculateSafetyMargin");
            }
            return margin;
        }

        /// <summary>
        /// CalculateDistanceByAngle-method.
        /// </summary>
        private int CalculateDistanceByAngle(double angle)
        {
            try
            {
                // Callers pass StartAngle or StartAngle minus SweepAngle, which stays between -360
                // and 359 under the setter ranges, so one addition of 360 brings it into 0 to 359.
                // For example, -22.5 becomes 337.5.
                if (angle < 0)
                {
                    angle += 360;
                }
                double degreesPerRadian = 57.29577951308232;
                int relativeWidth = 0;
                int relativeHeight = 0;
                bool oppositeY = false;

                // Start calculating
                switch ((int)(angle / 90))
                {
                    // For each quadrant, relativeWidth and relativeHeight are the distances to the
                    // vertical and horizontal edges the ray can reach. In quadrants 1 and 3 the
                    // angle is measured from the other axis, which oppositeY flags.
                    case 0:
                        relativeWidth = Width - m_CenterPoint.X;
                        relativeHeight = m_CenterPoint.Y;
                        break;
                    case 1:
                        relativeWidth = m_CenterPoint.X;
                        relativeHeight = m_CenterPoint.Y;
                        oppositeY = true;
                        break;
                    case 2:
                        relativeWidth = m_CenterPoint.X;
                        relativeHeight = Height - m_CenterPoint.Y;
                        break;
                    case 3:
                        relativeWidth = Width - m_CenterPoint.X;
                        relativeHeight = Height - m_CenterPoint.Y;
                        oppositeY = true;
                        break;
                    default:
                        throw new Exception("Unknown angle in CalculateDistanceByAngle()");
                }
                double angleInRad = angle / degreesPerRadian;
                // Reference line slope
                double lineSlope = Math.Abs(Math.Sin(angleInRad) / Math.Cos(angleInRad));
                double relativeAngle = 0;
                if (oppositeY)
                {
                    // relativeAngle is always the ray's angle to the horizontal axis: 120 degrees
                    // gives 60, and 337.5 gives 22.5.
                    relativeAngle = ((90 - (angle % 90)) / degreesPerRadian);
                }
                else
                {
                    relativeAngle = ((angle % 90) / degreesPerRadian);
                }
                double distance = 0;
                // For 337.5 degrees with 136 px to the right and 132 px to the bottom: 136 × 0.414
                // = 56.3, which is not above 132, so the distance is 136 / cos(22.5°) ≈ 147.
                // Callers skip axis-aligned angles.
                if (relativeWidth * lineSlope > relativeHeight)
                {
                    distance = relativeHeight / Math.Sin(relativeAngle);
                }
                else
                {
                    distance = relativeWidth / Math.Cos(relativeAngle);
                }
                return Convert.ToInt32(distance);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: CalculateDistanceByAngle");
            }
        }

        /// <summary>
        /// DrawInnerArcs-method.
        /// </summary>
        private void DrawInnerArcs(Graphics g,
            int distanceFromLeft,
            int distanceFromTop)
        {
            try
            {
                // Insetting by half of the band width plus the pen width, and shrinking by the
                // full sum, puts the band's outer edge against the arc pen's inner edge. A 200 px
                // diagonal with band 4 and pen 4 gives a 192 px square, so the band spans radius
                // 94 to 98 and the pen 98 to 102.
                int borWidth = (int)m_ArcPen.Width;
                // Rectangle where inside arcs are drawn.
                Rectangle wRect = new Rectangle(
                    distanceFromLeft + (m_BackgroundAreaWidth + borWidth) / 2,
                    distanceFromTop + (m_BackgroundAreaWidth + borWidth) / 2,
                    m_ArcDiagonal - m_BackgroundAreaWidth - borWidth,
                    m_ArcDiagonal - m_BackgroundAreaWidth - borWidth);
                // Draw background color areas.
                foreach (GXGaugeArc arc in m_BackgroundAreas)
                {
                    DrawInnerArc(g, arc, wRect);
                }

                // Draw value background color areas and only until current value.
                foreach (GXGaugeArc arc in m_ValueBackgroundAreas)
                {
                    // Value areas ending at or below Value are drawn whole; an area spanning Value
                    // is drawn only up to Value; areas that begin at or above Value are skipped.
                    // With Value 6: 2..4 is whole, 5..8 is drawn to 6, and 7..9 is not drawn.
                    if (arc.End <= Value && arc.End > Minimum)
                    {
                        DrawInnerArc(g, arc, wRect);
                    }
                    else if (arc.Start < Value && arc.End >= Value)
                    {
                        DrawInnerArc(g, arc, Value, wRect);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: DrawInnerArcs");
            }
        }

        /// <summary>
        /// DrawInnerArc-method.
        /// </summary>
        private void DrawInnerArc(
            Graphics g,
            GXGaugeArc arc,
            Rectangle rect)
        {
            try
            {
                double start = 0;
                // Area starts below Minimum are clamped, so an area beginning under the range
                // starts drawing at the arc start.
                if (arc.Start < this.Minimum)
                {
                    start = this.Minimum;
                }
                else
                {
                    start = arc.Start;
                }
                double aStart = 0;
                if (m_CounterClockwise)
                {
                    // Counterclockwise angles come back negative from GetArcAngleByValue and count
                    // back from the arc end, which is why the sweep is added. Clockwise with start
                    // 202.5, range 0..10 and area 2..4: start = -202.5 + 45 = -157.5 and sweep =
                    // 45.
                    aStart = -m_StartAngle + GetArcAngleByValue(start - Minimum) + m_SweepAngle;
                }
                else
                {
                    aStart = -m_StartAngle + GetArcAngleByValue(start - Minimum);
                }
                double aSweep = GetArcAngleByValue(arc.End - start);
                aStart = Math.Round(aStart, 2);
                aSweep = Math.Round(aSweep, 2);
                Pen mPen = new Pen(arc.Color, m_BackgroundAreaWidth);
                // Clockwise bands of 2 degrees or less are not drawn. Counterclockwise sweeps are
                // negative, so the flag lets them through, and an empty rectangle is never passed
                // to DrawArc.
                if (aSweep > 2 || m_CounterClockwise)
                {
                    if (rect.Width > 0 && rect.Height > 0)
                    {
                        g.DrawArc(mPen, rect, (float)aStart, (float)aSweep);
                    }
                }
                mPen.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: DrawInnerArc");
            }
        }

        /// <summary>
        /// DrawInnerArc-method.
        /// </summary>
        private void DrawInnerArc(Graphics g, 
            GXGaugeArc arc, 
            double value,
            Rectangle rect)
        {
            double aStart = 0;
            double aSweep = 0;
            double start = 0;
            try
            {
                if (arc.Start < this.Minimum)
                {
                    start = this.Minimum;
                }
                else
                {
                    start = arc.Start;
                }
                if (m_CounterClockwise)
                {
                    aStart = -m_StartAngle + GetArcAngleByValue(start - Minimum) + m_SweepAngle;
                }
                else
                {
                    aStart = -m_StartAngle + GetArcAngleByValue(start - Minimum);
                }
                // Same mapping as the full-area overload, except that the band stops at the given
                // value instead of the area's end.
                aSweep = GetArcAngleByValue(value - start);
                aStart = Math.Round(aStart, 2);
                aSweep = Math.Round(aSweep, 2);
                Pen mPen = new Pen(arc.Color, m_BackgroundAreaWidth);
                if (aSweep > 2 || m_CounterClockwise)
                {
                    if (rect.Width > 0 && rect.Height > 0)
                    {
                        g.DrawArc(mPen, rect, (float)aStart, (float)aSweep);
                    }
                }
                mPen.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: DrawInnerArc");
            }
        }

        /// <summary>
        /// Returns the arc angle that matches the given value range.
        /// </summary>
        private double GetArcAngleByValue(double value)
        {
            try
            {
                double angle = 0;
                // The factor is degrees per unit of value: 225 over a range of 10 gives 22.5, so
                // an offset of 2 maps to 45 degrees, or -45 counterclockwise.
                double valfac = m_SweepAngle / ((Maximum - Minimum));
                if (m_CounterClockwise)
                {
                    angle = -valfac * value;
                }
                else
                {
                    angle = valfac * value;
                }
                return angle;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "\r\nFunction: GetArcAngleByValue");
            }
        }

        /// <summary>
        /// Writes the tick labels for each tick which occurs every frequency 
        /// tick along the line that is the turn angle passed.
        /// Insures that these labels will not overlap with the gauge.
        /// </summary>
        /// <param name="text">String to be drawn on the surface provided.</param>
        /// <param name="turnAngle">Angle in radians which passes through text.</param>
        /// <param name="extraDistance">Amount of distance in addition to the boundary provided by the gauge arc diagonal.</param>
        /// <param name="g">Agent referenced for text drawing and sizing information.</param>
        void WriteTextByAngle(
            String text,
            double turnAngle,
            int extraDistance,
            Graphics g)
        {
            if (this.TickTextPosition == TickTextType.Off)
            {
                return;
            }
            SizeF tmpSize = g.MeasureString(text, this.Font);
            int dist = 0;
            // Labels are anchored on a circle of half the diagonal plus the caller's offset, which
            // may be negative for inside labels.
            dist += m_ArcDiagonal / 2 + extraDistance;
            double aW = 0;
            double aH = 0;
            double aX = 0;
            int posX = 0;
            int posY = 0;
            if (TickTextPosition == TickTextType.Outside)
            {
                // For outside labels, aW is 0 on the right side and 1 on the left, so left-hand
                // labels shift by their full width away from the arc. aX is 1 at the top and 0 at
                // the bottom, moving top labels up by 1.5 × Font.Size, which approximates the text
                // height.
                aW = ((Math.Cos(turnAngle) - 1) * -0.5);
                aH = -Math.Sin(turnAngle);
                aX = -(Math.Sin(turnAngle) - 1) / 2;
                posX = Convert.ToInt32(Math.Cos(turnAngle) * dist
                    - aW * tmpSize.Width);
                posY = Convert.ToInt32(Math.Sin(turnAngle) * dist
                    - aX * Font.Size * 1.5);
            }
            else
            {
                // For inside labels, aW is -1 on the right and 0 on the left, pulling text inward.
                // aH is +0.5 at the top and -1.5 at the bottom, so labels move down near the top
                // and up near the bottom, toward the center.
                aW = ((Math.Cos(turnAngle) + 1) * -0.5);
                aH = -Math.Sin(turnAngle) - 0.5;
                aX = (Math.Sin(turnAngle) - 1);
                posX = Convert.ToInt32(Math.Cos(turnAngle) * dist
                    + aW * tmpSize.Width);
                posY = Convert.ToInt32(Math.Sin(turnAngle) * dist
                    + aH * Font.Size);
            }
            // Write text.                    
            g.DrawString(text, Font, Brushes.Black, posX, posY);
        }

        /// <summary>
        /// UpdateView-method.
        /// </summary>
        public void UpdateView()
        {
            // With a timer interval set, changes are left for the next timer tick to paint, which
            // limits how often the gauge redraws.
            if (m_UpdateFrequency == 0)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// TestDraw-method.
        /// </summary>
        private bool TestDraw()
        {
            // Before the control is created, there is no diagonal to test against, so every
            // candidate is accepted without drawing.
            if (!Created)
            {
                return true;
            }
            try
            {
                // A zero-sized control makes the Bitmap constructor throw, which also counts as a
                // failed test. The background pass stores m_ArcDiagonal, m_Scaler and the rounded
                // angles, so those side effects remain after the test.
                Bitmap image = new Bitmap(Width, Height);
                Graphics g = Graphics.FromImage(image);
                PaintEventArgs e = new PaintEventArgs(g, new Rectangle(0, 0, image.Width, image.Height));
                OnPaintBackground(e);
                OnPaint(e);
                g.Dispose();
                image.Dispose();
            }
            catch
            {
                return false;
            }
            return true;
        }

        #endregion        

        /// <summary>
        /// Unused enum but needed for number enumerator to work
        /// due to current editor handling.
        /// </summary>
        enum GXUpdateEnum
        {
            Instantly = 0
        }

        #region Attributes        
        /// <summary>
        /// TickTextType enum.
        /// </summary>
        public enum TickTextType
        {
            /// <summary>
            /// Off makes WriteTextByAngle return at once and leaves label width out of the safety
            /// margin. Inside and Outside choose the offset side computed in OnPaintBackground.
            /// </summary>
            Off,
            Outside,
            Inside
        }

        /// <summary>
        /// TickImageType enum.
        /// </summary>
        public enum TickImageType
        {
            /// <summary>
            /// Off skips all tick images, and CalculateSafetyMargin forces it whenever there is no
            /// tick image.
            /// </summary>
            Off,
            Outside,
            Inside,
            Middle
        }
        /// <summary>
        /// The bound property set by SetDevice. It is used for event subscription and for reaching
        /// the device when errors are reported.
        /// </summary>
        Quarinix.Device.GXProperty m_Property = null;
        private System.ComponentModel.Container m_Components = null;        

        private System.Drawing.Bitmap m_BackgroundImage = null;
        private System.Drawing.Bitmap m_PointerImage = null;
        private System.Drawing.Bitmap m_LimiterImage = null;
        private Bitmap m_TickImage = null;        

        /// <summary>
        /// The tick step is in the same units as the scaled Minimum and Maximum and must stay above
        /// 0 for painting to succeed.
        /// </summary>
        private double m_TickFrequency = 1;
        private bool m_CounterClockwise = false;
        /// <summary>
        /// The default angles put the arc ends at 202.5 and -22.5 degrees, symmetric about the top,
        /// with 135 degrees open at the bottom.
        /// </summary>
        private double m_StartAngle = 202.5;
        private double m_SweepAngle = 225;
        /// <summary>
        /// Recomputed on each background paint as half the diagonal over the pointer height, and
        /// applied to every image the gauge draws.
        /// </summary>
        private double m_Scaler = 1;
        /// <summary>
        /// The getters multiply these bounds by TickMultiplier, whereas m_Value is stored already
        /// multiplied.
        /// </summary>
        private double m_Minimum = 0;
        private double m_Maximum = 10;
        private double m_Value = 5;
        private int m_UpdateFrequency = 0;
        /// <summary>
        /// The arc's diameter in pixels, computed by CalculateArcDiagonal. It stays 0 until the
        /// first background paint.
        /// </summary>
        private int m_ArcDiagonal = 0;
        private double m_TickMultiplier = 1;
        private int m_TickDecimalCount = 0;
        private double m_OldTurnAngle = 0;
        /// <summary>
        /// Starts as the shared stock pen, so both the colour and width setters replace the pen and
        /// never modify it.
        /// </summary>
        private Pen m_ArcPen = Pens.Black;
        /// <summary>
        /// The center is kept in pixels here, while the CenterPoint property exposes it in percent
        /// of the control size.
        /// </summary>
        private Point m_CenterPoint = Point.Empty;
        /// <summary>
        /// Holds the last center percent applied. Point.Empty marks that no center has been set
        /// yet.
        /// </summary>
        private Point m_CenterProcPoint = Point.Empty;
        private TickTextType m_TickTextPosition = TickTextType.Outside;
        private TickImageType m_TickImagePosition = TickImageType.Middle;
        /// <summary>
        /// A new NumberFormatInfo has invariant separators; only its decimal digit count is
        /// changed, by TickDecimalCount.
        /// </summary>
        private NumberFormatInfo m_TickDecimalProvider = new NumberFormatInfo();
        private GXGaugeItemCollection m_ValueBackgroundAreas;
        private GXGaugeItemCollection m_BackgroundAreas;
        private int m_BackgroundAreaWidth = 4;        
        private System.Windows.Forms.Timer m_UpdateTimer;
        /// <summary>
        /// The built-in resource bitmaps, used whenever null is assigned to PointerImage or
        /// TickImage. OnPaint also compares against the pointer bitmap to decide whether to draw a
        /// needle line.
        /// </summary>
        private Bitmap m_DummyPointer;
        private Bitmap m_DummyTick = null;
        /// <summary>
        /// The center percent chosen by the user, reapplied by OnResize so the center keeps its
        /// relative position.
        /// </summary>
        private Point m_OldCenterPoint = new Point(0, 0);
        private bool m_BackPaintFailed = false;
        private bool m_Resizing = false;
        /// <summary>
        /// Set between BeforeLoad and AfterLoad to let Minimum and Maximum be loaded in any order.
        /// </summary>
        private bool m_Loading = false;
        
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
		public GXGauge()
		{            
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            try
            {                
                // The collections are created with this control as owner before anything can
                // paint, because DrawInnerArcs enumerates them on every background pass.
                DataIOSource = new GXDataIOSource(this);
                m_ValueBackgroundAreas = new GXGaugeItemCollection(this);
                m_BackgroundAreas = new GXGaugeItemCollection(this);
                BackColor = Color.WhiteSmoke;
                m_TickDecimalProvider.NumberDecimalDigits = m_TickDecimalCount;
                // With UserPaint and AllPaintingInWmPaint, both paint overrides run within the
                // paint message, background first. Double buffering avoids flicker, and
                // ResizeRedraw repaints the whole gauge after each size change.
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.SupportsTransparentBackColor, true);            

                m_DummyPointer = Quarinix.DeviceUICtrls.Properties.Resources.GaugePointer;
                m_DummyPointer.MakeTransparent();
                // The pointer image has to be set before any paint, because the background pass
                // divides by its height.
                m_PointerImage = m_DummyPointer;

                m_DummyTick = Quarinix.DeviceUICtrls.Properties.Resources.GaugeTick;                
                m_DummyTick.MakeTransparent();
                m_TickImage = m_DummyTick;

                TabStop = false;
                // InitializeComponent's resize has already centred the gauge at half size. Setting
                // 50, 50 here also records the percent that later resizes reapply. Because the
                // control is not created yet, TestDraw accepts it without drawing.
                CenterPoint = new Point(50, 50);
            }
            catch (Exception ex)
            {
                throw new Exception("Constructor: " + ex.Message);
            }
		}

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Components != null)
                {
                    m_Components.Dispose();
                }
                // The timer exists only if SetDevice ran, so it is disposed only when present.
                if (m_UpdateTimer != null)
                {
                    m_UpdateTimer.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region WindowsFormDesignerGenerateCode

        /// <summary>
        ///  InitializeComponent())
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "GXGauge";
            this.Size = new System.Drawing.Size(272, 264);
        }
        #endregion
    }
}
