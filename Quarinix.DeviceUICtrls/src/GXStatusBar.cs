/*
 * Hosts a ProgressBar inside one owner-drawn panel of the status bar. Setting ProgressBarPanel
 * marks that panel as OwnerDraw. Each DrawItem for that panel then moves and sizes the bar to the
 * panel bounds and shows it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    [ToolboxItem(false)]
    public class GXStatusBar : System.Windows.Forms.StatusBar
    {
        /// <summary>
        /// A value of -1 selects no panel, so no DrawItem matches and the bar stays hidden.
        /// </summary>
        private int m_ProgressBarPanel = -1;
        public System.Windows.Forms.ProgressBar progressBar = new ProgressBar();
        
        public GXStatusBar()
		{
            progressBar.Hide();
            Controls.Add(progressBar);
            this.DrawItem += new StatusBarDrawItemEventHandler(this.Reposition);
        }

        public int ProgressBarPanel
        {
            get
            {
                return this.m_ProgressBarPanel;
            }
            set
            {
                // The value must be a valid Panels index, or the indexer throws. A previously
                // chosen panel keeps its OwnerDraw style.
                this.m_ProgressBarPanel = value;
                this.Panels[this.m_ProgressBarPanel].Style = StatusBarPanelStyle.OwnerDraw;
            }
        } 
    
        private void Reposition(object sender, StatusBarDrawItemEventArgs sbdevent)
        {   
            // Another owner drawn panel does not take the bar.
            if (Panels.IndexOf(sbdevent.Panel) != m_ProgressBarPanel)
            {
                return;
            }
            progressBar.Location = new System.Drawing.Point(sbdevent.Bounds.X, sbdevent.Bounds.Y);
            progressBar.Size = new System.Drawing.Size(sbdevent.Bounds.Width, sbdevent.Bounds.Height);
            progressBar.Show();
        }
    }
}
