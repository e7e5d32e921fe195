using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Quarinix.Win32
{
    /// <summary>
    /// Window functions of user32. On Windows they call user32.dll. Elsewhere there is no
    /// user32.dll: each call is carried out on the managed control that owns the handle.
    /// </summary>
    public static class User32
    {
        public const int GWL_STYLE = -16;
        public const int TBM_GETTICPOS = 0x40F;
        public const int TBM_GETTHUMBRECT = 0x419;
        public const int TBM_SETTHUMBLENGTH = 0x41B;
        public const int WM_REFLECT_NOTIFY = 0x204E;
        public const int NM_CUSTOMDRAW = -12;
        public const int CDDS_PREPAINT = 0x1;
        public const int CDDS_ITEM = 0x10000;
        public const int CDRF_SKIPDEFAULT = 0x4;
        public const int CDRF_NOTIFYITEMDRAW = 0x20;
        public const int TBCD_THUMB = 2;
        public const int TBCD_CHANNEL = 3;

        static readonly bool m_Native = Environment.OSVersion.Platform == PlatformID.Win32NT;
        // Styles set through SetWindowLong where the window keeps the style it was created with.
        static readonly Dictionary<IntPtr, int> m_Styles = new Dictionary<IntPtr, int>();

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern int NativeGetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int NativeSetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern int NativeSendMessage(IntPtr hWnd, int msg, uint wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        static extern int NativeSendMessage(IntPtr hWnd, int msg, uint wParam, ref Rectangle lParam);

        /// <summary>
        /// Returns the style of the window (GWL_STYLE); other values are not kept here.
        /// </summary>
        public static int GetWindowLong(IntPtr hWnd, int index)
        {
            if (m_Native)
            {
                return NativeGetWindowLong(hWnd, index);
            }
            Control c = Control.FromHandle(hWnd);
            if (index != GWL_STYLE || c == null)
            {
                return 0;
            }
            lock (m_Styles)
            {
                int style;
                if (m_Styles.TryGetValue(hWnd, out style))
                {
                    return style;
                }
            }
            PropertyInfo pi = typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((CreateParams)pi.GetValue(c, null)).Style;
        }

        /// <summary>
        /// Sets the style of the window and returns the previous one.
        /// </summary>
        public static int SetWindowLong(IntPtr hWnd, int index, int value)
        {
            if (m_Native)
            {
                return NativeSetWindowLong(hWnd, index, value);
            }
            int old = GetWindowLong(hWnd, index);
            if (index == GWL_STYLE && Control.FromHandle(hWnd) != null)
            {
                lock (m_Styles)
                {
                    m_Styles[hWnd] = value;
                }
            }
            return old;
        }

        /// <summary>
        /// Sends the message to the window procedure of the window and returns its result.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, uint wParam, int lParam)
        {
            if (m_Native)
            {
                return NativeSendMessage(hWnd, msg, wParam, lParam);
            }
            return Dispatch(hWnd, msg, wParam, new IntPtr(lParam));
        }

        /// <summary>
        /// Sends a message whose lParam points to a rectangle that the window fills in
        /// (left, top, right, bottom in X, Y, Width, Height).
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, uint wParam, ref Rectangle lParam)
        {
            if (m_Native)
            {
                return NativeSendMessage(hWnd, msg, wParam, ref lParam);
            }
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Rectangle)));
            try
            {
                Marshal.StructureToPtr(lParam, ptr, false);
                int ret = Dispatch(hWnd, msg, wParam, ptr);
                lParam = (Rectangle)Marshal.PtrToStructure(ptr, typeof(Rectangle));
                return ret;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        [DllImport("user32.dll", EntryPoint = "SetParent")]
        static extern IntPtr NativeSetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        static extern bool NativeShowWindow(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// Makes the window a child of the new parent and returns the previous parent. Elsewhere the
        /// control moves into the controls of the parent, whichever thread created either of them,
        /// undocked: the parent does not lay out a window that is made its child natively.
        /// </summary>
        public static int SetParent(int hWndChild, int hWndNewParent)
        {
            if (m_Native)
            {
                return NativeSetParent(new IntPtr(hWndChild), new IntPtr(hWndNewParent)).ToInt32();
            }
            Control child = Control.FromHandle(new IntPtr(hWndChild));
            if (child == null)
            {
                return 0;
            }
            Control old = child.Parent;
            child.Dock = DockStyle.None;
            child.Parent = Control.FromHandle(new IntPtr(hWndNewParent));
            return old == null ? 0 : old.Handle.ToInt32();
        }

        /// <summary>
        /// Shows (any command but SW_HIDE, 0) or hides the window and returns whether it was visible.
        /// </summary>
        public static bool ShowWindow(int hWnd, int cmdShow)
        {
            if (m_Native)
            {
                return NativeShowWindow(new IntPtr(hWnd), cmdShow);
            }
            Control c = Control.FromHandle(new IntPtr(hWnd));
            if (c == null)
            {
                return false;
            }
            bool visible = c.Visible;
            c.Visible = cmdShow != 0;
            return visible;
        }

        /// <summary>
        /// Calls the window procedure of the control that owns the handle. A handle of no control
        /// of this process returns 0.
        /// </summary>
        static int Dispatch(IntPtr hWnd, int msg, uint wParam, IntPtr lParam)
        {
            Control c = Control.FromHandle(hWnd);
            if (c == null)
            {
                return 0;
            }
            object[] args = new object[] { Message.Create(hWnd, msg, new IntPtr(wParam), lParam) };
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, args);
            return ((Message)args[0]).Result.ToInt32();
        }
    }

    /// <summary>
    /// Header of a notification message (WM_NOTIFY).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public int code;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Custom draw notification: the drawing stage, the device context and the item drawn.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NMCUSTOMDRAW
    {
        public NMHDR hdr;
        public int dwDrawStage;
        public IntPtr hdc;
        public RECT rc;
        public int dwItemSpec;
        public int uItemState;
        public IntPtr lItemlParam;
    }
}
