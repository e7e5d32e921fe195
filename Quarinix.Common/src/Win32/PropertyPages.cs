using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Quarinix.Win32
{
    /// <summary>
    /// Status changes that a property page tells its site.
    /// </summary>
    [Flags]
    public enum PropPageStatus
    {
        Dirty = 0x1,
        Validate = 0x2,
        Clean = 0x4
    }

    /// <summary>
    /// Size and texts of a property page.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PROPPAGEINFO
    {
        public int cb;
        public string pszTitle;
        public Size size;
        public string pszDocString;
        public string pszHelpFile;
        public int dwHelpContext;
    }

    /// <summary>
    /// A counted array of GUIDs, allocated by the one who fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CAUUID
    {
        public int cElems;
        public IntPtr pElems;

        /// <summary>
        /// The GUIDs of the array; the array is freed.
        /// </summary>
        public Guid[] GetPages()
        {
            Guid[] pages = new Guid[cElems];
            int size = Marshal.SizeOf(typeof(Guid));
            for (int pos = 0; pos != cElems; ++pos)
            {
                pages[pos] = (Guid)Marshal.PtrToStructure(new IntPtr(pElems.ToInt64() + pos * size), typeof(Guid));
            }
            if (pElems != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pElems);
                pElems = IntPtr.Zero;
            }
            return pages;
        }
    }

    /// <summary>
    /// The site that hosts property pages.
    /// </summary>
    [ComImport, Guid("B196B28C-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyPageSite
    {
        void OnStatusChange(PropPageStatus dwFlags);
        void GetLocaleID(ref uint localeID);
        void GetPageContainer(ref object ppUnk);
        uint TranslateAccelerator(System.Windows.Forms.Message msg);
    }

    /// <summary>
    /// A property page of an object.
    /// </summary>
    [ComImport, Guid("B196B28D-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyPage
    {
        void SetPageSite(IPropertyPageSite pageSite);
        void Activate(IntPtr parent, ref Rectangle rect, bool modal);
        void Deactivate();
        void GetPageInfo(ref PROPPAGEINFO pageInfo);
        void SetObjects(uint count, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] object[] objects);
        void Show(uint cmdShow);
        void Apply();
    }

    /// <summary>
    /// An object that has property pages.
    /// </summary>
    [ComImport, Guid("B196B28B-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISpecifyPropertyPages
    {
        void GetPages(ref CAUUID pages);
    }
}
