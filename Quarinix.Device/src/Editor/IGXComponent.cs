namespace Quarinix.Device.Editor
{
    /// <summary>
    /// A control of a designed dialog that is bound to a device item through its data source.
    /// </summary>
    public interface IGXComponent
    {
        /// <summary>
        /// The binding of the control.
        /// </summary>
        GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        /// <summary>
        /// Adds a task for each problem that the designer shows in the task list.
        /// </summary>
        void Validate(GXTaskCollection tasks);

        /// <summary>
        /// Called before the stored properties are restored.
        /// </summary>
        void BeforeLoad(object device);

        /// <summary>
        /// Called after the control is bound to the target.
        /// </summary>
        void AfterLoad(object target);

        /// <summary>
        /// Has the user changed data that is not saved yet.
        /// </summary>
        bool IsDirty();

        /// <summary>
        /// Starts or stops following the events of the device.
        /// </summary>
        void StartListenEvents(bool listen);

        /// <summary>
        /// Clears the data that the control has collected.
        /// </summary>
        void ClearComponentData();

        /// <summary>
        /// Binds the control to a device, a device list or nothing (null).
        /// </summary>
        void SetDevice(object target);
    }
}
