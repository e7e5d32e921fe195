using System;

namespace Quarinix.Device
{
    /// <summary>
    /// Starts the transactions of a device list, a group, a device or an item of a device.
    /// </summary>
    public class GXTransactionManager
    {
        public void Connect(object target)
        {
            throw new NotImplementedException();
        }

        public void Disconnect(object target)
        {
            throw new NotImplementedException();
        }

        public void Read(object target)
        {
            throw new NotImplementedException();
        }

        public void Write(object target)
        {
            throw new NotImplementedException();
        }

        public void StartMonitoring(object target)
        {
            throw new NotImplementedException();
        }

        public void StopMonitoring(object target)
        {
            throw new NotImplementedException();
        }

        public bool IsConnecting(object target)
        {
            throw new NotImplementedException();
        }

        public bool IsConnected(object target)
        {
            throw new NotImplementedException();
        }

        public bool IsMonitoring(object target)
        {
            throw new NotImplementedException();
        }
    }
}
