/*
 * Declares the Win32 calls from user32 and kernel32 used for window lookup, cross-process
 * messages, process handles and system menu items, with the message constants that go with them.
 * SetLastError lets callers read the Win32 error code through Marshal.GetLastWin32Error after a
 * failed call.
 */
using System.Runtime.InteropServices;

namespace MessageCenter;

internal enum WindowsMessageFlags
{
    WM_SYSCOMMAND = 0x0112,
}

internal static class NativeMethods
{
    /// <summary>
    /// With WM_COPYDATA, lParam points to a COPYDATASTRUCT; sequential layout keeps its fields in
    /// the order Windows reads: a caller-defined value, the byte count, then the pointer to the
    /// bytes.
    /// </summary>
    public const uint WM_COPYDATA = 0x004A;

    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern uint RegisterWindowMessage(string lpString);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern IntPtr FindWindow(string lpClassName, string? lpWindowName);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Returns zero when the call fails or times out; otherwise lpdwResult holds the receiving
    /// window's reply.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam, uint fuFlags, uint uTimeout, out UIntPtr lpdwResult);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr OpenProcess(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwProcessId);

    [DllImport("user32.dll")]
    public static extern IntPtr GetSystemMenu(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

    /// <summary>
    /// CharSet.Unicode binds the wide-character InsertMenuW, so lpNewItem is passed as UTF-16.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool InsertMenu(IntPtr hMenu, uint uPosition, int uFlags, UIntPtr uIDNewItem, string lpNewItem);
}
