// Stand-in for Firebase Auth: a plain local store (<persistentDataPath>/auth.json), no network.
// Tasks are already complete when returned; a failure is a faulted task carrying a readable message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public class Credential { internal string Account; }

    public static class GoogleAuthProvider
    {
        // The Google stand-in hands the account's e-mail as the id token.
        public static Credential GetCredential(string idToken, string accessToken) => new Credential { Account = idToken };
    }

    public class UserMetadata { public ulong CreationTimestamp { get; internal set; } }

    public class AuthResult { public FirebaseUser User { get; internal set; } }

    class Account
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Google { get; set; }
        public ulong Created { get; set; }
    }

    class AuthStore
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public string Current { get; set; }
    }

    public class FirebaseUser
    {
        readonly FirebaseAuth auth;
        internal readonly Account A;
        internal FirebaseUser(FirebaseAuth auth, Account a) { this.auth = auth; A = a; }

        public string UserId => A.Id;
        public string Email => A.Email ?? "";
        public UserMetadata Metadata => new UserMetadata { CreationTimestamp = A.Created };

        /// <summary>
        /// No recent sign-in is needed here. Firebase can refuse DeleteAsync, UpdateEmailAsync and
        /// UpdatePasswordAsync with a requires-recent-login error when the last sign-in is old.
        /// </summary>
        public Task DeleteAsync()
        {
            auth.Store.Accounts.Remove(A);
            if (auth.CurrentUser == this) auth.SetUser(null); else auth.Save();
            return Task.CompletedTask;
        }

        public Task UpdateEmailAsync(string email)
        {
            if (auth.Find(email) is Account o && o != A)
                return Task.FromException(new Exception(FirebaseAuth.EmailInUse));
            A.Email = email;
            auth.Save();
            return Task.CompletedTask;
        }

        public Task UpdatePasswordAsync(string password)
        {
            A.Password = password;
            auth.Save();
            return Task.CompletedTask;
        }
    }

    public class FirebaseAuth
    {
        internal const string EmailInUse = "The email address is already in use by another account.";
        static FirebaseAuth instance;

        /// <summary>
        /// A new instance, read afresh from auth.json, replaces the cached one whenever
        /// persistentDataPath differs from its folder. Firebase's DefaultInstance stays the same
        /// object.
        /// </summary>
        public static FirebaseAuth DefaultInstance
        {
            get
            {
                string dir = UnityEngine.Application.persistentDataPath;
                if (instance == null || instance.dir != dir) instance = new FirebaseAuth(dir);
                return instance;
            }
        }

        readonly string dir;
        internal AuthStore Store = new AuthStore();
        EventHandler changed;

        FirebaseAuth(string dir)
        {
            this.dir = dir;
            string f = Path.Combine(dir, "auth.json");
            if (File.Exists(f)) Store = JsonSerializer.Deserialize<AuthStore>(File.ReadAllText(f));
            var a = Store.Accounts.FirstOrDefault(x => x.Id == Store.Current);
            if (a != null) CurrentUser = new FirebaseUser(this, a);
        }

        // As Firebase does, a new handler is called once right after it is added.
        public event EventHandler StateChanged
        {
            add { changed += value; value?.Invoke(this, EventArgs.Empty); }
            remove { changed -= value; }
        }

        public FirebaseUser CurrentUser { get; private set; }

        internal Account Find(string email) =>
            Store.Accounts.FirstOrDefault(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase));

        internal void Save()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "auth.json"), JsonSerializer.Serialize(Store));
        }

        internal void SetUser(Account a)
        {
            if (a == null) CurrentUser = null;
            else if (CurrentUser?.A != a) CurrentUser = new FirebaseUser(this, a);
            Store.Current = a?.Id;
            Save();
            changed?.Invoke(this, EventArgs.Empty);
        }

        Task<AuthResult> SignIn(Account a)
        {
            SetUser(a);
            return Task.FromResult(new AuthResult { User = CurrentUser });
        }

        static Task<AuthResult> Fail(string message) => Task.FromException<AuthResult>(new Exception(message));

        Account NewAccount(string email, string password, string google)
        {
            var a = new Account
            {
                Id = new string(RandomNumberGenerator.GetItems<char>("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 28)),
                Email = email, Password = password, Google = google,
                Created = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            Store.Accounts.Add(a);
            return a;
        }

        /// <summary>
        /// No e-mail format or password length check is made here, whereas Firebase rejects a badly
        /// formatted address and a password shorter than six characters.
        /// </summary>
        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password) =>
            Find(email) != null ? Fail(EmailInUse) : SignIn(NewAccount(email, password, null));

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            var a = Find(email);
            if (a == null) return Fail("There is no user record corresponding to this identifier. The user may have been deleted.");
            if (a.Password == null || a.Password != password) return Fail("The password is invalid or the user does not have a password.");
            return SignIn(a);
        }

        public Task<AuthResult> SignInAnonymouslyAsync() => SignIn(NewAccount(null, null, null));

        public Task<AuthResult> SignInAndRetrieveDataWithCredentialAsync(Credential credential)
        {
            string g = credential?.Account;
            if (string.IsNullOrEmpty(g)) return Fail("The supplied auth credential is malformed or has expired.");
            return SignIn(Store.Accounts.FirstOrDefault(x => x.Google == g) ?? NewAccount(g, null, g));
        }

        public void SignOut()
        {
            if (CurrentUser != null) SetUser(null);
        }
    }
}
