// Stand-in for MessageBoxManager (System.Windows.Forms.MessageBoxManager), a small library that
// NuGet does not serve here. It holds only what SolriRex calls: the Yes and No captions, and
// Register(), which hooks the calling thread so that every message box it shows gets those
// captions on its Yes and No buttons. It works through user32, so only on Windows.
namespace System.Windows.Forms
{
    using System.Runtime.InteropServices;
    using System.Text;

    public static class MessageBoxManager
    {
        private const int WH_CALLWNDPROCRET = 12;
        private const int WM_INITDIALOG = 0x0110;
        private const int IDYES = 6;
        private const int IDNO = 7;

        /// <summary>
        /// Kept in a field, so the delegate handed to the hook is not collected.
        /// </summary>
        private static readonly HookProc hookProc = MessageBoxHookProc;
        private static IntPtr hook = IntPtr.Zero;

        /// <summary>
        /// Caption of the Yes button.
        /// </summary>
        public static string Yes = "&Yes";

        /// <summary>
        /// Caption of the No button.
        /// </summary>
        public static string No = "&No";

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Hooks the calling thread's window messages, once.
        /// </summary>
        public static void Register()
        {
            if (hook == IntPtr.Zero)
            {
                hook = SetWindowsHookEx(WH_CALLWNDPROCRET, hookProc, IntPtr.Zero, GetCurrentThreadId());
            }
        }

        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var message = (CWPRETSTRUCT)Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
                // A message box is a dialog of the class "#32770".
                if (message.message == WM_INITDIALOG && GetClassName(message.hwnd) == "#32770")
                {
                    SetButtonText(message.hwnd, IDYES, Yes);
                    SetButtonText(message.hwnd, IDNO, No);
                }
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        private static void SetButtonText(IntPtr dialog, int buttonId, string text)
        {
            IntPtr button = GetDlgItem(dialog, buttonId);
            if (button != IntPtr.Zero)
            {
                SetWindowText(button, text);
            }
        }

        private static string GetClassName(IntPtr hwnd)
        {
            var className = new StringBuilder(16);
            GetClassName(hwnd, className, className.Capacity);
            return className.ToString();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern IntPtr GetDlgItem(IntPtr hDlg, int nIDDlgItem);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    }
}
