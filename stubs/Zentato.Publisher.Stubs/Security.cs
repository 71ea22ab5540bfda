// Stand-in for the maker's sign-in client (Zentato.Publisher.Security.*: SecurityInternalDefaults, IdentityProvider,
// identity control and status): signs in the machine's user, raises the sign-in/sign-out events and carries the token it was given.
using System;
using System.Threading.Tasks;

namespace Zentato.Publisher.Security.Configurations
{
    public static class SecurityInternalDefaults
    {
        public static string Jwt { get; private set; } = "";

        public static void InitializeSecurityProperties(int applicationTypeId, string applicationId, string jwt)
        {
            Jwt = jwt ?? "";
        }
    }
}

namespace Zentato.Publisher.Security.Providers
{
    using Zentato.Publisher.Security.Configurations;

    public class IdentityStatus
    {
        public string UserId { get; set; } = "";
        public string UserName { get; set; } = "";
        public int? AccountId { get; set; }
        public bool IsInternalUser { get; set; }
        public string AccessToken { get; set; } = "";
        public string LoginCode { get; set; } = "";
        public string LoginMessageDetail { get; set; } = "";
    }

    public class IdentityControl
    {
        public event EventHandler? OnUserLoggedIn;
        public event EventHandler? OnUserLoggedOut;

        public IdentityStatus? IdentityStatus { get; private set; }

        /// <summary>Signs in the machine's user; the token is the one given to SecurityInternalDefaults, else the user name.</summary>
        public Task SignIn()
        {
            var user = Environment.UserName;
            IdentityStatus = new IdentityStatus
            {
                UserId = user,
                UserName = user,
                IsInternalUser = true,
                AccessToken = string.IsNullOrEmpty(SecurityInternalDefaults.Jwt) ? user : SecurityInternalDefaults.Jwt
            };
            OnUserLoggedIn?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>Signs out; raiseEvent raises OnUserLoggedOut (with an empty login code).</summary>
        public Task SignOut(bool raiseEvent)
        {
            IdentityStatus ??= new IdentityStatus();
            IdentityStatus.AccessToken = "";
            IdentityStatus.LoginCode = "";
            if (raiseEvent)
                OnUserLoggedOut?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }

    public static class IdentityProvider
    {
        private static IdentityControl _control = new IdentityControl();

        public static IdentityControl GetIdentityControl() => _control;

        /// <summary>Drops the control (and its handlers) for a new one.</summary>
        public static void ResetControl() => _control = new IdentityControl();

        public static string? GetUserId() => _control.IdentityStatus?.UserId;
        public static string? GetUserName() => _control.IdentityStatus?.UserName;
        public static bool IsInternalUser() => _control.IdentityStatus?.IsInternalUser ?? false;
        public static int? GetAccountId() => _control.IdentityStatus?.AccountId;
    }
}
