using System;
using Quarinix.Device.Editor;
using System.ComponentModel;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Used to show Quarinix Base Dialog.
    /// </summary>
    [Serializable]
    [Designer(typeof(Quarinix.Device.Editor.GXDesigner))]
    [GXDataIOSource(false, 0, Quarinix.Device.GXProperty.AvailableTargets.Value, GXDataIOSourceType.Property | GXDataIOSourceType.IO | GXDataIOSourceType.Method | GXDataIOSourceType.Static | GXDataIOSourceType.ViewCommand | GXDataIOSourceType.String | GXDataIOSourceType.Double, 0)]
    [System.Drawing.ToolboxBitmap(typeof(Quarinix.DeviceUICtrls.GXForm))]
    public class GXForm : Quarinix.DeviceUICtrls.GXDialog, IGXComponent
    {
        /// <summary>
        /// -1 means the form has not been added to a control yet; Index replaces it once it is.
        /// </summary>
        private int m_Index = -1;

        public GXForm()
        {
            // Created here so DataIOSource is never null after construction, even before a target
            // is chosen.
            DataIOSource = new GXDataIOSource(this);
            // Screens are shown borderless. FormBorderStyle is hidden from the property grid, so
            // the designer cannot change this default.
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            // Content larger than the form can be scrolled. AutoScroll is hidden from the grid, so
            // scrolling stays on unless code turns it off.
            AutoScroll = true;
        }

        /// <summary>
        /// The data source of the control.
        /// </summary>
        [Browsable(true)]
        public override Quarinix.Device.Editor.GXDataIOSource DataIOSource
        {
            // This override keeps its own storage. Browsable(true) keeps it in the property grid
            // while the window settings below are hidden.
            get;
            set;
        }

        /// <summary>
        /// Set target device where dialog monitors for changes.
        /// </summary>
        /// <param name="dev">Target device or property.</param>
        public override void SetDevice(object dev)
        {
        }

        /// <summary>
        /// Index is set when component is added to the control.
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                // Any value is stored as given, including -1.
                m_Index = value;
            }
        }

        /// <summary>
        /// Gets or sets the border style for the form.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.FormBorderStyle FormBorderStyle
        {
            // This and the following "new" properties only forward to the base Form. Each is
            // re-declared to attach Browsable(false), which hides it from the property grid. Code
            // that reaches the form through a Form reference still uses the base property, so
            // runtime behaviour is unchanged.
            get
            {
                return base.FormBorderStyle;
            }
            set
            {
                base.FormBorderStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets the starting position of the form at run time.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.FormStartPosition StartPosition
        {
            get
            {
                return base.StartPosition;
            }
            set
            {
                base.StartPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the form's window state.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.FormWindowState WindowState
        {
            get
            {
                return base.WindowState;
            }
            set
            {
                base.WindowState = value;
            }
        }

        /// <summary>
        /// Gets or sets the button on the form that is clicked when the user presses the ENTER key.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.IButtonControl AcceptButton
        {
            get
            {
                return base.AcceptButton;
            }
            set
            {
                base.AcceptButton = value;
            }
        }

        /// <summary>
        /// Gets or sets the button control that is clicked when the user presses the ESC key.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.IButtonControl CancelButton
        {
            get
            {
                return base.CancelButton;
            }
            set
            {
                base.CancelButton = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a control box is displayed in the caption bar of the form.
        /// </summary>
        [Browsable(false)]
        public new bool ControlBox
        {
            get
            {
                return base.ControlBox;
            }
            set
            {
                base.ControlBox = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a Help button should be displayed in the caption box of the form.
        /// </summary>
        [Browsable(false)]
        public new bool HelpButton
        {
            get
            {
                return base.HelpButton;
            }
            set
            {
                base.HelpButton = value;
            }
        }

        /// <summary>
        /// Gets or sets the style of the size grip to display in the lower-right corner of the form.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.SizeGripStyle SizeGripStyle
        {
            get
            {
                return base.SizeGripStyle;
            }
            set
            {
                base.SizeGripStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog is displayed with auto scroll mode.
        /// </summary>
        [Browsable(false)]
        public new bool AutoScroll
        {
            // Hidden so the designer cannot undo the AutoScroll = true set in the constructor.
            get
            {
                return base.AutoScroll;
            }
            set
            {
                base.AutoScroll = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the auto-scroll margin.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Size AutoScrollMargin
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

        /// <summary>
        /// Gets or sets the minimum size of the auto-scroll.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Size AutoScrollMinSize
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

        /// <summary>
        /// Gets or sets the location of dialog.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Point Location
        {
            // Position and size limits are hidden, so the designer cannot place or constrain the
            // screen as a free window.
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum size the dialog can be resized to.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Size MaximumSize
        {
            get
            {
                return base.MaximumSize;
            }
            set
            {
                base.MaximumSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size the dialog can be resized to.
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Size MinimumSize
        {
            get
            {
                return base.MinimumSize;
            }
            set
            {
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon for the dialog. 
        /// </summary>
        [Browsable(false)]
        public new System.Drawing.Icon Icon
        {
            get
            {
                return base.Icon;
            }
            set
            {
                base.Icon = value;
            }
        }

        /// <summary>
        /// Gets or sets the menu that is displayed in the dialog.
        /// </summary>
        [Browsable(false)]
        public new System.Windows.Forms.MainMenu Menu
        {
            get
            {
                return base.Menu;
            }
            set
            {
                base.Menu = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog appears in the Windows taskbar.
        /// </summary>
        [Browsable(false)]
        public new bool ShowInTaskbar
        {
            // Hidden together with TopMost and the caption-bar buttons, because a borderless
            // screen shows none of them.
            get
            {
                return base.ShowInTaskbar;
            }
            set
            {
                base.ShowInTaskbar = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog should be displayed as a top-level window.
        /// </summary>
        [Browsable(false)]
        public new bool TopMost
        {
            get
            {
                return base.TopMost;
            }
            set
            {
                base.TopMost = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the maximize button is displayed in the caption bar of the dialog.
        /// </summary>
        [Browsable(false)]
        public new bool MaximizeBox
        {
            get
            {
                return base.MaximizeBox;
            }
            set
            {
                base.MaximizeBox = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the minimize button is displayed in the caption bar of the dialog.
        /// </summary>
        [Browsable(false)]
        public new bool MinimizeBox
        {
            get
            {
                return base.MinimizeBox;
            }
            set
            {
                base.MinimizeBox = value;
            }
        }
    }
}
