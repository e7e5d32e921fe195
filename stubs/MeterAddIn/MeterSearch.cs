// Stand-in for a protocol search add-in (a plug-in of the protocol "Meter"): finds the meters
// that answer on a range of ports of a host of this machine. Each port is probed through the
// TCP media with the meter's LIST request; a meter that answers becomes a device with its
// registers and the media settings of its port.
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;

namespace Quarinix.Stubs
{
    public class MeterSearch : GXProtocolSearchAddIn
    {
        TextBox m_Host, m_FirstPort, m_LastPort;
        ProgressBar m_Progress;

        /// <summary>
        /// A form that asks the host and the first and last port.
        /// </summary>
        public override Form GetWizardForm()
        {
            Form form = new Form();
            form.FormBorderStyle = FormBorderStyle.None;
            m_Host = new TextBox();
            m_Host.Text = "localhost";
            m_FirstPort = new TextBox();
            m_FirstPort.Text = "4061";
            m_LastPort = new TextBox();
            m_LastPort.Text = "4070";
            string[] names = new string[] { "Host:", "First port:", "Last port:" };
            TextBox[] boxes = new TextBox[] { m_Host, m_FirstPort, m_LastPort };
            for (int pos = 0; pos != boxes.Length; ++pos)
            {
                Label label = new Label();
                label.Text = names[pos];
                label.SetBounds(56, 32 + 26 * pos, 96, 20);
                boxes[pos].Name = names[pos].TrimEnd(':');
                boxes[pos].SetBounds(152, 28 + 26 * pos, 160, 20);
                form.Controls.Add(label);
                form.Controls.Add(boxes[pos]);
            }
            return form;
        }

        public override void SetProgressBar(ProgressBar progressBar)
        {
            m_Progress = progressBar;
        }

        /// <summary>
        /// The ports must be numbers, the first one not after the last.
        /// </summary>
        public override bool OkToContinue()
        {
            if (int.Parse(m_FirstPort.Text) > int.Parse(m_LastPort.Text))
            {
                throw new Exception("The first port is after the last.");
            }
            return true;
        }

        public override bool FindDevices(GXDeviceGroup target)
        {
            int first = int.Parse(m_FirstPort.Text), last = int.Parse(m_LastPort.Text);
            for (int port = first; port <= last; ++port)
            {
                TcpMedia media = new TcpMedia();
                media.SetSettings("<Host>" + System.Security.SecurityElement.Escape(m_Host.Text) + "</Host><Port>" + port + "</Port>");
                try
                {
                    media.OpenMedia();
                    string[] registers = MeterAddIn.Request(media, "LIST", 1000).Split('|');
                    // A template of the type "Meter" gives the registers; else the meter does.
                    GXDevice device = GXDevice.Create("Meter", "Meter", m_Host.Text + ":" + port);
                    if (device.Categories.Count + device.Tables.Count == 0)
                    {
                        MeterAddIn.AddRegisters(device, registers, null, null);
                    }
                    device.AllowedMediaTypes.Add(new GXMediaType(media.MediaTypeAsString, media.GetSettings()));
                    device.GXClient.AssignMedia(media);
                    target.Devices.Add(device);
                }
                catch (Exception)
                {
                    //No meter answers on the port.
                }
                finally
                {
                    media.Close();
                }
                MeterAddIn.Progress(m_Progress, port - first + 1, last - first + 1);
            }
            return true;
        }
    }
}
