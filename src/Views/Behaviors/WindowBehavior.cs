/*
 * Attached property that switches a window to right-to-left layout when it is set to true and the
 * current UI culture reads right to left.
 */
using System.Globalization;
using System.Windows;

namespace MessageCenterUI.Views.Behaviors
{
    static class WindowBehavior
    {
        public static readonly DependencyProperty FlowDirectionFollowsCultureProperty
            = DependencyProperty.RegisterAttached(
                "FlowDirectionFollowsCulture",
                typeof(bool),
                typeof(WindowBehavior),
                new PropertyMetadata(false, OnFlowDirectionFollowsCultureChanged));

        public static bool GetFlowDirectionFollowsCulture(DependencyObject obj)
            => (bool)obj.GetValue(FlowDirectionFollowsCultureProperty);

        public static void SetFlowDirectionFollowsCulture(DependencyObject obj, bool value)
            => obj.SetValue(FlowDirectionFollowsCultureProperty, value);

        private static void OnFlowDirectionFollowsCultureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Window instances are handled; on any other element, setting the property does
            // nothing.
            if (d is not Window control)
            {
                return;
            }
            // The culture is read once, when the value changes. Setting false does not restore
            // left-to-right, and a left-to-right culture leaves the window's FlowDirection as it
            // was.
            if ((bool)e.NewValue && CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                control.FlowDirection = FlowDirection.RightToLeft;
            }
        }
    }
}
