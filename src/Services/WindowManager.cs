/*
 * Resolves windows from the dependency-injection container and either shows them modally, shows
 * them modelessly or returns them unshown. Show and ShowDialog set the given window as owner and
 * copy its icon. Requesting a type the container cannot resolve throws.
 */
using System;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace MessageCenterUI.Services
{
    class WindowManager : IWindowManager
    {
        private readonly IServiceProvider _services;
        public WindowManager(IServiceProvider services)
        {
            _services = services;
        }

        public (TWindow Window, bool DialogResult) ShowDialog<TWindow>(Window owner) where TWindow : Window
        {
            TWindow? window = _services.GetService<TWindow>();
            if (window == null)
            {
                throw new Exception($"Unknown window type: {typeof(TWindow)}");
            }

            window.Owner = owner;
            window.Icon = owner.Icon;
            // ShowDialog blocks until the window closes. A null dialog result, as when the window
            // closes without setting one, counts as false.
            return (window, window.ShowDialog().GetValueOrDefault());
        }

        public void Show<TWindow>(Window owner) where TWindow : Window
        {
            TWindow? window = _services.GetService<TWindow>();
            if (window == null)
            {
                throw new Exception($"Unknown window type: {typeof(TWindow)}");
            }

            window.Owner = owner;
            window.Icon = owner.Icon;
            window.Show();
        }

        public Window Create<TWindow>() where TWindow : Window
        {
            TWindow? window = _services.GetService<TWindow>();
            if (window == null)
            {
                throw new Exception($"Unknown window type: {typeof(TWindow)}");
            }

            return window;
        }
    }
}
