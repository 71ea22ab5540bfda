/*
 * Signs out through the identity control, passing true, and awaits that call inside an async void
 * Execute.
 */
namespace Zentato.Publisher.Command
{
    using Zentato.Publisher.Security.Providers;

    public class CloseCommand : CommandBase
    {
        public override async void Execute(object parameter)
        {
            await IdentityProvider.GetIdentityControl().SignOut(true);
        }
    }
}
