using System;
using System.ComponentModel;
using System.Drawing;
using Quarinix.Device;
using Quarinix.Device.Editor;
using System.Windows.Forms;
using Quarinix.Device.Properties;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Summary description for GXDialog.
    /// </summary>
    [
    GXDataIOSourceAttribute(true, GXDataIOSourceType.GetOnly, GXProperty.AvailableTargets.Client, GXDataIOSourceType.All, 0),
    Designer(typeof(GXDesigner)), ToolboxBitmap(typeof(GXDialog))
    ]
    [Serializable]
    public class GXDialog : System.Windows.Forms.Form, IGXComponent
    {
        //Cancel button identifier.
        public long CancelButtonID = 0;
        //OK button identifier.
        public long AcceptButtonID = 0;

        /// <summary>
        /// Only stores the value for the designer; it does not change Visible.
        /// </summary>
        private bool m_Viewalbe = true;

        public GXDialog()
            : base()
        {
            // The dialog starts hidden; it shows only when Visible is set or it is shown.
            Visible = false;
            this.ShowInTaskbar = false;
            this.Cursor = Cursors.Default;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// These members hide the base ones only to keep them out of the designer's property grid;
        /// the values still pass straight to the base form.
        /// </summary>
        [Browsable(false)]
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        [Browsable(false)]
        public virtual string ContextHelpID
        {
            get
            {
                // The help ID is the full type name, so each derived dialog has its own help ID.
                return GetType().FullName;
            }
        }

        /// <summary>
        /// The accept button is saved as a reference to the button, not as its own properties.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public new IButtonControl AcceptButton
        {
            get { return base.AcceptButton; }
            set { base.AcceptButton = value; }
        }

        [Browsable(true)]
        public new IButtonControl CancelButton
        {
            get { return base.CancelButton; }
            set { base.CancelButton = value; }
        }

        [Browsable(false)]
        public new bool KeyPreview
        {
            get { return base.KeyPreview; }
            set { base.KeyPreview = value; }
        }

        [Browsable(false)]
        public new FormBorderStyle FormBorderStyle
        {
            get { return base.FormBorderStyle; }
            set { base.FormBorderStyle = value; }
        }

        [Browsable(false)]
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        [Browsable(false)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [Browsable(false)]
        public new bool IsMdiContainer
        {
            get { return base.IsMdiContainer; }
            set { base.IsMdiContainer = value; }
        }

        [Browsable(false)]
        public new MainMenu Menu
        {
            get { return base.Menu; }
            set { base.Menu = value; }
        }

        [
        Category("Behavior"),
        Description("Determines whether the control is visible or hidden.")
        ]
        public bool Viewable
        {
            get { return m_Viewalbe; }
            set { m_Viewalbe = value; }
        }

        /// <summary>
        /// Is component data changed so that new data need to save.
        /// </summary>
        /// <returns>Is component data dirty.</returns>
        public bool IsDirty()
        {
            // A closed dialog is hidden, and its controls still hold what the user changed. Only
            // direct children are checked; controls inside containers are not visited.
            foreach (Control p in Controls)
            {
                IGXComponent tmp = p as IGXComponent;
                if (tmp != null && tmp.IsDirty())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clear component data after it's saved.
        /// </summary>
        public void ClearComponentData()
        {
            foreach (Control p in Controls)
            {
                IGXComponent tmp = p as IGXComponent;
                if (tmp != null)
                {
                    tmp.ClearComponentData();
                }
            }
        }

        /// <summary>
        /// Passes the device to every direct child that implements IGXComponent.
        /// </summary>
        public virtual void SetDevice(Object dev)
        {
            foreach (Control p in Controls)
            {
                IGXComponent tmp = p as IGXComponent;
                if (tmp != null)
                {
                    tmp.SetDevice(dev);
                }
            }
        }

        /// <summary>
        /// Child controls listen to device events only while the dialog is visible and stop when it
        /// is hidden.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            foreach (Control p in Controls)
            {
                IGXComponent tmp = p as IGXComponent;
                if (tmp != null)
                {
                    tmp.StartListenEvents(Visible);
                }
            }
        }

        /// <summary>
        /// Test that component data is valid. If data is not valid show error text in task pane and
        /// return false.
        /// </summary>
        /// <param name="tasks">Tasks where error messages are added.</param>
        public void Validate(GXTaskCollection tasks)
        {
        }

        /// <summary>
        /// Initialize IGXComponenet remoting.
        /// </summary>
        public void BeforeLoad(Object device)
        {
        }

        /// <summary>
        /// Update remoting properties.
        /// </summary>
        public void AfterLoad(Object device)
        {
        }

        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(UITextTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
        Category("Data"),
        Description("The data source of the control.")
        ]
        public virtual GXDataIOSource DataIOSource
        {
            get;
            set;
        }
        /// <summary>
        /// Start or stop listening events.
        /// </summary>
        /// <param name="listen">Is event listened.</param>
        public void StartListenEvents(bool listen)
        {

        }
    }
}
