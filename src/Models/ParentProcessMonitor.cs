/*
 * Ends the application when the parent product's process exits. MonitorParentProcess starts a
 * background thread that gets the process id from the communicator, opens a handle usable only for
 * waiting, then blocks until that process ends or the shared exit event is signaled; either way
 * shutdown is queued to the UI dispatcher. If no handle opens, the thread logs and ends.
 */
using MessageCenterUI.Services;
using Microsoft.Win32.SafeHandles;
using System.Windows;
using System.Windows.Threading;

using static MessageCenter.NativeMethods;

namespace MessageCenterUI.Models;

internal class ParentProcessMonitor : IParentProcessMonitor
{
    private static Thread? _parentMonitorThread;
    /// <summary>
    /// Static, so every instance shares one event, and each constructor replaces it with a new
    /// unsignaled one.
    /// </summary>
    private static EventWaitHandle _exitClientEvent = null!;

    private readonly IProductCommunicator _productCommunicator;

    private const uint SYNCHRONIZE = 0x00100000;

    public ParentProcessMonitor(IProductCommunicator productCommunicator)
    {
        _productCommunicator = productCommunicator;
        _exitClientEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
    }

    public void MonitorParentProcess()
    {
        _parentMonitorThread = new Thread(() =>
        {
            if (!GetParentProcessIdAndHandle(out nint parentWaitHandle))
            {
                Logging.FSLogError(Logger.General, "Failed to get handle to parent process.");
                return;
            }

            // Wrapping the raw handle in an owning SafeWaitHandle lets WaitAny use it and closes
            // it when the using scope ends.
            using var parentProcessHandle = new ManualResetEvent(false)
            {
                SafeWaitHandle = new SafeWaitHandle(parentWaitHandle, true)
            };

            WaitHandle[] waitHandles = [_exitClientEvent, parentProcessHandle];
            int signaledIndex = WaitHandle.WaitAny(waitHandles);

            bool isParentHandleSignaled = waitHandles[signaledIndex] == parentProcessHandle;

            if (isParentHandleSignaled || waitHandles[signaledIndex] == _exitClientEvent)
            {
                if (isParentHandleSignaled)
                {
                    Logging.FSLogError(Logger.General, "Parent Process has crashed, closing Message Center.");
                }
                ShutdownMessageCenter();
            }
        })
        {
            IsBackground = true
        };

        _parentMonitorThread.Start();
    }

    private static void ShutdownMessageCenter()
    {
        // WPF shutdown must run on the UI thread, so it is queued rather than called from the
        // monitor thread.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            Application.Current.Shutdown();
        });
    }

    private bool GetParentProcessIdAndHandle(out nint parentWaitHandle)
    {
        try
        {
            uint productProcessID = _productCommunicator.GetProductProcessId();
            parentWaitHandle = OpenProcess(SYNCHRONIZE, false, productProcessID);

            return parentWaitHandle != nint.Zero;
        }
        catch (Exception ex)
        {
            parentWaitHandle = nint.Zero;
            Logging.FSLogError(Logger.General, $"Failed to get parent process handle: {ex.Message}");
        }

        return false;
    }
}
