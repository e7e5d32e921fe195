/*
 * Tells a DesignerHost when a designer transaction ends. Committing and cancelling each call
 * OnTransactionClosing and then OnTransactionClosed on the host, passing true for a commit and
 * false for a cancel.
 */
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using Quarinix.Device;


namespace Quarinix.DeviceUICtrls
{
    internal class MegaDesignerTransaction : DesignerTransaction
    {
        private DesignerHost m_Host;

        public MegaDesignerTransaction(DesignerHost host)
        {
            m_Host = host;
        }

        public MegaDesignerTransaction(DesignerHost host, string description) : base(description)
        {
            m_Host = host;
        }

        protected override void OnCommit()
        {
            m_Host.OnTransactionClosing(true); 
            m_Host.OnTransactionClosed(true); 
        }

        protected override void OnCancel()
        {
            m_Host.OnTransactionClosing(false); 
            m_Host.OnTransactionClosed(false); 
        }

        
    }
}
