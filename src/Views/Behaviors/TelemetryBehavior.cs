using MessageCenterUI.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MessageCenterUI.Views.Behaviors
{
    class TelemetryBehavior
    {
        public static readonly DependencyProperty NavigationTrackingNameProperty =
            DependencyProperty.RegisterAttached(
               "NavigationTrackingName",
                typeof(string),
                typeof(TelemetryBehavior),
                new PropertyMetadata(null, OnNavigationTrackingNameChanged));

        public static string? GetNavigationTrackingName(DependencyObject obj) => (string?)obj.GetValue(NavigationTrackingNameProperty);

        public static void SetNavigationTrackingName(DependencyObject obj, string? value) => obj.SetValue(NavigationTrackingNameProperty, value);

        /// <summary>
        /// Attaches the navigation tracking Click handler to the button or menu item.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnNavigationTrackingNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                return;
            }

            if (d is Button button)
            {
                button.Click += TrackNavigation;
            }
            else if (d is MenuItem menuItem)
            {
                menuItem.Click += TrackNavigation;
            }
        }

        /// <summary>
        /// Submits the telemetry with how the user used the application. 
        /// Includes what was pressed to navigate, the interaction type and the window
        /// BEWARE: The Name of the button and the window should be always the same for continuous measurement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TrackNavigation(object sender, RoutedEventArgs e)
        {
            var navTarget = GetNavigationTrackingName((DependencyObject)sender);

            if (string.IsNullOrEmpty(navTarget))
            {
                return;
            }

            var window = VisualTreeInspector.FindAncestor<Window>(sender as DependencyObject);

            if (window == null)
            {
                if (sender is MenuItem menuItem)
                {
                    if (menuItem.Parent is ContextMenu contextMenu)
                    {
                        var target = contextMenu.PlacementTarget;

                        if (target != null)
                        {
                            window = VisualTreeInspector.FindAncestor<Window>(target);
                        }
                    }
                }
            }

            if (window == null)
            {
                return;
            }

            if (window.DataContext is not ViewModels.ViewModelBase viewModel)
            {
                return;
            }

            if (viewModel.Telemetry == null)
            {
                return;
            }

            // Window name
            var windowName = window?.Name ?? string.Empty;
            // Control type we are going to use
            var controlTypeUsed = sender.GetType().Name;

            // Keyboard or Mouse
            var interactionType = InputManager.Current?.MostRecentInputDevice switch
            {
                KeyboardDevice => "keyboard",
                MouseDevice => "mouse",
                _ => "unknown",
            };

            viewModel.Telemetry.Submit(TelemetryDataPointName.Navigation, [
                ("Target", navTarget),
                ("ControlType", controlTypeUsed),
                ("InteractionType", interactionType),
                ("Window", windowName)]);
        }
    }
}
