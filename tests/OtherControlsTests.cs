using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quarinix.DeviceUICtrls;
using Xunit;

namespace Quarinix.Tests
{
    public class OtherControlsTests : IDisposable
    {
        Form m_Form = new Form();

        public void Dispose()
        {
            m_Form.Dispose();
        }

        /// <summary>
        /// Pumps this thread's messages until the condition holds, five seconds at most.
        /// </summary>
        static void Wait(Func<bool> done)
        {
            for (int pos = 0; pos != 500 && !done(); ++pos)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Fact]
        public void StatusBarShowsItsProgressBarOnThePanel()
        {
            GXStatusBar bar = new GXStatusBar();
            bar.ShowPanels = true;
            bar.Panels.Add("Ready");
            bar.Panels.Add(new StatusBarPanel() { Width = 150 });
            m_Form.Controls.Add(bar);
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.ProgressBarPanel = 2);
            bar.ProgressBarPanel = 1;
            Assert.False(bar.progressBar.Visible);
            m_Form.Show();
            Wait(() => bar.progressBar.Visible);
            Assert.Equal(150, bar.progressBar.Width);
            Assert.True(bar.progressBar.Left >= bar.Panels[0].Width);
        }

        [Fact]
        public void FileDialogRunsOnAnStaThreadAndReturnsWhatItsDialogReturned()
        {
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, "meter.txt");
            File.WriteAllText(path, string.Empty);
            List<ApartmentState> apartments = new List<ApartmentState>();
            // Presses a button of the next dialog, on the dialog's own thread.
            Action<string> answer = text =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 50;
                timer.Tick += (s, e) =>
                {
                    Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(it => it.Modal);
                    if (dlg != null)
                    {
                        timer.Dispose();
                        dlg.BeginInvoke(new MethodInvoker(() =>
                        {
                            apartments.Add(Thread.CurrentThread.GetApartmentState());
                            dlg.Controls.OfType<Button>().First(it => it.Text == text).PerformClick();
                        }));
                    }
                };
                timer.Start();
            };
            // No window of this thread is shown: Mono's X11 driver has one caret for all threads,
            // and a window painted here while the dialog's caret is removed crashes it at random.
            GXFileDialog dialog = new GXFileDialog();
            dialog.OpenFileDlg.InitialDirectory = Path.GetDirectoryName(path);
            dialog.OpenFileDlg.FileName = Path.GetFileName(path);
            answer("Open");
            Assert.Equal(DialogResult.OK, dialog.ShowOpenFileDialog());
            Assert.Equal(path, dialog.OpenFileDlg.FileName);
            answer("Cancel");
            Assert.Equal(DialogResult.Cancel, dialog.ShowSaveFileDialog());
            Assert.Equal(new ApartmentState[] { ApartmentState.STA, ApartmentState.STA }, apartments.ToArray());
            Directory.Delete(Path.GetDirectoryName(path), true);
        }

        [Fact]
        public void WebBrowserLivesOnItsOwnThreadInsideTheParentUntilDestroyed()
        {
            m_Form.Show();
            MTAWebBrowser browser = new MTAWebBrowser(m_Form);
            WebBrowser web = Assert.IsType<WebBrowser>(Assert.Single(m_Form.Controls.Cast<Control>()));
            Assert.True(web.InvokeRequired);
            Assert.True(web.Visible);
            // Mono's WebBrowser has no engine here: it keeps no document, so the text and the
            // script are taken on the browser thread and lost there, without ending it.
            browser.SetDocumentText("<html><body onclick=\"window.external.OnMapClick(60.1, 24.9, true, false)\"></body></html>");
            browser.ExecuteScript("setCenter", 60.1, 24.9);
            browser.SetSize(200, 100);
            Wait(() => web.Width == 200 && web.Height == 100);
            browser.SetVisible(false);
            Wait(() => !web.Visible);

            // The page's script reaches the object for scripting on the browser thread.
            List<string> clicks = new List<string>();
            browser.MapClicked += (lat, lon, left, right) => clicks.Add(lat + " " + lon + " " + left + " " + right + " " + web.InvokeRequired);
            web.Invoke(new MethodInvoker(() => ((MTAWebBrowser)web.ObjectForScripting).OnMapClick(60.5, 24.25, true, false)));
            Assert.Equal(new string[] { "60.5 24.25 True False False" }, clicks);

            browser.Destroy();
            Wait(() => web.IsDisposed);
            Assert.Empty(m_Form.Controls);
            browser.SetSize(10, 10);
        }
    }
}
