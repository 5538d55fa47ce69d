/*
 * Attached property that, when set to true on an element, moves keyboard focus to it once its
 * window has first rendered. For a non-empty list box, focus goes to the selected item's container
 * instead of the list itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace MessageCenterUI.Views.Behaviors;

static class FocusBehavior
{
    public static readonly DependencyProperty IsFirstFocusProperty =
        DependencyProperty.RegisterAttached(
           "IsFirstFocus",
            typeof(bool),
            typeof(FocusBehavior),
            new PropertyMetadata(false, OnIsFirstFocusChanged));

    public static bool GetIsFirstFocus(DependencyObject obj) => (bool)obj.GetValue(IsFirstFocusProperty);

    public static void SetIsFirstFocus(DependencyObject obj, bool value) => obj.SetValue(IsFirstFocusProperty, value);

    private static void OnIsFirstFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = d as FrameworkElement;

        // Only a change to true acts; setting it back to false does not remove a handler already
        // added.
        if (control != null && (bool)e.NewValue)
        {
            // GetWindow returns null when the element is not hosted in a window, and then no
            // handler is attached.
            var window = Window.GetWindow(control);

            if (window != null)
            {
                window.ContentRendered += (_, __) =>
                {
                    // When the window was loaded, gives the focus on the selectedItem
                    if (control is ListBox listbox && listbox.Items.Count > 0)
                    {
                        // SelectedIndex is -1 with no selection, so it falls back to the first
                        // item; e.g. -1 gives 0 and 3 stays 3. The container may not be generated
                        // yet, hence the null-conditional Focus.
                        var selectedIndex = listbox.SelectedIndex > 0 ? listbox.SelectedIndex : 0;
                        var item = listbox.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
                        item?.Focus();
                    }
                    else
                    {
                        control.Focus();
                    }
                };
            }
        }
    }
}
