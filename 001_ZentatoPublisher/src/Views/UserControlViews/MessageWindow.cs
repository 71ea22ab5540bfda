using System.Threading;
using System.Windows;
using Zentato.Publisher.Model.Commom.Enums;
using Zentato.Publisher.ViewModels;

namespace Zentato.Publisher.Views.UserControlViews;

/// <summary>
///     MessageWindow class used for all message form in system.
/// </summary>
public static class MessageWindow
{
    /// <summary>
    ///     The show.
    /// </summary>
    /// <param name="message">
    ///     The message.
    /// </param>
    /// <param name="applicationCurrentName">
    ///     The application current name.
    /// </param>
    /// <param name="type">
    ///     The type.
    /// </param>
    /// <returns>
    ///     The <see cref="bool?"/>.
    /// </returns>
    public static bool? Show(string message, string? applicationCurrentName, eMessageType type, bool showButtonOk = false, string? buttonValue = null, string? btnCloseValue = null, bool setLinkMessage = false, System.Exception? ex = default(System.Exception))
    {
        bool? dialogResult = default(bool?);

        // The dialog runs on its own STA thread, as WPF windows require. Join blocks the calling
        // thread until the dialog closes.
        var thread = new Thread(() =>
        {
            var view = new MessageWindowView
            {
                DataContext = new MessageWindowViewModel(message, applicationCurrentName, type, buttonValue, btnCloseValue, setLinkMessage, ex, showButtonOk)
            };

            view.Topmost = true;
            view.ShowDialog();
            view.Focus();
            // Written on the dialog thread and read by the caller only after Join returns.
            dialogResult = view.DialogResult;
        });

        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();

        return dialogResult;
    }
}
