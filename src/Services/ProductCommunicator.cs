/*
 * Sends message-center notifications to the running product's main window. The constructor reads
 * the product name, registers three window message ids and picks a window class for it, finds the
 * window, and takes its process id, so later calls target that one window. Counts go out as posted
 * messages with the count in wParam; text goes out synchronously as WM_COPYDATA with a UTF-16 copy
 * freed after the send.
 */
using MessageCenter;
using MessageCenterUI.Models;
using System.Runtime.InteropServices;
using System.Web;

using static MessageCenter.NativeMethods;

namespace MessageCenterUI.Services;

internal class ProductCommunicator : IProductCommunicator
{
    private const string JawsProduct = "JAWS";
    private const string ZoomTextProduct = "ZoomText";
    private const string FusionProduct = "Fusion";

    private readonly string _productName;
    /// <summary>
    /// Ids come from RegisterWindowMessage, which gives the same id for the same string in every
    /// process; they stay zero if the product name matches no case.
    /// </summary>
    private uint _newMessageValue;
    private uint _unreadMessageValue;
    private uint _settingsChangeValue;
    private IntPtr _hwnd;
    private string? _className;
    private uint _processId;

    public ProductCommunicator(IUserIdentityProvider userIdentityProvider)
    {
        _productName = userIdentityProvider.GetProduct();
        InitializeProduct();
    }

    public void NotifyProductOfNewMessages(List<StoredMessage> messages)
    {
        // With exactly one new message its decoded title is sent first, then the count is posted;
        // for any other count, including zero, only the count is posted.
        if (messages.Count == 1)
        {
            // HtmlDecode turns entities back into text, e.g. Tips &amp; Tricks becomes Tips &
            // Tricks.
            NotifyTitle(_newMessageValue, messages.Count, HttpUtility.HtmlDecode(messages[0].Title));
        }
        NotifyProduct(_newMessageValue, messages.Count);
    }

    public void NotifyProductOfUnreadMessages(int count)
    {
        NotifyProduct(_unreadMessageValue, count);
    }

    public uint GetProductProcessId()
    {
        return _processId;
    }

    public void NotifyProductOfSettingsChange(string settingsID, bool value)
    {
        NativeMethods.COPYDATASTRUCT cds;
        // dwData carries the registered settings-change id so the receiver can tell this copy-data
        // apart; wParam carries the setting value as 1 or 0.
        cds.dwData = new IntPtr(_settingsChangeValue);
        // Byte size of the UTF-16 string plus its terminating null: an id of 24 characters needs
        // (24 + 1) * 2 = 50 bytes.
        cds.cbData = (settingsID.Length + 1) * 2;
        cds.lpData = Marshal.StringToHGlobalUni(settingsID);

        var cdsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
        Marshal.StructureToPtr(cds, cdsPtr, false);

        try
        {
            // WM_COPYDATA is sent, not posted, because its data is valid only during the call; the
            // 500 ms timeout limits how long a hung window can block this thread.
            SendMessageTimeout(_hwnd, NativeMethods.WM_COPYDATA, value ? new IntPtr(1) : new IntPtr(0), cdsPtr, 0, 500, out _);
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"Jaws communication failure: {ex}");
        }
        finally
        {
            Marshal.FreeHGlobal(cds.lpData);
            Marshal.FreeHGlobal(cdsPtr);
        }
    }

    private void NotifyProduct(uint message, int count)
    {
        try
        {
            // PostMessage queues the message and returns without waiting, with the count in wParam
            // and nothing in lParam.
            PostMessage(_hwnd, message, new IntPtr(count), IntPtr.Zero);
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"Failed to post message to product. {ex}");
        }
    }

    /// <summary>
    /// Sends a Title as COPYDATASTRUCT.
    /// </summary>
    /// <param name="message">Message to Send</param>
    /// <param name="count">Count Of Messages.</param>
    /// <param name="title">Title to Send.</param>
    private void NotifyTitle(uint message, int count, string title)
    {
        NativeMethods.COPYDATASTRUCT cds;
        cds.dwData = new IntPtr(message);
        cds.cbData = (title.Length + 1) * 2;
        cds.lpData = Marshal.StringToHGlobalUni(title);

        var cdsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
        Marshal.StructureToPtr(cds, cdsPtr, false);

        try
        {
            SendMessageTimeout(_hwnd, NativeMethods.WM_COPYDATA, new IntPtr(count), cdsPtr, 0, 500, out _);
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"Jaws communication failure: {ex}");
        }
        finally
        {
            Marshal.FreeHGlobal(cds.lpData);
            Marshal.FreeHGlobal(cdsPtr);
        }
    }

    private void InitializeProduct()
    {
        SetMessageValues();
        SetProductWindow();

        try
        {
            // Fills the process id that GetProductProcessId later returns; it stays zero if the
            // call throws.
            GetWindowThreadProcessId(_hwnd, out _processId);
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"Failed to get Window Thread Pid: {ex}");
        }
    }

    private void SetMessageValues()
    {
        try
        {
            // Names are matched exactly, with case; two names share one set of ids and class, and
            // an unmatched name leaves the ids zero and the class name null.
            switch (_productName)
            {
                case ZoomTextProduct:
                case FusionProduct:
                    {
                        _newMessageValue = NativeMethods.RegisterWindowMessage("ZT_MESSAGE_CENTER_NEW_MESSAGES");
                        _unreadMessageValue = NativeMethods.RegisterWindowMessage("ZT_MESSAGE_CENTER_UNREAD_MESSAGES");
                        _settingsChangeValue = NativeMethods.RegisterWindowMessage("ZT_MESSAGE_CENTER_SETTINGS_CHANGED");
                        _className = "ZTMainWindow";
                        break;
                    }
                case JawsProduct:
                    {
                        _newMessageValue = NativeMethods.RegisterWindowMessage("JW_MESSAGE_CENTER_NEW_MESSAGE");
                        _unreadMessageValue = NativeMethods.RegisterWindowMessage("JW_MESSAGE_CENTER_UNREAD_MESSAGES");
                        _settingsChangeValue = NativeMethods.RegisterWindowMessage("JW_MESSAGE_CENTER_SETTINGS_CHANGED");
                        _className = "JFW";
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"Failed to Register Message: {ex}");
        }
    }

    private void SetProductWindow()
    {
        try
        {
            // Searches by class name alone, with no window title.
            _hwnd = FindWindow(_className!, null);

            if (_hwnd == IntPtr.Zero)
            {
                Logging.FSLog(Logger.General, $"Could not find {_productName} window.");
            }
        }
        catch (Exception ex)
        {
            Logging.FSLog(Logger.General, $"{_productName} communication failure: {ex}");
        }
    }
}
