/*
 * Shows a device's error state as an image, InitialImage when no error is flagged and ErrorImage
 * after one. SetDevice must run first: it stores the device, looks up the item named by
 * DataIOSource.TargetID and picks the starting image. StartListenEvents then subscribes to or
 * unsubscribes from the device's OnUpdated and OnError events, whose handlers swap the image.
 * Validation, loading and data clearing are empty, and IsDirty always returns false.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Summary description for GXPictureBox.
    /// </summary>
    [ToolboxItem(false)]
    [GXDataIOSourceAttribute(true, GXDataIOSourceType.SetOnly, null,
    GXDataIOSourceType.Dialog, 1),
    GXToolboxItem(GXToolboxType.Control, typeof(PictureBox), typeof(GXPictureBox),
    "PictureBoxTxt",
    "GeneralTxt", 0), ToolboxBitmap(typeof(PictureBox)),
    Designer(typeof(GXDesigner))]
    public class GXPictureBox : PictureBox, IGXComponent
    {
        private GXProperty m_Property;
        private GXDevice m_Device;

        public GXPictureBox()
            : base()
        {
            Cursor = Cursors.Default;
        }

        [
        Category("Data"),
        Browsable(true),
        Description("The data source of the control.")
        ]
        public virtual GXDataIOSource DataIOSource
        {
            get;
            set;
        }

        public void Validate(GXTaskCollection tasks)
        {
        }

        public void BeforeLoad(Object device)
        {
        }

        public void AfterLoad(Object device)
        {
        }

        public bool IsDirty()
        {
            return false;
        }

        /// <summary>
        /// Uses the device stored by SetDevice, so before that call it does nothing. Removal with a
        /// new delegate works because delegates for the same method and target compare equal. Two
        /// calls with true subscribe each handler twice.
        /// </summary>
        public void StartListenEvents(bool listen)
        {
            if (listen && m_Device != null)
            {
                m_Device.OnUpdated += new Quarinix.Device.ItemUpdatedEventHandler(m_Device_OnDeviceStateChanged);
                m_Device.OnError += new System.IO.ErrorEventHandler(m_Device_OnError);
            }
            else if (m_Device != null)
            {
                m_Device.OnUpdated -= new Quarinix.Device.ItemUpdatedEventHandler(m_Device_OnDeviceStateChanged);
                m_Device.OnError -= new System.IO.ErrorEventHandler(m_Device_OnError);
            }
        }

        public void ClearComponentData()
        {
        }

        public void SetDevice(Object dev)
        {
            // A non-GXDevice argument makes this cast throw, and a null one makes the Status read
            // below throw.
            m_Device = (GXDevice)dev;
            // The picture is enabled only while the device is connected.
            this.Enabled = (m_Device.Status & States.Connected) != 0;
            // The lookup key is built from the device's ID and DataIOSource.TargetID, so
            // DataIOSource must be set before this call.
            Object FoundItem = m_Device.FindItemByID(m_Device.ID + this.DataIOSource.TargetID);
            m_Property = FoundItem as GXProperty;
            // Only when the found item is the device itself does the error flag choose the image.
            // A property match or no match shows InitialImage.
            if (FoundItem is GXDevice)
            {
                if (m_Device != null)
                {
                    if (m_Device.IsErrorOccurred)
                    {
                        this.Image = ErrorImage;
                    }
                    else
                    {
                        Image = InitialImage;
                    }
                }
            }
            else
            {
                //Set picturebox image to default image.
                Image = InitialImage;
            }
        }

        /// <summary>
        /// Runs on every device update and derives the image again from IsErrorOccurred, so the
        /// error image goes away once the flag is reset.
        /// </summary>
        void m_Device_OnDeviceStateChanged(object sender, EventArgs e)
        {
            if (m_Device.IsErrorOccurred)
            {
                Image = ErrorImage;
            }
            else
            {
                Image = InitialImage;
            }
        }

        void m_Device_OnError(object sender, System.IO.ErrorEventArgs e)
        {
            Image = ErrorImage;
        }

        /// <summary>
        /// This hides Control.Invalidate, so it runs only when called through a GXPictureBox
        /// reference. In design mode the image is reset before repainting.
        /// </summary>
        public new void Invalidate()
        {
            // Set picturebox image to default image.
            if (DesignMode)
            {
                Image = InitialImage;
            }

            base.Invalidate();
        }

        public GXDesignPanel GetDesignPanel()
        {
            return null;
        }

        public void SetDesignPanel(GXDesignPanel panel)
        {
        }
    }
}
