/*
 * Creates windows by type and shows them with an owner, modeless or modal with result.
 */
using System.Windows;

namespace MessageCenterUI.Services;

public interface IWindowManager
{
    void Show<TWindow>(Window owner) where TWindow : Window;
    (TWindow Window, bool DialogResult) ShowDialog<TWindow>(Window owner) where TWindow : Window;
    Window Create<TWindow>() where TWindow : Window;
}
