/*
 * Code-behind for the main window: dragging with the left mouse button moves the window, closing
 * it signs the user out, and Topmost is cleared once the content renders.
 */
using System;
using System.ComponentModel;
using Zentato.Publisher.Security.Providers;

namespace Zentato.Publisher;

/// <summary>
/// Lógica interna para MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        DragMove();
    }

    private async void Window_Closing(object sender, CancelEventArgs e)
    {
        await IdentityProvider.GetIdentityControl().SignOut(false);
    }

    private void Window_ContentRendered(object sender, EventArgs e)
    {
        // Topmost stays set while the application is closing.
        if (App.IsToClose)
            return;
        Topmost = false;
    }
}
