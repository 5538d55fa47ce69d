/*
 * Lists stored messages through MainViewModel and maps mouse, keyboard and system-menu input onto
 * its commands. When the view model raises RefreshNeeded, the refresh is posted to the dispatcher.
 * It runs at once if the window is active; otherwise _refreshOnNextActivate defers it to the next
 * activation. Delete requests from other windows are received for the whole lifetime of the
 * window, while error messages are received only while it is active. An About entry is inserted
 * into the system menu, and a WndProc hook opens AboutWindow when that entry is chosen.
 */
using CommunityToolkit.Mvvm.Messaging;
using MessageCenter;
using MessageCenterUI.Localization;
using MessageCenterUI.Models;
using MessageCenterUI.ViewModels;
using MessageCenterUI.ViewModels.Messages;
using MessageCenterUI.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using FSLogging;
using System.ComponentModel;
using Logger = MessageCenter.Logger;
using System.Globalization;

namespace MessageCenterUI.Views;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    private readonly IWindowManager _windowManager;
    /// <summary>
    /// Set when a refresh arrives while the window is inactive; OnActivated clears it and performs
    /// the refresh.
    /// </summary>
    private bool _refreshOnNextActivate;

    public MainWindow(MainViewModel viewModel, IMessenger messenger, IWindowManager windowManager)
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        ArgumentNullException.ThrowIfNull(messenger);
        ArgumentNullException.ThrowIfNull(windowManager);

        this.InitializeComponent();
        DataContext = viewModel;
        Messenger = messenger;
        _windowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));

        // The culture is captured at construction and reapplied by RunOrScheduleRefresh before
        // each refresh, so refreshed content is formatted with this culture.
        var currentCulture = CultureInfo.CurrentCulture;
        Messenger.Register<DeleteMessageRequestMessage>(this, (_, msg) => Receive(msg));
        // The handler only posts work with BeginInvoke, so the refresh runs later on this window's
        // dispatcher rather than inside the code that raised the event.
        ViewModel.RefreshNeeded += (o, e) =>
        {
            Dispatcher.BeginInvoke(() =>
            {
                RunOrScheduleRefresh(currentCulture);
            });
        };
        this.Closing += MainWindow_Closing;
        // Register access keys
        AccessKeyManager.Register(LocalizedStrings.DeleteButtonAccessKey, DeleteButton);
        AccessKeyManager.Register(LocalizedStrings.SettingsButtonAccessKey, SettingsButton);
    }

    private void MainWindow_Closing(object? sender, CancelEventArgs e)
    {
        // Stored messages are deleted on close, and the delete-request registration made in the
        // constructor is removed here.
        ViewModel.DeleteStoredMessagesCommand.Execute(null);
        Messenger.Unregister<DeleteMessageRequestMessage>(this);
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);

        // Each time this window is activated, register to listen for messages.
        Messenger.Register<ErrorMessage>(this, (_, msg) => Receive(msg));

        ViewModel.IsActive = true;

        // Consumes a refresh that was requested while the window was inactive.
        if (_refreshOnNextActivate)
        {
            _refreshOnNextActivate = false;
            Dispatcher.BeginInvoke(RefreshMessages);
        }
    }

    protected override void OnDeactivated(EventArgs e)
    {
        base.OnDeactivated(e);

        // Each time this window is deactivated, deregister for messages.
        Messenger.Unregister<ErrorMessage>(this);

        ViewModel.IsActive = false;
    }

    private IMessenger Messenger { get; set; }

    private MainViewModel ViewModel => (MainViewModel)DataContext;

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void Receive(ErrorMessage msg)
    {
        Logging.FSLog(Logger.General, $"Error: {msg.Message}");
        MessageBox.Show(msg.Message, LocalizedStrings.GenericErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private void Receive(DeleteMessageRequestMessage msg)
    {
        ViewModel.DeleteMessage(msg.Message);
        // The reply of true tells the requesting side that the delete was performed.
        msg.Reply(true);  // Confirm that this message was handled. This is the only window querying for this message.
        EnsureSelectedMessageIsFocused();
    }

    /// <summary>
    /// This runs in the preview phase, before the button's own click handling; answering No leaves
    /// the message untouched. The item's DataContext is passed as-is and may be null if it is not
    /// an ObservableMessage.
    /// </summary>
    private void MessageListItemDeleteButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is Button button)
        {
            if (MessageBox.Show(LocalizedStrings.ConfirmMessageDeleteMessage, LocalizedStrings.ConfirmMessageDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            ViewModel.DeleteMessage(button.DataContext as ObservableMessage);
        }
    }

    private void MessageListItem_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Space adds the focused item to the selection instead of replacing it, which lets
        // keyboard users build a multi-selection.
        if (e.Key == Key.Space)
        {
            // When Space is pressed, also select this message item
            if (sender is FrameworkElement element)
            {
                MessagesListBox.SelectedItems.Add(element.DataContext);
                e.Handled = true;
            }
        }
        if (e.Key == Key.Enter)
        {
            ShowMessageWindow();
        }
        // Delete and Backspace remove every selected message after confirmation; answering No
        // returns without marking the key handled.
        if (e.Key == Key.Delete || e.Key == Key.Back)
        {
            if (MessageBox.Show(LocalizedStrings.ConfirmMessageDeleteMessage, LocalizedStrings.ConfirmMessageDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            ViewModel.DeleteSelectedMessagesCommand.Execute(null);
            e.Handled = true;
        }
    }

    private void MessagesListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is ListBoxItem)
        {
            ShowMessageWindow();
        }
    }

    /// <summary>
    /// Enter and double-click share this method. Nothing opens unless a message is selected, and
    /// the MessageWindow is owned by this window.
    /// </summary>
    private void ShowMessageWindow()
    {
        if (ViewModel.SelectedMessage != null)
        {
            _windowManager.Show<MessageWindow>(this);
        }
    }

    private void SettingsButton_Click(object sender, RoutedEventArgs e)
    {
        _windowManager.ShowDialog<SettingsWindow>(this);
    }

    /// <summary>
    /// UpdateLayout forces item containers to be generated before they are looked up. An index of
    /// -1 (no selection) or 0 both fall back to 0. For example, after deleting the selected item,
    /// focus moves to the first item. ContainerFromIndex returns null for an empty list or a
    /// container that has not been generated, hence the null-conditional Focus.
    /// </summary>
    private void EnsureSelectedMessageIsFocused()
    {
        MessagesListBox.UpdateLayout();
        var selectedIndex = (MessagesListBox.SelectedIndex > 0) ? MessagesListBox.SelectedIndex : 0;
        var messageListContainer = (ListBoxItem)MessagesListBox.ItemContainerGenerator.ContainerFromIndex(selectedIndex);
        messageListContainer?.Focus();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        var hwnd = new WindowInteropHelper(this).Handle;
        // Gets the handle of this window's system menu, which the two inserts below modify by
        // position.
        var menu = NativeMethods.GetSystemMenu(hwnd, false);

        // Add According using https://www.pinvoke.net/default.aspx/user32.insertmenu
        var MF_BYPOSITION = 0x00000400;
        var MF_SEPARATOR = 0x00000800;
        var MF_STRING = 0x00000000;
        NativeMethods.InsertMenu(menu, 5, MF_SEPARATOR | MF_BYPOSITION, 0, string.Empty); // <-- Add a menu seperator
        // Command id 1000 is the value WndProc compares against to recognise the About item.
        NativeMethods.InsertMenu(menu, 7, MF_STRING | MF_BYPOSITION, 1000, LocalizedStrings.AboutMenuItem);

        // Add WndProc hook
        HwndSource src = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
        src.AddHook(WndProc);
    }

    /// <summary>
    /// Only the About command is marked handled; every other message is left unhandled and passes
    /// on to normal processing.
    /// </summary>
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == (int)WindowsMessageFlags.WM_SYSCOMMAND)
        {
            var wParamInt = wParam.ToInt32();
            if (wParamInt == 1000)
            {
                // Show about window
                _windowManager.ShowDialog<AboutWindow>(this);

                // Handle the message
                handled = true;
            }
        }

        return IntPtr.Zero;
    }

    private void RunOrScheduleRefresh(CultureInfo currentCulture)
    {
        CultureInfo.CurrentCulture = currentCulture;
        CultureInfo.CurrentUICulture = currentCulture;

        // Refreshing immediately is limited to an active window; otherwise the refresh is deferred
        // to OnActivated.
        if (ViewModel.IsActive)
        {
            RefreshMessages();
            return;
        }

        _refreshOnNextActivate = true;
    }

    private void RefreshMessages()
    {
        // Keyboard focus is read before the command runs, because the refresh can replace the
        // list's items and lose focus.
        var shouldRestoreListFocus = MessagesListBox.IsKeyboardFocusWithin;

        ViewModel.RefreshMessagesCommand.Execute(null);

        MessagesListBox.UpdateLayout();
        MessagesListBox.ScrollIntoView(MessagesListBox.SelectedItem);

        // Focus is restored in a later dispatcher pass so it happens after the reloaded list has
        // laid out.
        if (shouldRestoreListFocus)
        {
            // Maintain focus after reloading content
            Dispatcher.BeginInvoke(EnsureSelectedMessageIsFocused);
        }
    }

    private void MessagesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Focus follows the selection only when keyboard focus is already in the list and an item
        // was actually added.
        if (MessagesListBox.IsKeyboardFocusWithin && e.AddedItems.Count > 0)
        {
            EnsureSelectedMessageIsFocused();
        }
    }

    private void SearchBox_GotFocus(object sender, RoutedEventArgs e)
    {
        SearchBox.SelectAll();
    }

    private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Enter moves focus out of the search box to the next control.
            case Key.Enter:
                SearchBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
                break;

            case Key.Escape:
                // Escape is consumed only when there is text to clear; with an empty box it stays
                // unhandled.
                if (!string.IsNullOrEmpty(ViewModel.SearchText))
                {
                    ViewModel.ClearSearchCommand.Execute(null);
                    e.Handled = true;
                }
                break;

            // Ctrl+Z is intercepted in the preview phase and marked handled so it does not reach
            // the text box.
            case Key.Z:
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    RestoreRecentlyDeletedMessage();
                    e.Handled = true;
                }
            break;
        }
    }

    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show(LocalizedStrings.ConfirmMessageDeleteMessage, LocalizedStrings.ConfirmMessageDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
        {
            return;
        }
        ViewModel.DeleteSelectedMessagesCommand.Execute(null);
        EnsureSelectedMessageIsFocused();
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // Covers Ctrl+Z everywhere in the window except the search box, which handles it in its
        // own preview handler.
        if (e.Key == Key.Z && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            RestoreRecentlyDeletedMessage();
            e.Handled = true;
        }
    }

    private void RestoreRecentlyDeletedMessage()
    {
        // After a restore, focus returns to the selected list item, or to the first item if none
        // is selected.
        ViewModel.RestoreRecentlyDeletedMessageCommand.Execute(null);

        EnsureSelectedMessageIsFocused();
    }
}
