// Stand-in for a communication media (the media objects are outside code): IGXMedia2 over
// TCP to a host of this machine. Settings: <Host>localhost</Host><Port>4061</Port>.
// Only the members that the programs call do work; the others throw NotSupportedException.
// The media has no property pages: COM pages cannot be created on this platform.
using System;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Quarinix.Communication.Internal;
using Quarinix.Win32;

namespace Quarinix.Stubs
{
    public class TcpMedia : IGXMedia2, ISpecifyPropertyPages
    {
        string m_Host = "localhost";
        int m_Port = 4061;
        TcpClient m_Client;

        public string MediaTypeAsString
        {
            get
            {
                return "Net";
            }
        }

        public void GetPages(ref CAUUID pages)
        {
            pages.cElems = 0;
            pages.pElems = IntPtr.Zero;
        }

        public string Name
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public int MediaType
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public bool IsOpen
        {
            get
            {
                return m_Client != null;
            }
        }

        public void OpenMedia()
        {
            if (m_Client == null)
            {
                m_Client = new TcpClient(m_Host, m_Port);
            }
        }

        public void Close()
        {
            if (m_Client != null)
            {
                m_Client.Close();
                m_Client = null;
            }
        }

        public string GetSettings()
        {
            return "<Host>" + System.Security.SecurityElement.Escape(m_Host) + "</Host><Port>" + m_Port + "</Port>";
        }

        public void SetSettings(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Settings>" + value + "</Settings>");
            XmlNode host = doc.DocumentElement["Host"], port = doc.DocumentElement["Port"];
            if (host != null)
            {
                m_Host = host.InnerText;
            }
            if (port != null)
            {
                m_Port = int.Parse(port.InnerText);
            }
        }

        public void LoadSettings(string regPath, bool localMachine)
        {
            using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(regPath))
            {
                if (key != null)
                {
                    m_Host = Convert.ToString(key.GetValue("Host", m_Host));
                    m_Port = Convert.ToInt32(key.GetValue("Port", m_Port));
                }
            }
        }

        public void SaveSettings(string regPath, bool localMachine)
        {
            using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).CreateSubKey(regPath))
            {
                key.SetValue("Host", m_Host);
                key.SetValue("Port", m_Port);
            }
        }

        /// <summary>
        /// Asks the host and the port. The window is the owner of the dialog.
        /// </summary>
        public bool Properties(IntPtr ParentWindow)
        {
            using (Form dlg = new Form())
            {
                TextBox host = new TextBox(), port = new TextBox();
                Button ok = new Button();
                dlg.Text = "Net";
                dlg.ClientSize = new Size(220, 90);
                host.SetBounds(10, 10, 200, 20);
                host.Text = m_Host;
                port.SetBounds(10, 35, 200, 20);
                port.Text = m_Port.ToString();
                ok.SetBounds(135, 60, 75, 23);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                dlg.AcceptButton = ok;
                dlg.Controls.AddRange(new Control[] { host, port, ok });
                if (dlg.ShowDialog(Control.FromHandle(ParentWindow)) != DialogResult.OK)
                {
                    return false;
                }
                m_Host = host.Text;
                m_Port = int.Parse(port.Text);
                return true;
            }
        }

        static byte[] ToBytes(object data)
        {
            if (data is byte[])
            {
                return (byte[])data;
            }
            if (data is byte)
            {
                return new byte[] { (byte)data };
            }
            return Encoding.ASCII.GetBytes(Convert.ToString(data));
        }

        static int IndexOf(MemoryStream data, byte[] terminator)
        {
            byte[] buff = data.GetBuffer();
            for (int pos = 0; terminator.Length != 0 && pos + terminator.Length <= data.Length; ++pos)
            {
                int i = 0;
                while (i != terminator.Length && buff[pos + i] == terminator[i])
                {
                    ++i;
                }
                if (i == terminator.Length)
                {
                    return pos;
                }
            }
            return -1;
        }

        /// <summary>
        /// Sends the data and reads the reply until the terminator or replyByteCnt bytes.
        /// Throws TimeoutException when the reply does not come in waitTime ms.
        /// </summary>
        public bool SendSync(object data, VariantType dataType, object receiver, object replyTerminator, int replyByteCnt, int waitTime, bool copyAllData, VariantType replyDataType, out object replyData)
        {
            NetworkStream stream = m_Client.GetStream();
            byte[] bytes = ToBytes(data);
            stream.Write(bytes, 0, bytes.Length);
            byte[] terminator = replyTerminator == null ? new byte[0] : ToBytes(replyTerminator);
            MemoryStream reply = new MemoryStream();
            DateTime end = DateTime.Now.AddMilliseconds(waitTime);
            int len = -1;
            while (len == -1)
            {
                len = replyByteCnt != 0 ? (reply.Length >= replyByteCnt ? replyByteCnt : -1) : IndexOf(reply, terminator);
                if (len != -1)
                {
                    len += replyByteCnt != 0 ? 0 : terminator.Length;
                    break;
                }
                int time = (int)(end - DateTime.Now).TotalMilliseconds;
                if (time <= 0)
                {
                    throw new TimeoutException("No reply in " + waitTime + " ms.");
                }
                stream.ReadTimeout = time;
                byte[] buff = new byte[1024];
                int count;
                try
                {
                    count = stream.Read(buff, 0, buff.Length);
                }
                catch (IOException)
                {
                    throw new TimeoutException("No reply in " + waitTime + " ms.");
                }
                if (count == 0)
                {
                    throw new IOException("The connection was closed.");
                }
                reply.Write(buff, 0, count);
            }
            byte[] result = new byte[copyAllData ? (int)reply.Length : len];
            Array.Copy(reply.GetBuffer(), result, result.Length);
            replyData = replyDataType == VariantType.String ? (object)Encoding.ASCII.GetString(result) : result;
            return true;
        }

        public ulong BytesSent
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public ulong BytesReceived
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public void ResetByteCounters()
        {
            throw new NotSupportedException();
        }

        public void Copy(object target)
        {
            throw new NotSupportedException();
        }

        public void Send(ref object data, string receiver)
        {
            throw new NotSupportedException();
        }

        public string DeviceID
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool UseDeviceID
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public int LocaleIdentifier
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public object GetAvailableLocaleIdentifiers()
        {
            throw new NotSupportedException();
        }

        public int ReplyDataSize
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public object GetReplyData(VariantType ReplyDataType)
        {
            throw new NotSupportedException();
        }

        public bool WaitMoreReplyData(object replyTerminator, int replyByteCnt, int waitTime, bool copyAllData, VariantType type, ref object data)
        {
            throw new NotSupportedException();
        }

        public bool SendSyncComplete
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public object Owner
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool IsShareable
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public object Validate()
        {
            throw new NotSupportedException();
        }

        public int OperationMode
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public IntPtr GetInfoWindow(IntPtr Parent, int Interval)
        {
            throw new NotSupportedException();
        }

        public bool Dirty
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public bool IsServer
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public int AvailableOperationModes
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public object EOP
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public int VisibleControls
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
