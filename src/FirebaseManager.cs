/*
 * Wraps Firebase Authentication for email, Google-credential and anonymous sign-in, plus account
 * deletion, password and email changes, and sign-out. The async methods return a status string
 * instead of throwing: a leading "0" means success, and "1" or "2" means failure, followed by a
 * message. Start must run before any of them, because it fetches the default FirebaseAuth into
 * auth and subscribes AuthStateChanged, which copies the signed-in user into user; OnDestroy
 * removes that subscription. Successful registration and sign-ins record users through
 * SQL_game_sys, and the email and Google sign-ins set Main.Global.登入條件.
 */
using Firebase.Auth;
using UnityEngine;
using System;
using System.Threading.Tasks;

public class FirebaseManager : MonoBehaviour
{

	/// <summary>
	/// Null until Start runs, so every method here depends on Start having run first.
	/// </summary>
	public FirebaseAuth auth;
	/// <summary>
	/// Written only by AuthStateChanged; the delete method uses its own local variable instead.
	/// </summary>
	public FirebaseUser user;
    // Start is called before the first frame update
    void Start()
    {
		auth = FirebaseAuth.DefaultInstance; //取得實例
		auth.StateChanged += AuthStateChanged; //登入狀態改變時，放入AuthStateChanged，讓AuthStateChanged一直監控是否有變動
    }

    //註冊
    public async Task<string> Register(string email, string password)
    {
        try
        {
            //註冊取得實例
            var RegisterTask = auth.CreateUserWithEmailAndPasswordAsync(email, password);
            await RegisterTask;
        //結果
        if (RegisterTask.IsCanceled) { return "2-取消"; }
        else if (RegisterTask.IsFaulted) { Debug.Log(RegisterTask.Exception.InnerException.Message); return "1-" + RegisterTask.Exception.InnerException.Message; }
        else if (RegisterTask.IsCompletedSuccessfully)
            {
                Debug.Log("註冊成功");
                // Stores the new account's Firebase user id and creation timestamp as text; the
                // remaining literal arguments are passed as they stand.
                SQL_game_sys.SQL_使用者_新增(RegisterTask.Result.User.UserId, RegisterTask.Result.User.Metadata.CreationTimestamp.ToString(), "遊客", password, "0", "", "1", "0");
                return "0-註冊成功";
            }
        //出現不是上述三種原因的錯誤
        Debug.Log("註冊失敗，未知錯誤");
        return "1-未知错误";
        }
        catch (Exception e) {
            // Reached whenever awaiting the task throws, which includes a faulted or canceled
            // task.
            Debug.Log("註冊失敗:"+e.Message);
            return "1-"+e.Message; 
        }
    }

    //登入
    public async Task<string> 登入(string email , string password)
    {
        try
        {
            //登入取得實例
            var signInTask = auth.SignInWithEmailAndPasswordAsync(email, password);
            await signInTask;
            //結果
            if (signInTask.IsFaulted) { Debug.Log(signInTask.Exception.InnerException.Message);return "1-" + signInTask.Exception.InnerException.Message; }
            else if (signInTask.IsCompletedSuccessfully)
            {
                Debug.Log("登录成功!");
                // Email sign-in sets this to 0; Google sign-in sets it to 1.
                Main.Global.登入條件 = 0f;
                return "0-登录成功!";
            }
            
            //出現不是上述兩種原因的錯誤
            Debug.Log("登录失败：未知错误");
            return "1-未知错误";
        }
        catch (Exception e) { Debug.Log("登录失败："+e.Message);return "1-" + e.Message; }
    }

    //Google登入
    public async Task<string> Google登入(string googleIdToken,string googleAccessToken,string passowrd)
    {
        try
        {
            // Builds a Firebase credential from the Google id and access tokens.
            var credential = Firebase.Auth.GoogleAuthProvider.GetCredential(googleIdToken, googleAccessToken); 
            // - 使用Google 身份訊息物件create Firebase身份訊息物件
            var googlesignintask = auth.SignInAndRetrieveDataWithCredentialAsync(credential);
            await googlesignintask;
            if (googlesignintask.IsFaulted)
            {
                return "1-1." + googlesignintask.Exception.InnerException.Message;
            }
            else if (googlesignintask.IsCompletedSuccessfully)
            {
                Main.Global.登入條件 = 1f;
                string ID = googlesignintask.Result.User.UserId;
                ulong CreationTimestamp = googlesignintask.Result.User.Metadata.CreationTimestamp;
                // A user row is added only when SQL_Module.dr.Read() returns false after this
                // query, so a returning Google user is not inserted twice.
                SQL_game_sys.SQL_使用者_查詢暱稱(ID);
                //如果資料不存在
                if (!SQL_Module.dr.Read())
                {
                    SQL_game_sys.SQL_使用者_新增(ID, CreationTimestamp.ToString(), "GOOGLE遊客", passowrd, "0", "", "0", "1");
                }
                return "0";
            }
            else
            {
                // The suffixes "1-1.", "1-2." and "1-3." tell apart a faulted task, an unexpected
                // task state and a thrown exception.
                return "1-2.未知错误";
            }
        }
        catch (Exception e)
        {
            return "1-3." + e.Message;
        }
    }

    //遊客登入
    public async Task<string> 遊客登入()
    {
        try
        {
        //遊客登入取得實例
        var signInTask = auth.SignInAnonymouslyAsync();
        await signInTask;
        //結果
        if (signInTask.IsCompleted && !signInTask.IsCanceled && !signInTask.IsFaulted)
        {
            Debug.Log("遊客登入成功!");
                //成功時新增新遊客至SQL
                string ID = signInTask.Result.User.UserId;
                ulong CreationTimestamp = signInTask.Result.User.Metadata.CreationTimestamp;
                Debug.Log(ID);
                // Unlike the Google path, this inserts a row on every successful anonymous sign-in
                // without first querying for one.
                SQL_game_sys.SQL_使用者_新增(ID, CreationTimestamp.ToString(), "遊客", "", "0", "", "0", "0");
                return "0";
        }
        else
        {
            Debug.LogError("2-1."+ signInTask.Exception);
            return "2-1."+ signInTask.Exception;
        }
        }
        catch (Exception e)
        {
            Debug.LogError("2-2."+e.Message);
            // Anonymous sign-in failures use the "2-1." and "2-2." prefixes instead of "1-".
            return "2-2."+e.Message;
        }
    }

    //刪除使用者
    public async Task<string> 刪除使用者()
    {
        try
        {
            //使用 Auth_firebase.CurrentUser來得到目前系統登入的使用者。
            FirebaseUser user = auth.CurrentUser;

            // With no signed-in user, this returns the "1-" message without calling Firebase.
            if (user != null)
            {
                //使用 user.DeleteAsync() 來刪除使用者。	
                await user.DeleteAsync();
                return "0-使用者資料刪除成功";
            }
            else
            {
                return "1-沒有使用者登入";
            }
        }
        catch (Exception e) { return "1-" + e.Message; }


    }

    //重設密碼
    public async Task<string> 重設密碼(string password)
    {
        try
        {
            // If CurrentUser is null, the NullReferenceException is caught and returned as "1-"
            // plus its message.
            await auth.CurrentUser.UpdatePasswordAsync(password);
            return "0-密碼重設成功";
        }
        catch (Exception e)
        {
            return "1-" + e.Message;
        }
    }

    //重設EMAIL
    public async Task<string> 重設EMAIL(string password)
    {
        try
        {
            // The argument is passed as the new email; the result strings here carry no numeric
            // status prefix.
            await auth.CurrentUser.UpdateEmailAsync(password);
            return "邮箱重设成功";
        }
        catch (Exception e)
        {
            return "重设邮箱时出错：" + e.Message;
        }
    }

    //登出
    public void 登出()
    {
        auth.SignOut();
    }

    //登入狀態改變時
    void AuthStateChanged(object sender, EventArgs eventArgs)
    {
        // Compares references, so a sign-out sets user to null; only a non-null user is logged.
        if (auth.CurrentUser != user) //判斷current user是否不是user
        {
            user = auth.CurrentUser;  //如果不相同 那user等於currentUser
            if (user != null) //判斷當前user是否還存在
            {
                Debug.Log("登入帳號 - "+user.Email); //如存在
            }
        }
    }

    void OnDestroy() //中斷時
    {   
        // Unsubscribing stops the shared auth instance from calling into this destroyed component.
        auth.StateChanged -= AuthStateChanged;
    }
}
