using System;
using System.Windows.Forms;
using Quarinix.Win32;

namespace GXDeviceEditor
{
    /// <summary>
    /// The site of the property pages of a media: the pages are shown inside it.
    /// </summary>
    internal class GXMediaFrame : UserControl, IPropertyPageSite
    {
        public void OnStatusChange(PropPageStatus dwFlags)
        {
        }

        public void GetLocaleID(ref uint localeID)
        {
            localeID = (uint)System.Globalization.CultureInfo.CurrentUICulture.LCID;
        }

        public void GetPageContainer(ref object ppUnk)
        {
        }

        public uint TranslateAccelerator(Message msg)
        {
            return 1;
        }
    }
}
