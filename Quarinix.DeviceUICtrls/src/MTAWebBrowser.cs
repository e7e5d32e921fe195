using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Threading;
using Quarinix.Win32;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// A wrapper for the webbrowser control to isolate the 
    /// Multi-Thread-Apartment.
    /// </summary>
    /// <remarks>
    /// Web browser requires STA because of that COM interops
    /// breaks the ASP.NET and others who require MTA.
    /// Use cross-calls to run the webbrowser in STA mode.
    /// </remarks>
    [ComVisible(true)]
    public class MTAWebBrowser
    {
        /// <summary>
        /// A callback delegate for the ExecuteScript method.
        /// </summary>
        /// <param name="scriptName">The method name to execute on the page.</param>
        /// <param name="parameters">An array containing the method parameters.</param>
        private delegate void ExecuteScriptEventHandler(string scriptName, params object[] parameters);

        /// <summary>
        /// Document has been completed.
        /// </summary>
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        /// <summary>
        /// Map is clicked.
        /// </summary>
        public event MapClickEventHandler MapClicked;

        /// <summary>
        /// Map is clicked event handler.
        /// </summary>
        /// <param name="latitude">Latitude of the clicked point.</param>
        /// <param name="longitude">Longitude of the clicked point.</param>
        /// <param name="leftButton">True if the left button was clicked.</param>
        /// <param name="rightButton">True if the right button was clicked.</param>
        public delegate void MapClickEventHandler(double latitude, double longitude,
            bool leftButton, bool rightButton);

        /// <summary>
        /// A callback delegate for the resize method.
        /// </summary>
        /// <param name="cx">Requested width of the browser.</param>
        /// <param name="cy">Requested height of the browser.</param>
        private delegate void ResizeEventHandler(int cx, int cy);

        /// <summary>
        /// A callback delegate for the setDocumentText method.
        /// </summary>
        /// <param name="document">The html text to show in the browser.</param>
        private delegate void SetDocumentTextEventHandler(string document);

        /// <summary>
        /// A callback delegate for the setVisible method.
        /// </summary>
        /// <param name="visible">Determines whether the browser is visible or hidden.</param>
        private delegate void SetVisibleEventHandler(bool visible);

        /// <summary>
        /// The parent form to connect to message queue.
        /// </summary>
        private System.Windows.Forms.Control m_Parent;

        /// <summary>
        /// The parent form message queue pipeline handle.
        /// </summary>
        private int m_ParentHandle;

        /// <summary>
        /// The browser window.
        /// </summary>
        private System.Windows.Forms.WebBrowser m_WebBrowser = null;

        /// <summary>
        /// This event is triggered when the brower is intialized.
        /// </summary>
        private AutoResetEvent m_InitSync;

        /// <summary>
        /// The browser class initialization.
        /// </summary>
        /// <param name="parent">The parent control of the web browser.</param>        
        public MTAWebBrowser(System.Windows.Forms.Control parent)
        {
            m_Parent = parent;
            // The parent handle is read here on the calling thread, because the browser thread
            // later uses it to reparent its own window.
            m_ParentHandle = parent.Handle.ToInt32();
            Thread newWindowThread = new Thread(new ThreadStart(Show));
            // The browser is a COM control that must live on a single threaded apartment, so it
            // gets its own STA thread whatever the caller's apartment is.
            newWindowThread.SetApartmentState(ApartmentState.STA);
            m_InitSync = new AutoResetEvent(false);
            newWindowThread.Start();
            // Blocks the constructor until the browser thread has created the control and set
            // m_WebBrowser, so the public methods below see a live control.
            m_InitSync.WaitOne();  //wait till the browser inits.
        }

        /// <summary>
        /// Read by the browser thread's message loop; once false, the loop ends and the browser is
        /// disposed on its own thread.
        /// </summary>
        private bool m_CanContinue = true;

        /// <summary>
        /// Destroy the web browser and free all resources.
        /// </summary>
        public void Destroy()
        {
            // Only signals the browser thread; the control is disposed later on that thread, not
            // before this method returns.
            m_CanContinue = false;
        }

        /// <summary>
        /// Set the web browser window size.
        /// </summary>
        /// <param name="width">The width to set.</param>
        /// <param name="height">The height to set.</param>
        public void SetSize(int width, int height)
        {
            // After Destroy has finished on the browser thread this is null and the call is
            // silently dropped.
            if (m_WebBrowser != null)
            {
                // Calls are posted to the browser thread with BeginInvoke, because the control may
                // only be touched on the thread that created it; the caller does not wait.
                m_WebBrowser.BeginInvoke(new ResizeEventHandler(OnReSize), width, height);
            }
        }

        /// <summary>
        /// Set the web browser visible.
        /// </summary>
        /// <param name="visible">True if web browser is visible.</param>
        public void SetVisible(Boolean visible)
        {
            if (m_WebBrowser != null)
            {
                m_WebBrowser.BeginInvoke(new SetVisibleEventHandler(OnSetVisible), visible);
            }
        }

        /// <summary>
        /// Executes the specified java script on the web browser form.
        /// </summary>
        /// <param name="scriptName">The method name to execute on the page.</param>
        /// <param name="parameters">An array containing the method parameters.</param>
        public void ExecuteScript(string scriptName, params object[] parameters)
        {
            if (m_WebBrowser != null)
            {
                // The script runs later on the browser thread, so any value it returns is
                // discarded.
                m_WebBrowser.BeginInvoke(new ExecuteScriptEventHandler(OnExecuteScript), scriptName, parameters);
            }
        }

        /// <summary>
        /// Set the document text.
        /// </summary>
        /// <param name="document">The Text of the document to show in the browser.</param>
        public void SetDocumentText(string document)
        {
            if (m_WebBrowser != null)
            {
                m_WebBrowser.BeginInvoke(new SetDocumentTextEventHandler(OnSetDocumentText), document);
            }
        }

        /// <summary>
        /// Resize the embedded web browser control.
        /// </summary>
        /// <param name="cx">The width to set.</param>
        /// <param name="cy">The height to set.</param>
        private void OnReSize(int cx, int cy)
        {
            m_WebBrowser.Width = cx;
            m_WebBrowser.Height = cy;
        }

        /// <summary>
        /// Set the webbrowser visible method in STA.
        /// </summary>
        /// <param name="visible">Determines whether the webbrowser is visible or hidden.</param>
        private void OnSetVisible(bool visible)
        {
            m_WebBrowser.Visible = visible;
        }

        /// <summary>
        /// Executes the specified java script on the embedded browser form.
        /// </summary>
        /// <param name="scriptName">The method name to execute on the page.</param>
        /// <param name="parameters">An array containing the method parameters.</param>
        private void OnExecuteScript(string scriptName, params object[] parameters)
        {
            // Runs on the browser thread; Document is only there once a page has been loaded, and
            // a script called before that is dropped.
            if (m_WebBrowser.Document != null)
            {
                m_WebBrowser.Document.InvokeScript(scriptName, parameters);
            }
        }

        /// <summary>
        /// Set the embedded webbrowser control document.
        /// </summary>
        /// <param name="document">The Text of the document to show in the browser.</param>
        private void OnSetDocumentText(string document)
        {
            m_WebBrowser.DocumentText = document;
        }

        /// <summary>
        /// Show the webbrowsing control.
        /// </summary>
        private void Show()
        {
            // initiate the web browser.
            m_WebBrowser = new System.Windows.Forms.WebBrowser();
            //Make script accessible.
            m_WebBrowser.ObjectForScripting = this;
            //
            // m_WebBrowser
            // 
            m_WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            m_WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            m_WebBrowser.Name = "m_SWebBrowser";
            m_WebBrowser.Size = new System.Drawing.Size(159, 150);
            m_WebBrowser.TabIndex = 0;
            m_WebBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(m_WebBrowser_DocumentCompleted);
            
            // The window handle has to exist before it can be reparented into the caller's window.
            m_WebBrowser.CreateControl();
            // Create connection to Windows message thread.
            int BrowserPtr = m_WebBrowser.Handle.ToInt32();
            // Makes the browser a child window of the parent control even though it is pumped by a
            // different thread.
            User32.SetParent(BrowserPtr, m_ParentHandle);
            // Show.
            m_WebBrowser.Width = m_Parent.Width;
            m_WebBrowser.Height = m_Parent.Height;
            // The value 5 is passed to ShowWindow as the show command.
            User32.ShowWindow(BrowserPtr, 5);
            m_InitSync.Set();   //inform Init method continue.
            // This thread runs its own message pump with DoEvents, waking every 100 ms, until
            // Destroy clears the flag.
            while (m_CanContinue)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            // Disposal happens on the thread that created the control, once the loop has ended.
            // The field is cleared first, so calls made while the browser is disposed are dropped.
            System.Windows.Forms.WebBrowser browser = m_WebBrowser;
            m_WebBrowser = null;            
            browser.Dispose();
        }

        /// <summary>
        /// Raised on the browser thread, so subscribers must marshal to their own thread before
        /// touching their controls.
        /// </summary>
        void m_WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Invoke Documentcompleted
            if (DocumentCompleted != null)
            {
                DocumentCompleted(sender, e);
            }
        }

        /// <summary>
        /// Called by page script through ObjectForScripting, on the browser thread, and forwards
        /// the click to MapClicked.
        /// </summary>
        public void OnMapClick(double latitude, double longitude, bool leftButton, bool rightButton)
        {
            if (MapClicked != null)
            {
                MapClicked(latitude, longitude, leftButton, rightButton);
            }
        }
    }
}
