/*
 * Wraps a native Win32 tooltip window of the tooltips_class32 class, attached to a WinForms
 * control and driven through User32 P/Invoke calls. Recreate is the only public path that builds
 * the window: it tears down any existing one through ResetHandles, then CreateToolTip creates the
 * window, registers the parent as a tool, sets width and title, and Recreate finally switches
 * tracking on. The TOOLINFO copy in _toolInfo is shared state: CreateToolTip fills it, and
 * ControlActivation marshals it again on each activation change. Property values are read only
 * inside CreateToolTip, so set them before calling Recreate.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Analysis
{
    sealed class CustomTooltip : IDisposable
    {
        #region Internal Variables
        private const string TOOLTIP_CLASS_NAME = "tooltips_class32";

        private const int TOOLTIP_STYLE = -2147483648;
        private const int TOOLTIP_EXT_STYLE = 1024;


        private const int TOOLTIP_ADDRECT = 1;
        private const int TOOLTIP_ADDTOOL = 2;
        private const int TOOLTIP_BALLOON = 16;
        private const int TOOLTIP_CENTERTIP = 4;
        private const int TOOLTIP_CLOSE_BUTTON = 1;
        private const int TOOLTIP_SHOW_ALWAYS = 2;
        private const int TOOLTIP_FIXED = 64;
        private const int TOOLTIP_ABSOLUTE = 128;

        private const int TTM_TRACKPOSITION = 1042;
        private const int TTM_SETMAXTIPWIDTH = 1048;
        private const int TTM_TRACKACTIVATE = 1041;
        private const int TTM_ADDTOOL = 1074;
        private const int TTM_SETTITLE = 1057;

        private const int TTF_IDISHWND = 1;
        private const int TTF_SUBCLASS = 16;
        private const int TTF_TRACK = 32;
        private const int TTF_ABSOLUTE = 128;
        private const int TTF_TRANSPARENT = 256;
        private const int TTF_CENTERTIP = 2;
        private const int TTF_PARSELINKS = 4096;

        /// <summary>
        /// Managed layout of the Win32 TOOLINFO structure; field order and types must match the
        /// native layout because instances are copied to unmanaged memory with StructureToPtr.
        /// </summary>
        private struct ToolInfo
        {
            public int cbSize;
            public int uFlags;
            public IntPtr hwnd;
            public IntPtr uId;
            public Rect rect;
            public IntPtr hinst;
            [MarshalAs(UnmanagedType.LPTStr)] public string lpszText;
            public uint lParam;
        }

        private struct Rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("User32", SetLastError = true)]
        private static extern int SetWindowPos(IntPtr p0, IntPtr p1, int p2, int p3, int p4, int p5, int p6);

        [DllImport("User32", SetLastError = true)]
        private static extern int GetClientRect(IntPtr p0, ref Rect p1);

        [DllImport("User32", SetLastError = true)]
        private static extern int ClientToScreen(IntPtr p0, ref Rect p1);

        [DllImport("User32", SetLastError = true)]
        private static extern int ScreenToClient(IntPtr p0, ref NativeMethods.Point2 p1);

        [DllImport("User32", SetLastError = true)]
        private static extern int SendMessage(IntPtr p0, int p1, int p2, IntPtr p3);

        // Defalut Delay
        private int _delay = 250;

        // Default Text Title
        private string _title = "Custom Tooltip Control Display Message";
        private string _message = "Custom Tooltip Message";

        // ToolTip handle
        private MessageWindow _toolTipControl;

        // Insert the tooltip window on top of all others
        private readonly IntPtr _insertAfter = new IntPtr(-1);

        // The control this tooltip is attached to
        private Control _parentControl;

        // Tooltip TOOLINFO Structure
        private ToolInfo _toolInfo;

        // Tooltip Icon
        private Mode _toolTipIcon;

        /// <summary>
        /// Set once ReleaseResources runs, so a second Dispose does not tear the window down again.
        /// </summary>
        private bool _disposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for the CustomTooltip Object
        /// </summary>
        public CustomTooltip()
        {
            // Create a new instance of the native window
            _toolTipControl = new MessageWindow();
            // Reset the handles when the window asks for it
            _toolTipControl.AddCallback(new ActionCallback(ResetHandles));
        }
        /// <summary>
        /// Constructor for the CustomTooltip Object
        /// </summary>
        /// <param name="parentControl"></param>
        public CustomTooltip(Control parentControl)
        {
            // Only this constructor sets the parent; with the parameterless one, AssociatedControl
            // must be assigned before Recreate, because CreateToolTip reads _parentControl.Handle.
            this._parentControl = parentControl;
            // Create a new instance of the native window
            _toolTipControl = new MessageWindow();
            // Reset the handles when the window asks for it
            _toolTipControl.AddCallback(new ActionCallback(ResetHandles));
        }
        #endregion

        public void Dispose()
        {
            ReleaseResources(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of this object instance
        /// </summary>
        /// <param name="disposing">if true a shutdown is occuring</param>
        protected void ReleaseResources(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!_disposed)
            {
                // Release the tooltip window
                ResetHandles();
            }
            // Set after the check so that repeated calls after the first do nothing.
            _disposed = true;
        }
        /// <summary>
        /// Create a the tooltip and associate it with a control
        /// </summary>
        private void CreateToolTip()
        {
            // Create the CreateParams
            var cpForToolTip = new CreateParams();
            cpForToolTip.ClassName = TOOLTIP_CLASS_NAME;
            cpForToolTip.Style = -2147483645;

            // Create the tooltip
            _toolTipControl.CreateHandle(cpForToolTip);

            // Define the tooltip information
            _toolInfo = new ToolInfo();
            // cbSize must hold the marshalled size of the structure so the tooltip control can
            // tell which TOOLINFO layout it received.
            _toolInfo.cbSize = Marshal.SizeOf(_toolInfo);
            _toolInfo.uFlags = TTF_TRANSPARENT | TTF_SUBCLASS;
            _toolInfo.uId = _toolTipControl.Handle;
            // The tool text comes from the ToolTipTitle property, while the title bar text sent at
            // TTM_SETTITLE comes from Text.
            _toolInfo.lpszText = _title;
            _toolInfo.hwnd = _parentControl.Handle;

            // The tool rectangle starts as the parent's client area, so the tool covers the whole
            // control.
            GetClientRect(_parentControl.Handle, ref _toolInfo.rect);
            ClientToScreen(_parentControl.Handle, ref _toolInfo.rect);

            SetWindowPos(_toolTipControl.Handle, _insertAfter, 0, 0, 0, 0, 19);

            // TTM_ADDTOOL needs a pointer, so the structure is copied into CoTaskMem that is freed
            // at the end of this method.
            IntPtr lParamForToolTip = Marshal.AllocCoTaskMem(Marshal.SizeOf(_toolInfo));
            Marshal.StructureToPtr(_toolInfo, lParamForToolTip, false);
            SendMessage(_toolTipControl.Handle, TTM_ADDTOOL, 0, lParamForToolTip);
            // The structure is read back after the send so that _toolInfo holds whatever the
            // control wrote into the buffer before ControlActivation reuses it.
            _toolInfo = (ToolInfo) Marshal.PtrToStructure(lParamForToolTip, typeof(ToolInfo));
            // Overwrites _delay with the space to the right of the cursor, so any DelayMs value
            // set earlier is replaced before the next line uses it.
            CalliculateTipSpot();

            // _delay is sent as the maximum tip width in pixels; for example, after the call above
            // with a work area right edge of 1920 and cursor X of 1500, the width is 420.
            SendMessage(_toolTipControl.Handle, TTM_SETMAXTIPWIDTH, 0, new IntPtr(_delay));

            IntPtr title = Marshal.StringToCoTaskMemUni(_message);
            // The Position value goes in wParam, which TTM_SETTITLE reads as the title icon.
            SendMessage(_toolTipControl.Handle, TTM_SETTITLE, (int) _toolTipIcon, title);


            Marshal.FreeCoTaskMem(lParamForToolTip);
            Marshal.FreeCoTaskMem(title);
        }

        public void ResetHandles()
        {
            // Deactivation is sent before the handle is destroyed, using the current _toolInfo
            // copy.
            ControlActivation(0);
            _toolTipControl.DestroyHandle();
        }

        /// <summary>
        /// Packs a into the low 16 bits and c into the high 16 bits: a = 10, c = 20 gives (20
        /// &lt;&lt; 16) | 10 = 1310730; bits of a above 16 are masked off.
        /// </summary>
        private int MakeLParam(int a, int c)
        {
            return (c << 16) | (a & 0xffff);
        }

        public string ToolTipTitle
        {
            get { return _title; }
            set { _title = value; }
        }

        public Mode Position
        {
            get { return _toolTipIcon; }
            set { _toolTipIcon = value; }
        }

        public string Text
        {
            get { return _message; }
            set { _message = value; }
        }

        public Control AssociatedControl
        {
            get { return _parentControl; }
            set { _parentControl = value; }
        }

        /// <summary>
        /// Also used as the maximum tip width, and overwritten by CalliculateTipSpot during each
        /// Recreate.
        /// </summary>
        public int DelayMs
        {
            get { return _delay; }
            set { _delay = value; }
        }

        /// <summary>
        /// Order matters: the old window is destroyed first, a fresh one is created, and only then
        /// is tracking activated with the new TOOLINFO.
        /// </summary>
        public void Recreate()
        {
            ResetHandles();
            CreateToolTip();
            ControlActivation(-1);
        }

        /// <summary>
        /// Sends TTM_TRACKACTIVATE with lParam as wParam, where zero deactivates and a nonzero
        /// value such as -1 activates, passing a temporary unmanaged copy of _toolInfo that is
        /// freed right after the send.
        /// </summary>
        private void ControlActivation(int lParam)
        {
            IntPtr param = Marshal.AllocCoTaskMem(Marshal.SizeOf(_toolInfo));
            Marshal.StructureToPtr(_toolInfo, param, false);
            SendMessage(_toolTipControl.Handle, TTM_TRACKACTIVATE, lParam, param);
            Marshal.FreeCoTaskMem(param);
        }


        private void CalliculateTipSpot()
        {
            NativeMethods.Point2 pt = new NativeMethods.Point2();
            bool p;
            p = NativeMethods.GetCursorPos(ref pt);

            // Only the primary screen's working area is used, regardless of which screen the
            // cursor is on.
            Rectangle frmRect = Screen.PrimaryScreen.WorkingArea; //get screen area
            var tipw = frmRect.Right;


            // The result is the distance from the cursor to the right edge of the work area; a
            // cursor past that edge gives a negative value.
            _delay = tipw - pt.X;
        }
    }
}
