using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;
using System.Drawing.Design;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Button is command button that can be used to launch command or open or close dialog.
    /// </summary>
    [GXDataIOSource(true, GXDataIOSourceType.Property, null, GXDataIOSourceType.Property | GXDataIOSourceType.IO | GXDataIOSourceType.Method | GXDataIOSourceType.Static | GXDataIOSourceType.ViewCommand, 3)]
    [Designer(typeof(GXDesigner), typeof(IDesigner))]
    [Serializable]
    [ToolboxItem(false)]
    [GXToolboxItem(2, typeof(System.Windows.Forms.Button), typeof(GXButton), "ButtonTxt", "GeneralTxt", 0)]
    [System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.Button))]
    public class GXButton : System.Windows.Forms.Button, IGXComponent
    {
        /// <summary>
        /// m_Device and m_Property are set only by SetDevice. Both stay null until a GXDevice
        /// target is given.
        /// </summary>
        private GXDevice m_Device;
        private GXProperty m_Property;
        private GXButtonCommand m_Command;
        private GXTransactionManager m_TransactionManager;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GXButton()
            : base()
        {
            // Failures are shown in a message box instead of thrown, so the control is still
            // created. Any assignment after the failing step is skipped.
            try
            {
                this.DataIOSource = new GXDataIOSource(this);
                // The Command setter also links the command back to this button through Parent.
                this.Command = new GXButtonCommand();
                this.Cursor = Cursors.Default;
                m_TransactionManager = new GXTransactionManager();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Converts component to string.
        /// </summary>
        /// <returns>Name of the component.</returns>
        public override string ToString()
        {
            return this.Name;
        }

        #region IGXComponent Members

        /// <summary>
        /// This method is called before component is validated.
        /// </summary>
        /// <param name="tasks">Collection where found tasks are added.</param>
        public void Validate(GXTaskCollection tasks)
        {
            // CloseDialog hides the button's parent and needs no target. Every other action
            // without a target adds a validation task.
            if (this.Command.Action != GXButtonCommand.GXAction.CloseDialog && this.Command.Target == null)
            {
                tasks.Add(new GXTask(this, "Command", "Command target is unknown."));
            }
        }

        /// <summary>
        /// This method is called before load.
        /// </summary>
        public void BeforeLoad(object device)
        {
            // Loading stays true from BeforeLoad until AfterLoad.
            m_Command.Loading = true;
        }

        /// <summary>
        /// This method is called after target is resolved.
        /// </summary>
        /// <param name="target">Target component.</param>
        public void AfterLoad(object target)
        {
            // Loading is cleared before UpdateCommand, so the command resolves its target with
            // loading already off.
            m_Command.Loading = false;
            m_Command.UpdateCommand(target);
        }
        
        /// <summary>
        /// Invalidates the control and causes a paint message to be sent to the control.
        /// </summary>
        public new void Invalidate()
        {
            // Only in design mode does the caption come from the data source. At run time Text is
            // left unchanged here.
            if (DesignMode)
            {
                Text = DataIOSource.GetDefaultText(-1);
            }
            base.Invalidate();
        }


        /// <summary>
        /// Returns true if any data is changed.
        /// </summary>
        /// <returns>True, if any data is changed.</returns>
        public bool IsDirty()
        {
            // The button holds no editable data, so it never reports changes.
            return false;
        }

        #endregion

        #region IO and data handling

        /// <summary>
        /// The data source of the control.
        /// </summary>
        [Browsable(true)]
        [Category("Data"), Description("The data source of the control.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(UITextTypeEditor), typeof(UITypeEditor))]
        public GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        /// <summary>
        /// Remove event listeners from device.
        /// </summary>
        private void ClearConnections()
        {
            if (m_Device != null)
            {
                if (m_Command.Action == GXButtonCommand.GXAction.ShowDialog ||
                    m_Command.Action == GXButtonCommand.GXAction.Write)
                {
                    m_Device.OnUpdated -= new ItemUpdatedEventHandler(OnDeviceStateChanged);
                }                
            }
            if (DataIOSource.Target == m_Property)
            {
                GXProperty.AvailableTargets target = (GXProperty.AvailableTargets)DataIOSource.Action;
                if (target == GXProperty.AvailableTargets.Name ||
                    target == GXProperty.AvailableTargets.Comment ||
                    target == GXProperty.AvailableTargets.ExpertName ||
                    target == GXProperty.AvailableTargets.Expert3 ||
                    target == GXProperty.AvailableTargets.Expert4 ||
                    target == GXProperty.AvailableTargets.Expert5)
                {
                    m_Device.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Device may call this if HOLD is used.
        /// </summary>
        /// <param name="listen">True, if events are listened.</param>
        public void StartListenEvents(bool listen)
        {
            // Without a device there is nothing to subscribe to or unsubscribe from.
            if (m_Device == null)
            {
                return;
            }
            GXProperty.AvailableTargets target = (GXProperty.AvailableTargets)DataIOSource.Action;            
            if (listen)
            {
                // The current status is applied before subscribing, so Enabled matches the device
                // at once and not only after the next update.
                OnDeviceStateChanged(this, new GXDeviceEventArgs(m_Device, m_Device.Status));
                m_Device.OnUpdated += new ItemUpdatedEventHandler(OnDeviceStateChanged);
                // Only these six targets follow property updates to refresh the caption. Any other
                // target sets the text once to DisplayName.
                if (m_Property != null && (target == GXProperty.AvailableTargets.Name ||
                    target == GXProperty.AvailableTargets.Comment ||
                    target == GXProperty.AvailableTargets.ExpertName ||
                    target == GXProperty.AvailableTargets.Expert3 ||
                    target == GXProperty.AvailableTargets.Expert4 ||
                    target == GXProperty.AvailableTargets.Expert5))
                {
                    m_Property.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                    OnPropertyChanged(this, new GXPropertyEventArgs(m_Property, PropertyStates.All));
                }
                else if (m_Property != null)
                {
                    this.Text = m_Property.DisplayName;
                }                
            }
            else
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method.
                m_Device.OnUpdated -= new ItemUpdatedEventHandler(OnDeviceStateChanged);
                if (m_Property != null && (target == GXProperty.AvailableTargets.Name ||
                    target == GXProperty.AvailableTargets.Comment ||
                    target == GXProperty.AvailableTargets.ExpertName ||
                    target == GXProperty.AvailableTargets.Expert3 ||
                    target == GXProperty.AvailableTargets.Expert4 ||
                    target == GXProperty.AvailableTargets.Expert5))
                {
                    m_Property.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                }
            }     
        }

        /// <summary>
        /// Clear component data.
        /// </summary>
        public void ClearComponentData()
        {
            
        }   
        #endregion

        /// <summary>
        /// Scan target device where dialog monitors for changes. This also sets dialog name and title.
        /// </summary>
        /// <param name="target">Target device or property.</param>
        public void SetDevice(object target)
        {
            try
            {
                m_Device = target as GXDevice;
                if (m_Device != null)
                {
                    // The item ID is m_Device.ID + DataIOSource.TargetID. If the found item is not
                    // a GXProperty, the "as" cast leaves m_Property null.
                    m_Property = m_Device.FindItemByID(m_Device.ID +
                       DataIOSource.TargetID) as GXProperty;
                    // The text is replaced only when the data source has a target.
                    if (DataIOSource.Target != null)
                    {
                        this.Text = DataIOSource.GetDefaultText(-1);
                    }
                }
                else if (target is GXDeviceList)
                {
                    // Ignore false value.
                    return;
                }
            }
            catch (Exception ex)
            {
                // After a failure the button is disabled.
                this.Enabled = false;
                m_Device.NotifyError(target, ex);
            }
        }

        /// <summary>
        /// Called when device property is changed.
        /// </summary>
        /// <param name="sender">Changed device.</param>
        /// <param name="e">Device event arguments.</param>
        private void PropertyChanged(object sender, EventArgs e)
        {
            GXPropertyEventArgs it = e as GXPropertyEventArgs;
            // Only name changes alter the caption. All other status bits are ignored.
            if ((it.Status & PropertyStates.Name) == 0)
            {
                //Do not update if text is not changed.
                return;
            }
            string str = DataIOSource.GetDefaultText((int)it.Status);
            if (str != null)
            {
                this.Text = str;
            }
        }

        /// <summary>
        /// Called when device property is changed.
        /// </summary>
        /// <param name="sender">Changed device.</param>
        /// <param name="e">Device event arguments.</param>
        private void OnPropertyChanged(object sender, GXItemEventArgs e)
        {
            if (e.Item is GXProperty)
            {
                GXPropertyEventArgs arg = e as GXPropertyEventArgs;
                // Value, state and error-code changes do not affect the caption, so they are
                // skipped.
                if ((arg.Status & (PropertyStates.ValueUpdated | PropertyStates.StateChanged | PropertyStates.ErrorCodeChanged)) != 0)
                {
                    //Do not update if value or state is changed.
                    return;
                }
                // BeginInvoke runs the update on the thread that owns the handle. Without a handle
                // BeginInvoke would throw, so the event is dropped.
                if (IsHandleCreated)
                {                    
                    BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[] { sender, e });
                }
            }
        }

        /// <summary>
        /// Called when device state is changed.
        /// </summary>
        /// <param name="sender">Changed device.</param>
        /// <param name="e">Device event arguments.</param>
        private void DeviceStateChanged(object sender, EventArgs e)
        {
            // The button is enabled only while the device is connected. Any update of the device
            // (a property's too) checks its state again.
            this.Enabled = (m_Device.Status & States.Connected) != 0;
        }

        /// <summary>
        /// Called when device state is changed.
        /// </summary>
        /// <param name="sender">Changed device.</param>
        /// <param name="e">Device event arguments.</param>
        private void OnDeviceStateChanged(object sender, EventArgs e)
        {
            // ShowDialog and CloseDialog buttons ignore device state and stay enabled.
            if (this.Command.Action != GXButtonCommand.GXAction.CloseDialog &&
                m_Command.Action != GXButtonCommand.GXAction.ShowDialog && 
                IsHandleCreated)
            {
                BeginInvoke(new ItemUpdatedEventHandler(DeviceStateChanged),
                    new object[] { sender, e });
            }
        }
        
        #region Command
        /// <summary>
        /// Command to execute when Button is pushed.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior"), Description("Command type and expand to set target.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GXButtonCommand Command
        {
            get
            {
                return m_Command;
            }
            set
            {
                m_Command = value;
                // The value must not be null, because Parent is set on it right away.
                m_Command.Parent = this;
            }
        }
        #endregion

        private void Execute(bool read)
        {
            if (read)
            {
                m_TransactionManager.Read(m_Command.Target);
            }
            else
            {
                m_TransactionManager.Write(m_Command.Target);
            }          
        }

        protected override void OnClick(EventArgs e)
        {
            try
            {
                switch (m_Command.Action)
                {                    
                    case GXButtonCommand.GXAction.ShowDialog:
                        // The target must be a Form. ShowDialog blocks, with the parent as owner,
                        // until the dialog closes.
                        Form form = m_Command.Target as Form;
                        form.ShowDialog(this.Parent);
                        break;                    
                    case GXButtonCommand.GXAction.Read:
                        Execute(true);
                        break;
                    case GXButtonCommand.GXAction.Write:
                        Execute(false);
                        break;
                    case GXButtonCommand.GXAction.CloseDialog:
                        // The parent is hidden, not closed, so it can be shown again. A modal
                        // dialog ends as it does on Windows, and its owner is enabled again.
                        Form dialog = this.Parent as Form;
                        if (dialog != null && dialog.Modal)
                        {
                            dialog.DialogResult = DialogResult.Cancel;
                        }
                        else
                        {
                            this.Parent.Hide();
                        }
                        break;
                    default:
                        // Unknown actions throw. The catch below shows the error.
                        throw new Exception("GXButton push failed. Unknown action.");
                }
                // Click handlers run only after the action succeeds; for ShowDialog, that is after
                // the dialog closes.
                base.OnClick(e);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not propagated.
                GXCommon.ShowError(ex);
            }
        }
    }
}
