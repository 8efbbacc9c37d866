// Stand-in for Google Sign-In: not a rebuilt service. It "signs in" the account named by the
// FARM_GOOGLE_ACCOUNT setting (an e-mail address) and hands that e-mail as the IdToken.
using System;
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId { get; set; }
        public bool RequestIdToken { get; set; }
    }

    public class GoogleSignInUser
    {
        public string IdToken { get; internal set; }
        public string AuthCode { get; internal set; }
    }

    public class GoogleSignIn
    {
        public static GoogleSignInConfiguration Configuration { get; set; }
        public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

        public Task<GoogleSignInUser> SignIn()
        {
            string account = Environment.GetEnvironmentVariable("FARM_GOOGLE_ACCOUNT")?.Trim();
            if (string.IsNullOrEmpty(account))
                return Task.FromException<GoogleSignInUser>(new Exception("No Google account is set on this device."));
            return Task.FromResult(new GoogleSignInUser { IdToken = account });
        }

        public void SignOut() { }
    }
}
