/*
 * Runs one Unity scene that handles sign-in, the user profile, a home screen with lunar-calendar,
 * video and news panels, and the user's own post list. SetupLayout fixes the canvas scaling,
 * checks the app version against the database, picks the first panel to show and subscribes
 * AuthStateChanged. The Google, ID and registration paths all finish in 查詢暱稱, which copies the
 * profile row into the input fields, Main.Global and the 檢查 flag. AuthStateChanged reads 檢查 to
 * choose the next panel, then starts the video and news coroutines. Confirmation prompts store the
 * pending action in 編輯判斷 for 編輯是 to run. Post loading writes 圖片資料庫名稱 and 錄音資料庫名稱 before setting
 * the connection strings that the later image and audio queries use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Android;
using Google;
using System.Threading.Tasks;
using System.Linq;
using System.Data;
using HtmlAgilityPack;
using SimpleJSON;
using Unity.VisualScripting;

public class login : MonoBehaviour
{
    #region 暫存參數

    #endregion
    #region 平台參數
    /// <summary>
    /// Passed as WebClientId to GoogleSignInConfiguration in SignInWithGoogle. Because the field is
    /// public and serialized, a value set in the Inspector replaces this default.
    /// </summary>
    public string WebUrl = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
    #endregion

    #region 貼上參數
    /// <summary>
    /// Both sprites are handed to every AudioPlayer that CreatePost or 讀取貼文 adds to a post that has
    /// audio.
    /// </summary>
    public Sprite playSprite;
    public Sprite pauseSprite;
    /// <summary>
    /// Template copied for each post. CreatePost and 讀取貼文 find its children by name (相片, 相片數, 暱稱,
    /// 地點, 時間, 內容, 顯示錄音 with 時間/按鈕/時間軸, 刪除) and use several of them without a null check, so
    /// renaming a child breaks post creation.
    /// </summary>
    public GameObject buttonPrefab1;
    /// <summary>
    /// Parent of posts in windowed mode. post計算 sets its height to the sum of the post heights
    /// currently in the window.
    /// </summary>
    public Transform buttonParent1;
    /// <summary>
    /// Used only when all posts are built at once: 讀取貼文 sets its height to the stacked height of
    /// every post.
    /// </summary>
    public GameObject buttonceneter1;
    /// <summary>
    /// Outer post scroll view. Its onValueChanged event drives the three-post window in
    /// OnScrollValueChanged.
    /// </summary>
    public ScrollRect buttonscroll1;
    public RectTransform contentRectTransform;
    /// <summary>
    /// ParseNews fills 新聞標題, 新聞日期 and 新聞按鈕 by index for up to five table rows, so each array needs
    /// five elements.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] 新聞標題;
    [SerializeField] TextMeshProUGUI[] 新聞日期;
    [SerializeField] Button[] 新聞按鈕;
    /// <summary>
    /// GetPlaylistVideos fills these slots by index for up to five videos, so both arrays need five
    /// elements.
    /// </summary>
    [SerializeField] TextMeshProUGUI[] 氣象標題;
    [SerializeField] Button[] 氣象按鈕;
    /// <summary>
    /// 查詢暱稱 sets interactable twice. The 重設密碼 check runs last, so the final state depends only on
    /// that column.
    /// </summary>
    [SerializeField] Button 綁定紐;
    #endregion

    #region 編輯參數
    [SerializeField] GameObject 編輯頁;
    [SerializeField] GameObject 編輯頁1;
    [SerializeField] GameObject 編輯頁2;
    [SerializeField] GameObject 編輯_pl;
    [SerializeField] GameObject 新增_pl;
    [SerializeField] GameObject 首頁_pl;
    [SerializeField] GameObject 下排紐;
    [SerializeField] GameObject 編輯頁3;
    [SerializeField] Button 刪除;
    [SerializeField] Button 登出;
    [SerializeField] Button 保存;
    [SerializeField] TextMeshProUGUI 編輯文字;
    [SerializeField] TextMeshProUGUI 信箱_lb;
    [SerializeField] TextMeshProUGUI 今日日期;
    [SerializeField] TextMeshProUGUI 農曆日期;
    [SerializeField] TextMeshProUGUI 沖煞;
    [SerializeField] TextMeshProUGUI 宜;
    [SerializeField] TextMeshProUGUI 忌;
    [SerializeField] TextMeshProUGUI 節氣;
    [SerializeField] TextMeshProUGUI 侯;
    /// <summary>
    /// The action waiting for confirmation: "修改", "登出", "刪除" or "ID綁定", or "" when nothing is
    /// pending. The prompt methods set it, 編輯是 acts on it, and 編輯否 and the close paths clear it.
    /// </summary>
    private string 編輯判斷 = "";
    #endregion

    #region FB參數
    [SerializeField] GameObject 登入頁;
    [SerializeField] GameObject 登入1;
    [SerializeField] GameObject 登入2;
    [SerializeField] GameObject 輸入面;
    [SerializeField] TextMeshProUGUI 輸入問題;
    [SerializeField] GameObject 輸入1;
    [SerializeField] GameObject 輸入2;
    [SerializeField] GameObject 主畫面;
    [SerializeField] GameObject 貼文面;
    [SerializeField] GameObject 介紹面;
    [SerializeField] GameObject 更新面;
    [SerializeField] TMP_InputField 密碼;
    [SerializeField] GameObject 錯誤訊息2_lb;


    [SerializeField] TextMeshProUGUI UID;
    [SerializeField] TextMeshProUGUI 編輯問題;
    [SerializeField] TMP_InputField 初姓名;
    [SerializeField] TMP_InputField 初電話;
    [SerializeField] TMP_InputField 初地址;
    [SerializeField] TMP_InputField 姓名;
    [SerializeField] TMP_InputField 電話;
    [SerializeField] TMP_InputField 地址;
    #endregion
    /// <summary>
    /// Its auth.StateChanged is subscribed in SetupLayout and unsubscribed in OnDestroy. Its user
    /// is read in many places and assumed non-null after sign-in.
    /// </summary>
    [SerializeField] FirebaseManager firebaseManager;
    public CanvasScaler canvasScaler;
    private float screenWidth;
    private float screenHeight;
    private ScreenOrientation currentOrientation;


    [SerializeField] GameObject 讀取面板;
    [SerializeField] TextMeshProUGUI 讀取;
    /// <summary>
    /// loadingText and dotCount are the cycling state of AnimateText and are used nowhere else.
    /// </summary>
    private string loadingText = "";
    [SerializeField] GameObject 刪除面板;
    private int dotCount;
    /// <summary>
    /// Set true while OnScrollValueChanged swaps posts and moves the content. Any call that arrives
    /// while it is true returns at once, so one swap cannot start inside another.
    /// </summary>
    private bool isLoadingPost;

    /// <summary>
    /// Work is delegated to a coroutine so SetupLayout can wait one frame before the database
    /// calls.
    /// </summary>
    void Start()
    {
        StartCoroutine(SetupLayout()); // 使用協程來執行排版設置
    }

    private IEnumerator SetupLayout()
    {
        // AnimateText loops with while(true) and is never stopped, so the loading text keeps
        // animating for the life of this object even while 讀取面板 is hidden.
        StartCoroutine(AnimateText());

        讀取面板.SetActive(true);
        Screen.autorotateToPortrait = false;        // 禁用自動旋轉
        Screen.orientation = ScreenOrientation.Portrait; // 強制方向
        screenWidth = UnityEngine.Screen.width;
        screenHeight = UnityEngine.Screen.height;
        // Aspect-ratio threshold 9/19 ≈ 0.4737, compared against short side ÷ long side.
        float rate = 9.0f / 19.0f;
        if (canvasScaler == null)
        {
            canvasScaler = GetComponent<CanvasScaler>(); // 確保 CanvasScaler 被正確設置
        }

        // Both branches leave Main.Global.rate as short side ÷ long side and rate_ as its inverse.
        // Portrait 1080×2400 gives 0.45, below the threshold, so match is 0 (width). 1080×1920
        // gives 0.5625, so match is 1 (height). Landscape 2400×1080 gives rate_ 2.22 and rate
        // 0.45, the same result as portrait.
        if (UnityEngine.Screen.width < UnityEngine.Screen.height)
        {
            Main.Global.rate = screenWidth / screenHeight;
            Main.Global.rate_ = 1 / Main.Global.rate;
            if (Main.Global.rate > rate)
            {
                canvasScaler.matchWidthOrHeight = 1;
            }
            else
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
        }
        else
        {
            Main.Global.rate_ = screenWidth / screenHeight;
            Main.Global.rate = 1 / Main.Global.rate_;
            if (Main.Global.rate > rate)
            {
                canvasScaler.matchWidthOrHeight = 1;
            }
            else
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
        }
        // Waits one frame before the synchronous database work so the layout set above is applied
        // first.
        yield return null; // 等待一幀，以確保佈局更新完成
        // The connection string must be chosen before SQL_版本號 and the later queries, which act on
        // it.
        SQL_CommString.SQL_連線字串_正式_SQL();
        SQL_game_sys.SQL_版本號();
        讀取面板.SetActive(false);
        // If no version row comes back, no panel is switched and AuthStateChanged is never
        // subscribed. The web-page table below is still loaded.
        if (SQL_Module.dr.Read())
        {
            string ver = SQL_Module.dr["安卓系統版本號"].ToString();
            string ver_ = SQL_Module.dr["安卓送審版本號"].ToString();
            // The app version must equal one of the two stored versions. Otherwise only the update
            // panel is shown and the auth handler is not attached, so the sign-in flow cannot
            // continue.
            if (Application.version != ver && Application.version != ver_)
            {
                登入頁.SetActive(false);
                主畫面.SetActive(false);
                貼文面.SetActive(false);
                介紹面.SetActive(false);
                更新面.SetActive(true);
            }
            else
            {
                Debug.Log(貼文面.GetComponent<RectTransform>().rect.width);
                // 開啟貼文 sets Main.Global.回貼 true and 回主畫面 sets it false. If it is still true when
                // this scene starts, the post panel opens instead of the login page.
                if (Main.Global.回貼)
                {
                    登入頁.SetActive(false);
                    主畫面.SetActive(false);
                    貼文面.SetActive(true);
                    介紹面.SetActive(false);
                    更新面.SetActive(false);
                    下排紐.SetActive(true);
                    編輯_pl.SetActive(false);
                    新增_pl.SetActive(true);
                    首頁_pl.SetActive(true);
                }
                else
                {
                    登入頁.SetActive(true);
                    主畫面.SetActive(false);
                    貼文面.SetActive(false);
                    介紹面.SetActive(false);
                    更新面.SetActive(false);
                    登入1.SetActive(true);
                    登入2.SetActive(false);
                    下排紐.SetActive(false);
                }
                // From here on, sign-in and sign-out changes reach AuthStateChanged, which picks
                // the panels and loads the home data.
                firebaseManager.auth.StateChanged += AuthStateChanged;
            }
        }
        // Loaded regardless of the version result. Column 0 holds a key and column 1 a URL, and
        // 介紹1–3 look rows up by key.
        DataSet ds = new DataSet();
        SQL_game_sys.SQL_網頁讀取();
        SQL_Module.da.Fill(ds);
        網頁 = ds.Tables[0];
    }

    System.Data.DataTable 網頁;

    /// <summary>
    /// Holds the most recently created web view. 回主畫面 destroys its GameObject.
    /// </summary>
    private UniWebView webView1;

    /// <summary>
    /// Creates a new GameObject and web view on each call and stores it in webView1. The frame uses
    /// the screen size captured in SetupLayout and leaves 150 pixels free at the bottom.
    /// </summary>
    private void 家網頁(string 網址)
    {
        GameObject uniwebview = new GameObject("UniWebView");
        webView1 = uniwebview.AddComponent<UniWebView>();
        webView1.Load(網址);
        webView1.Frame = new Rect(0, 0, screenWidth, screenHeight - 150);
        webView1.Show();
    }

    /// <summary>
    /// 原文字 is captured once when the coroutine starts, so any later change to 讀取.text is
    /// overwritten within half a second. The dots cycle through "", ".", "..", "..." and back to
    /// "", a full cycle every two seconds.
    /// </summary>
    private IEnumerator AnimateText()
    {
        String 原文字 = 讀取.text;
        while (true)
        {
            yield return new WaitForSeconds(0.5f); // 控制每0.5秒轉一圈
            if (dotCount < 3)
            {
                loadingText += "."; // 每次點數量遞增1
                dotCount++;
            }
            else
            {
                loadingText = ""; // 到達max量之後重置
                dotCount = 0;
            }
            讀取.text = 原文字 + loadingText;
        }
    }



    #region 貼文程式碼
    /// <summary>
    /// In windowed mode the list holds the three posts in display order, covering 貼文 rows
    /// currentIndex-1 to currentIndex+1. With currentIndex at 1, the rows are 0, 1 and 2.
    /// </summary>
    private List<GameObject> posts = new List<GameObject>(); // 儲存 "按照鈕" 的列表
    private int currentIndex = 1; // 目前顯示的第一個 "按照鈕" 的索引
    /// <summary>
    /// Columns used: 0 post number, 1 timestamp, 2 text, 8 audio marker, 9 and 10 location parts,
    /// 12 image database name, 13 audio database name.
    /// </summary>
    System.Data.DataTable 貼文;
    private float 總高 = 0;

    /// <summary>
    /// Set by a post's delete button, used by 刪除是, and cleared by 刪除否.
    /// </summary>
    private string 預刪除單號 = "";

    /// <summary>
    /// Sizes the parent to the current window only, so the scroll range always covers exactly the
    /// posts that exist.
    /// </summary>
    private void post計算()
    {
        總高 = 0;
        foreach (var post in posts)
        {
            RectTransform rect = post.GetComponent<RectTransform>();
            Vector2 sizeDelta = rect.sizeDelta;
            總高 += sizeDelta.y;
        }
        RectTransform tr = buttonParent1.GetComponent<RectTransform>();
        tr.sizeDelta = new Vector2(tr.sizeDelta.x, 總高);
    }

    private void OnScrollValueChanged(Vector2 value)
    {
        if (isLoadingPost)
        {
            return;
        }

        // Near the top and moving upward with rows above the window: the bottom post is dropped
        // and the row above is inserted first. With currentIndex 3 (rows 2–4), row 4 is removed,
        // currentIndex becomes 2 and row 1 is created, giving rows 1–3.
        if (buttonscroll1.velocity.y > 0 && buttonscroll1.normalizedPosition.y > 0.9f && currentIndex > 1)
        {
            isLoadingPost = true;
            RemovePost(true);
            currentIndex--;
            // currentIndex has already been decremented, so currentIndex-1 is the row just above
            // the new window.
            CreatePost(currentIndex - 1, true);
            post計算();
            isLoadingPost = false;
        }
        // 如果是向下滾動且接近底部，則生成新的 "按照鈕" 並移除最上面的
        else if (buttonscroll1.velocity.y < 0 && buttonscroll1.normalizedPosition.y < 0.1f && currentIndex < GetTotalPostsCount() - 2)
        {
            isLoadingPost = true;
            RemovePost(false);
            currentIndex++;
            CreatePost(currentIndex + 1, false);
            post計算();
            isLoadingPost = false;
        }
    }

    // 創建一個 "按照鈕"
    private void CreatePost(int i, bool 首位)
    {
        if (i < 0 || i >= GetTotalPostsCount())
        {
            return;
        }

        GameObject newPost = Instantiate(buttonPrefab1, buttonParent1);
        newPost.name = "Post_" + i; // 給每個 "按照鈕" 一個唯一的名稱

        // 定義scroll1和content1的引用
        ScrollRect scroll1 = newPost.transform.Find("相片")?.GetComponent<ScrollRect>();
        RectTransform content1 = scroll1.content;
        // 定義copy1的引用
        Image copy1 = content1.transform.Find("圖")?.GetComponent<Image>();
        // These shared fields are overwritten by every post built. The connection-string calls
        // must follow immediately, because 圖片讀取 and SQL_讀取錄音 query whichever databases were set
        // last.
        圖片資料庫名稱 = 貼文.Rows[i][12].ToString();
        錄音資料庫名稱 = 貼文.Rows[i][13].ToString();

        SQL_CommString.SQL_連線字串_錄音_SQL(錄音資料庫名稱);
        SQL_CommString.SQL_連線字串_圖片_SQL(圖片資料庫名稱);
        圖片讀取(貼文.Rows[i][0].ToString(), copy1, content1, scroll1);

        // The 圖 template is hidden only after 圖片讀取 has copied it, so only the copies stay visible.
        copy1.gameObject.SetActive(false);

        TextMeshProUGUI canvasText = newPost.transform.Find("相片數")?.GetComponent<TextMeshProUGUI>();
        var photoview = scroll1.AddComponent<PhotoScrollView>();
        photoview.largeScrollView = buttonscroll1;
        photoview.smallScrollView = scroll1;
        photoview.pageIndicatorText = canvasText;
        photoview.swipeThreshold = 200f;
        photoview.snapSpeed = 10f;
        photoview.threshold = 100f;
        photoview.InitAfterMainScriptStarts();


        TextMeshProUGUI 暱稱 = newPost.transform.Find("暱稱")?.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI 地址 = newPost.transform.Find("地點")?.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI 時間 = newPost.transform.Find("時間")?.GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI 內容 = newPost.transform.Find("內容")?.GetComponent<TextMeshProUGUI>();
        Image 錄音 = newPost.transform.Find("顯示錄音")?.GetComponent<Image>();
        TextMeshProUGUI 錄音時間 = 錄音.transform.Find("時間")?.GetComponent<TextMeshProUGUI>();
        Button 錄音紐 = 錄音.transform.Find("按鈕")?.GetComponent<Button>();
        Slider 錄音時間軸 = 錄音.transform.Find("時間軸")?.GetComponent<Slider>();
        Button 刪除紐 = newPost.transform.Find("刪除")?.GetComponent<Button>();
        // The lambda captures this call's own i. It sets the row's database names again when
        // clicked, because by then the shared fields may belong to another post.
        刪除紐.onClick.AddListener(() =>
        {
            預刪除單號 = 貼文.Rows[i][0].ToString();
            SQL_CommString.SQL_連線字串_錄音_SQL(貼文.Rows[i][13].ToString());
            SQL_CommString.SQL_連線字串_圖片_SQL(貼文.Rows[i][12].ToString());
            貼文面.SetActive(false);
            刪除面板.SetActive(true);
        }
                            );
        暱稱.text = Main.Global.使用者暱稱;
        // The two location columns are joined with no separator.
        地址.text = 貼文.Rows[i][9].ToString() + 貼文.Rows[i][10].ToString();
        時間.text = ConvertToCustomFormat(貼文.Rows[i][1].ToString());
        float 高 = 0;


        // A non-empty column 8 means the post has audio. The first matching 錄音檔 bytes are loaded
        // into a new AudioPlayer, the text moves down 100 if present, and the post grows by 100.
        if (貼文.Rows[i][8].ToString() != "")
        {
            錄音.gameObject.SetActive(true);
            AudioPlayer audioPlayer = newPost.AddComponent<AudioPlayer>();
            audioPlayer.timeText = 錄音時間;
            audioPlayer.progressBar = 錄音時間軸;
            audioPlayer.playPauseButton = 錄音紐;
            audioPlayer.playSprite = this.playSprite;
            audioPlayer.pauseSprite = this.pauseSprite;

            SQL_game_sys.SQL_讀取錄音(貼文.Rows[i][0].ToString());
            // 讀取 SQL 資料
            if (SQL_Module.dr.Read())
            {
                byte[] audioData = (byte[])SQL_Module.dr["錄音檔"];
                audioPlayer.LoadAudioClip(audioData);
            }
            if (貼文.Rows[i][2].ToString() != "")
            {
                內容.rectTransform.anchoredPosition += new Vector2(0, -100);
            }
            高 += 100;
        }
        else
        {
            錄音.gameObject.SetActive(false);
        }
        if (貼文.Rows[i][2].ToString() != "")
        {
            內容.gameObject.SetActive(true);
            內容.text = 貼文.Rows[i][2].ToString();
            // preferredHeight is read after the text is assigned, so it reflects the wrapped text
            // height.
            高 += 內容.preferredHeight;
        }
        else
        {
            內容.gameObject.SetActive(false);
        }

        RectTransform postRect = newPost.GetComponent<RectTransform>();
        RectTransform contentRect = 貼文面.GetComponent<RectTransform>();
        Vector2 sizeDelta = postRect.sizeDelta;
        // Width follows the post panel. Height is the prefab height plus extras: a 1200 prefab
        // with audio (100) and text measuring 80 becomes 1380.
        postRect.sizeDelta = new Vector2(contentRect.rect.width, sizeDelta.y + 高);
        // Anchored across the top edge with a top-centre pivot, so height grows downward from the
        // anchored position.
        postRect.anchorMin = new Vector2(0, 1);
        postRect.anchorMax = new Vector2(1, 1);
        postRect.pivot = new Vector2(0.5f, 1);
        if (首位)
        {
            newPost.transform.SetAsFirstSibling();
            posts.Insert(0, newPost);
        }
        else
        {
            posts.Add(newPost);
            newPost.transform.SetAsLastSibling();
        }
    }

    // 刪除一個 "按照鈕"
    private void RemovePost(bool 首位)
    {
        if (首位)
        {
            int i = posts.Count - 1;
            Vector2 sizeDelta = posts[i].GetComponent<RectTransform>().sizeDelta;
            foreach (RawImage 照片 in posts[i].GetComponentsInChildren<RawImage>()) Destroy(照片.texture);
            Destroy(posts[i]);
            posts.RemoveAt(i);
            Vector2 position = buttonscroll1.content.anchoredPosition;
            // Content moves up by the removed height when the bottom post is dropped, and down by
            // it when the top post is dropped.
            position.y += sizeDelta.y; // 根據移除元素的高度調整位置
            buttonscroll1.content.anchoredPosition = position;
        }
        else
        {
            Vector2 sizeDelta = posts[0].GetComponent<RectTransform>().sizeDelta;
            foreach (RawImage 照片 in posts[0].GetComponentsInChildren<RawImage>()) Destroy(照片.texture);
            Destroy(posts[0]);
            posts.RemoveAt(0);
            Vector2 position = buttonscroll1.content.anchoredPosition;
            position.y -= sizeDelta.y; // 根據移除元素的高度調整位置
            buttonscroll1.content.anchoredPosition = position;
        }
    }

    private int GetTotalPostsCount()
    {
        // 返回貼文總數
        return 貼文.Rows.Count;
    }

    /// <summary>
    /// Splits seconds into zero-padded minutes and seconds: 125.7 gives 2 and 5, so "02:05".
    /// </summary>
    string FormatTime(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60);
        int seconds = Mathf.FloorToInt(time % 60);
        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// Expects the pattern yyyyMMdd, one separator character, then HHmmss, at least 15 characters
    /// in all. The separator at index 8 is skipped. A shorter string makes Substring throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    string ConvertToCustomFormat(string dateTimeString)
    {
        // 分割字串以提取日期和時間部分
        string year = dateTimeString.Substring(0, 4);
        string month = dateTimeString.Substring(4, 2);
        string day = dateTimeString.Substring(6, 2);
        string hour = dateTimeString.Substring(9, 2);
        string minute = dateTimeString.Substring(11, 2);
        string second = dateTimeString.Substring(13, 2);

        // 構建新格式的字串
        string formattedDateTime = $"{year}/{month}/{day}-{hour}:{minute}:{second}";
        return formattedDateTime;
    }
    /// <summary>
    /// Builds one page per image row, using column 1 as the bytes. Pages sit side by side, each as
    /// wide as the viewport. Three images in a 900-wide viewport go at x 0, 900 and 1800, and
    /// content becomes 2700 wide. Horizontal scrolling is enabled only for two or more images.
    /// </summary>
    private void 圖片讀取(string 單號, Image copy, RectTransform content, ScrollRect 滾動框)
    {
        DataSet ds = new DataSet();
        SQL_game_sys.SQL_讀取圖片(單號);
        SQL_Module.da.Fill(ds);
        System.Data.DataTable dt = ds.Tables[0];
        float totalWidth = 0;
        if (dt.Rows.Count > 1)
        {
            滾動框.horizontal = true;
        }
        else
        {
            滾動框.horizontal = false;
        }
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            // 生成新的 copy
            GameObject newCopy = Instantiate(copy.gameObject);
            newCopy.GetComponent<RectTransform>().anchoredPosition = new Vector2(totalWidth, 0);
            newCopy.GetComponent<RectTransform>().sizeDelta = new Vector2(滾動框.GetComponent<RectTransform>().rect.width, newCopy.GetComponent<RectTransform>().sizeDelta.y);
            newCopy.transform.SetParent(content, false);

            // 替換 newCopy 的 Image 為指定的照片
            RawImage rawImage = newCopy.GetComponentInChildren<RawImage>();
            byte[] imageData = (byte[])dt.Rows[i][1];
            // The 1×1 size is a placeholder. LoadImage resizes the texture to the decoded image.
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(imageData);
            rawImage.texture = texture;

            // Landscape images fill the width: 1600×1200 in 900 gives a ratio of 0.5625 and a size
            // of 900×675. Otherwise the ratio is viewport width ÷ image height and the height is
            // fixed at 880: 1200×1600 gives 675×880.
            if (texture.width > texture.height)
            {
                float 比例 = 滾動框.GetComponent<RectTransform>().rect.width / texture.width;
                rawImage.rectTransform.sizeDelta = new Vector2(滾動框.GetComponent<RectTransform>().rect.width, texture.height * 比例); // 使用原始寬度和高度
            }
            else
            {
                float 比例 = 滾動框.GetComponent<RectTransform>().rect.width / texture.height;
                rawImage.rectTransform.sizeDelta = new Vector2(texture.width * 比例, 880);
            }


            // 累加寬度
            totalWidth += 滾動框.GetComponent<RectTransform>().rect.width;
        }
        // 設置 content 的寬度
        content.sizeDelta = new Vector2(totalWidth, content.sizeDelta.y);
    }
    #endregion

    #region FB程式碼
    // 處理 Google 登入按鈕點擊的事件
    public async void SignInWithGoogle()
    {
        // 代換參數
        try
        {
            // The configuration is replaced on every attempt, before SignIn is called.
            GoogleSignIn.Configuration = new GoogleSignInConfiguration
            {
                WebClientId = WebUrl,
                RequestIdToken = true
            };
            Task<GoogleSignInUser> task = GoogleSignIn.DefaultInstance.SignIn();
            await task;
            if (task.IsFaulted)
            {
                Google.GoogleSignIn.DefaultInstance?.SignOut();
            }
            else
            {
                var tempUser = task.Result;
                string idToken = tempUser.IdToken;
                string serverAuthCode = tempUser.AuthCode;
                // CheckAndRegister_google returns a random password that no existing user row
                // matches. That password is passed with both tokens to Google登入.
                string password = GenerateRandomPassword();
                string googlePassword = await CheckAndRegister_google(password);
                string info = await firebaseManager.Google登入(idToken, serverAuthCode, googlePassword);
                // firebaseManager results are strings whose first character is a status: "0"
                // success, "1" error. Any message starts after the first two characters.
                if (info.Substring(0, 1) == "0")
                {
                    查詢暱稱();
                }
                else if (info.Substring(0, 1) == "1")
                {
                    錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = info.Substring(2, info.Length - 2);
                }
            }
        }
        catch (Exception ex)
        {
            // async void leaves no caller to receive errors, so every exception is shown in the
            // error label and the Google session is signed out.
            錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = ex.Message;
            Google.GoogleSignIn.DefaultInstance?.SignOut();
        }
    }

    public async void 登入()
    {
        // The ID typed into 密碼 is used both as the local part of the account email on the app's
        // fixed domain and as the password.
        string email = $"{密碼.text}@jallalin.com";
        String info = await firebaseManager.登入(email, 密碼.text);
        if (info.Substring(0, 1) == "0")
        {
            查詢暱稱();
        }
        else if (info.Substring(0, 1) == "1")
        {
            錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = info.Substring(2, info.Length - 2);
        }
    }

    public void ID登入()
    {
        錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = "";
        密碼.text = "";
        登入1.SetActive(false);
        登入2.SetActive(true);
    }

    /// <summary>
    /// The ID must be non-empty and match a user row before 登入 is called. Otherwise an error
    /// message is shown and no sign-in is attempted.
    /// </summary>
    public void ID登入Y()
    {
        錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = "";
        if (密碼.text != "")
        {
            SQL_game_sys.SQL_使用者_重複搜尋(密碼.text);
            if (SQL_Module.dr.Read())
            {
                登入();
            }
            else
            {
                錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = "查無ID";
            }
        }
        else
        {
            錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = "未輸入ID";
        }
    }

    public void ID登入N()
    {
        登入1.SetActive(true);
        登入2.SetActive(false);
    }

    /// <summary>
    /// Status "0" continues to the profile lookup. "1" and "2" both show the message after the
    /// first two characters. Any other status leaves the screen unchanged.
    /// </summary>
    public async void 註冊()
    {
        錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = "";
        string password = GenerateRandomPassword();
        String info = await CheckAndRegister(password);
        if (info.Substring(0, 1) == "0")
        {
            查詢暱稱();
        }
        else if (info.Substring(0, 1) == "1" || info.Substring(0, 1) == "2")
        {
            錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = info.Substring(2, info.Length - 2);
        }
    }

    /// <summary>
    /// Each of ten random bytes picks a character by b % 36. Byte 200 gives index 20, which is 'u'.
    /// </summary>
    public string GenerateRandomPassword()
    {
        // 生成Password
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        byte[] bytes = new byte[10];
        using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        return new string(bytes.Select(b => chars[b % chars.Length]).ToArray());
    }

    /// <summary>
    /// Draws a new password until no user row matches it, then registers an account whose email is
    /// built from that password. Returns the status string from Register.
    /// </summary>
    public async Task<string> CheckAndRegister(string password)
    {
        SQL_game_sys.SQL_使用者_重複搜尋(password);
        if (SQL_Module.dr.Read())
        {
            return await CheckAndRegister(GenerateRandomPassword());
        }
        else
        {
            string email = $"{password}@jallalin.com";
            return await firebaseManager.Register(email, password);
        }
    }
    /// <summary>
    /// Uses the same uniqueness loop as CheckAndRegister but only returns the password, leaving
    /// account creation to Google登入.
    /// </summary>
    public async Task<string> CheckAndRegister_google(string password)
    {
        SQL_game_sys.SQL_使用者_重複搜尋(password);
        if (SQL_Module.dr.Read())
        {
            return await CheckAndRegister_google(GenerateRandomPassword());
        }
        else
        {
            return password;
        }
    }

    /// <summary>
    /// Only opens the confirmation prompt. The sign-out itself runs in 編輯是.
    /// </summary>
    public void 登出使用者()
    {
        編輯頁1.SetActive(false);
        編輯頁2.SetActive(true);
        編輯文字.text = "是否要登出?";
        編輯判斷 = "登出";
    }

    public async void 刪除使用者()
    {
        編輯頁1.SetActive(false);
        編輯頁2.SetActive(true);
        編輯文字.text = "是否要刪除?";
        編輯判斷 = "刪除";
    }
    /// <summary>
    /// Looks up the profile by the Firebase UserId. 檢查 becomes true only when nickname, phone and
    /// address are all non-empty. If no row is found, every field and 檢查 keep their previous
    /// values.
    /// </summary>
    private void 查詢暱稱()
    {
        SQL_game_sys.SQL_使用者_查詢暱稱(firebaseManager.user.UserId);
        if (SQL_Module.dr.Read())
        {
            姓名.text = SQL_Module.dr["暱稱"].ToString();
            電話.text = SQL_Module.dr["電話"].ToString();
            地址.text = SQL_Module.dr["地址"].ToString();
            UID.text = SQL_Module.dr["驗證碼"].ToString();
            if (SQL_Module.dr["暱稱"].ToString() == "" || SQL_Module.dr["電話"].ToString() == "" || SQL_Module.dr["地址"].ToString() == "")
            {
                檢查 = false;
            }
            else
            {
                檢查 = true;
            }
            Debug.Log(檢查);
            if (SQL_Module.dr["GOOGLE登入"].ToString() == "False")
            {
                綁定紐.interactable = true;
            }
            else
            {
                綁定紐.interactable = false;
            }
            // These globals are read elsewhere, for example the nickname shown on each post.
            Main.Global.使用者暱稱 = SQL_Module.dr["暱稱"].ToString();
            Main.Global.使用者ID = SQL_Module.dr["驗證碼"].ToString();
            Main.Global.使用者UID = SQL_Module.dr["使用者UID"].ToString();
            if (SQL_Module.dr["重設密碼"].ToString() == "False")
            {
                綁定紐.interactable = true;
            }
            else
            {
                綁定紐.interactable = false;
            }
        }
    }

    public void 使用者_顯示資料()
    {
        Debug.Log(firebaseManager.user.UserId);
        Debug.Log(firebaseManager.user.Email);
        信箱_lb.text = firebaseManager.user.Email;
    }

    public void 使用者_修改暱稱()
    {
        編輯頁1.SetActive(false);
        編輯頁2.SetActive(true);
        編輯文字.text = "是否要修改?";
        編輯判斷 = "修改";
    }

    public void 修改暱稱返回()
    {
        編輯頁1.SetActive(true);
        編輯頁2.SetActive(false);
        編輯頁3.SetActive(false);
    }

    public void 使用者_ID綁定()
    {
        編輯頁1.SetActive(false);
        編輯頁2.SetActive(true);
        編輯文字.text = "是否要綁定ID?";
        編輯判斷 = "ID綁定";
    }

    /// <summary>
    /// Runs the action stored in 編輯判斷. For "登出", the UI reset is left to AuthStateChanged when the
    /// auth state changes.
    /// </summary>
    public async void 編輯是()
    {
        if (編輯判斷 == "修改")
        {
            讀取面板.SetActive(true);
            SQL_game_sys.SQL_使用者_修改暱稱(firebaseManager.user.UserId, 姓名.text, 電話.text, 地址.text);
            查詢暱稱();
            編輯頁1.SetActive(true);
            編輯頁2.SetActive(false);
            編輯文字.text = "";
            編輯判斷 = "";
            讀取面板.SetActive(false);
        }
        else if (編輯判斷 == "登出")
        {
            firebaseManager.登出();
            Google.GoogleSignIn.DefaultInstance?.SignOut();
        }
        else if (編輯判斷 == "刪除")
        {
            讀取面板.SetActive(true);
            // Deletion order: the user row, then each post's images and audio, then all posts,
            // then the Firebase account. The connection strings are switched per post so each
            // delete reaches that post's databases.
            SQL_game_sys.SQL_使用者_刪除(firebaseManager.user.UserId);
            DataSet ds = new DataSet();
            SQL_game_sys.SQL_使用者_查詢貼文(firebaseManager.user.UserId);
            SQL_Module.da.Fill(ds);
            System.Data.DataTable dt = ds.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string 單號 = dt.Rows[i][0].ToString();
                圖片資料庫名稱 = dt.Rows[i][12].ToString();
                錄音資料庫名稱 = dt.Rows[i][13].ToString();
                SQL_CommString.SQL_連線字串_錄音_SQL(錄音資料庫名稱);
                SQL_CommString.SQL_連線字串_圖片_SQL(圖片資料庫名稱);
                SQL_game_sys.SQL_使用者_刪除圖片(單號);
                SQL_game_sys.SQL_使用者_刪除錄音(單號);
            }
            SQL_game_sys.SQL_使用者_刪除所有貼文(firebaseManager.user.UserId);
            string info = await firebaseManager.刪除使用者();

            // A "0" result does nothing extra. The loading and edit panels close whatever the
            // result.
            if (info.Substring(0, 1) == "0")
            {

            }
            else if (info.Substring(0, 1) == "1")
            {
                錯誤訊息2_lb.SetActive(true);
                錯誤訊息2_lb.GetComponent<TextMeshProUGUI>().text = info.Substring(2, info.Length - 2);
            }
            讀取面板.SetActive(false);
            編輯頁.SetActive(false);
        }
        else if (編輯判斷 == "ID綁定")
        {
            SQL_game_sys.SQL_使用者重設密碼(firebaseManager.user.UserId);
            // Runs only when the first column reads "False". The email is moved to the ID-based
            // address and the password is reset to the ID. The flag is marked done only if the
            // reset returns "0".
            if (SQL_Module.dr.Read() && SQL_Module.dr[0].ToString() == "False")
            {
                await firebaseManager.重設EMAIL($"{Main.Global.使用者ID}@jallalin.com");
                string info = await firebaseManager.重設密碼(Main.Global.使用者ID);
                if (info.Substring(0, 1) == "0")
                {
                    SQL_game_sys.SQL_使用者重設密碼完畢(firebaseManager.user.UserId);
                }
            }
            編輯頁1.SetActive(true);
            編輯頁2.SetActive(false);
            編輯文字.text = "";
            編輯判斷 = "";
            // Reloading the profile refreshes 綁定紐, which depends on 重設密碼.
            查詢暱稱();
        }
    }

    public void 輸入確認()
    {
        // All three first-time fields must be filled. The panels switch before the save, and 查詢暱稱
        // then reloads the saved values.
        if (初姓名.text != "" && 初電話.text != "" && 初地址.text != "")
        {
            登入頁.SetActive(false);
            主畫面.SetActive(true);
            下排紐.SetActive(true);
            編輯_pl.SetActive(true);
            新增_pl.SetActive(false);
            首頁_pl.SetActive(true);
            輸入面.SetActive(false);
            SQL_game_sys.SQL_使用者_修改暱稱(firebaseManager.user.UserId, 初姓名.text, 初電話.text, 初地址.text);
            查詢暱稱();

        }
        else
        {
            輸入1.SetActive(false);
            輸入2.SetActive(true);
            輸入問題.text = "輸入資訊皆不能為空白";
        }
    }

    public void 再次輸入()
    {
        輸入1.SetActive(true);
        輸入2.SetActive(false);
    }

    /// <summary>
    /// Set by 查詢暱稱. AuthStateChanged uses it to choose between the home screen and the first-time
    /// input panel.
    /// </summary>
    Boolean 檢查;

    /// <summary>
    /// Uses the post number and connection strings set when the post's delete button was clicked,
    /// then rebuilds the list from the database.
    /// </summary>
    public void 刪除是()
    {
        讀取面板.SetActive(true);
        貼文面.SetActive(true);
        SQL_game_sys.SQL_使用者_刪除貼文(預刪除單號);
        SQL_game_sys.SQL_使用者_刪除圖片(預刪除單號);
        SQL_game_sys.SQL_使用者_刪除錄音(預刪除單號);
        初始貼文讀取();
        讀取面板.SetActive(false);
        刪除面板.SetActive(false);
    }

    public void 刪除否()
    {
        貼文面.SetActive(true);
        刪除面板.SetActive(false);
        預刪除單號 = "";
    }

    public void 編輯否()
    {
        編輯頁1.SetActive(true);
        編輯頁2.SetActive(false);
        編輯文字.text = "";
        編輯判斷 = "";
    }

    public void 開啟編輯()
    {
        編輯頁.SetActive(true);
        查詢暱稱();
        編輯頁1.SetActive(true);
        編輯頁2.SetActive(false);
        主畫面.SetActive(false);
        編輯文字.text = "";
        編輯判斷 = "";
        編輯_pl.SetActive(true);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }
    private string 介紹 = "";
    /// <summary>
    /// Also clears Main.Global.回貼, so the next scene start opens the login page rather than the
    /// posts, and removes any open web view.
    /// </summary>
    public void 回主畫面()
    {
        編輯頁.SetActive(false);
        編輯文字.text = "";
        編輯判斷 = "";
        貼文面.SetActive(false);
        主畫面.SetActive(true);
        介紹面.SetActive(false);
        編輯_pl.SetActive(true);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
        介紹 = "";
        Main.Global.回貼 = false;
        if (webView1 != null)
        {
            Destroy(webView1.gameObject);
        }
    }

    /// <summary>
    /// Opens a web view for every 網頁 row whose key matches. 介紹2 and 介紹3 do the same with their own
    /// keys.
    /// </summary>
    public void 介紹1()
    {
        主畫面.SetActive(false);
        介紹面.SetActive(true);
        介紹 = "協會";
        for (int i = 0; i < 網頁.Rows.Count; i++)
        {
            if (網頁.Rows[i][0].ToString() == "協會")
            {
                家網頁(網頁.Rows[i][1].ToString());
            }
        }
        編輯_pl.SetActive(false);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }

    public void 介紹2()
    {
        主畫面.SetActive(false);
        介紹面.SetActive(true);
        介紹 = "行動";
        for (int i = 0; i < 網頁.Rows.Count; i++)
        {
            if (網頁.Rows[i][0].ToString() == "行動")
            {
                家網頁(網頁.Rows[i][1].ToString());
            }
        }
        編輯_pl.SetActive(false);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }

    public void 介紹3()
    {
        主畫面.SetActive(false);
        介紹面.SetActive(true);
        介紹 = "分解菌";
        for (int i = 0; i < 網頁.Rows.Count; i++)
        {
            if (網頁.Rows[i][0].ToString() == "分解菌")
            {
                家網頁(網頁.Rows[i][1].ToString());
            }
        }
        編輯_pl.SetActive(false);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }

    /// <summary>
    /// Setting 回貼 makes a restart of this scene, or a later sign-in, return to the post panel.
    /// </summary>
    public void 開啟貼文()
    {
        Main.Global.回貼 = true;
        貼文面.SetActive(true);
        主畫面.SetActive(false);
        編輯_pl.SetActive(false);
        新增_pl.SetActive(true);
        首頁_pl.SetActive(true);
        初始貼文讀取();
    }

    public void 新增貼文()
    {
        Main.change_Secen(1);
    }

    public void 快速前往()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.jallalin.sfj");
    }
    private String 圖片資料庫名稱 = "";
    private String 錄音資料庫名稱 = "";
    /// <summary>
    /// A null user resets the post window, profile fields and globals, then shows the login page.
    /// Otherwise the profile is reloaded and 檢查 picks the home screen or the first-time input
    /// panel.
    /// </summary>
    private void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        if (firebaseManager.user == null)
        {
            currentIndex = 1;
            if (posts != null)
            {
                DeletetextCopies(posts);
            }
            UID.text = "";
            姓名.text = "";
            電話.text = "";
            地址.text = "";
            檢查 = false;
            Main.Global.使用者暱稱 = "";
            Main.Global.使用者ID = "";
            Main.Global.使用者UID = "";
            登入頁.SetActive(true);
            主畫面.SetActive(false);
            登入1.SetActive(true);
            登入2.SetActive(false);
            編輯頁.SetActive(false);
            下排紐.SetActive(false);
        }
        else
        {
            UID.text = "";
            姓名.text = "";
            電話.text = "";
            地址.text = "";
            讀取面板.SetActive(true);
            查詢暱稱();
            if (檢查 == true)
            {

                登入頁.SetActive(false);
                主畫面.SetActive(true);
                下排紐.SetActive(true);
                編輯_pl.SetActive(true);
                新增_pl.SetActive(false);
                首頁_pl.SetActive(true);
            }
            else
            {
                登入頁.SetActive(false);
                主畫面.SetActive(false);
                輸入面.SetActive(true);
                輸入1.SetActive(true);
                輸入2.SetActive(false);
                初姓名.text = "";
                初電話.text = "";
                初地址.text = "";
                下排紐.SetActive(false);
            }
            // Replaces the 使用者UID read from the database with the Firebase UserId. 初始貼文讀取 queries
            // posts by this value.
            Main.Global.使用者UID = firebaseManager.user.UserId;
            讀取日期();
            string url = "https://www.moa.gov.tw/theme_list.php?theme=news&sub_theme=agri"; // 修改為你要抓取的網站 URL
            string playlistId = "PL9GjONJu_nMKBwF1g5Uu67qqMiyvwJD94"; // 將這裡替換為你想獲取的播放清單ID
            string apiKey = "YOUR_YOUTUBE_API_KEY"; // 將這裡替換為你自己的API密鑰
            StartCoroutine(GetPlaylistVideos(playlistId, apiKey));
            StartCoroutine(LoadNews(url));
            // The loading panel hides before the coroutines finish, so the video and news slots
            // fill in afterwards.
            讀取面板.SetActive(false);
            if (Main.Global.回貼 == true)
            {
                開啟貼文();
            }
        }
    }

    /// <summary>
    /// Fills up to five slots from the playlist, skipping items titled "Deleted video" or "Private
    /// video". Further pages are fetched while slots remain and a page token exists.
    /// </summary>
    IEnumerator GetPlaylistVideos(string playlistId, string apiKey)
    {
        string url = $"https://www.googleapis.com/youtube/v3/playlistItems?part=snippet&playlistId={playlistId}&key={apiKey}&maxResults=5";

        using UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string jsonResponse = request.downloadHandler.text;
            JSONNode response = JSON.Parse(jsonResponse);
            var items = response["items"].AsArray;

            int numOfVideosFetched = 0;
            foreach (KeyValuePair<string, JSONNode> item in items)
            {
                JSONNode itemNode = item;
                string videoTitle = itemNode["snippet"]["title"].Value;
                if (videoTitle == "Deleted video" || videoTitle == "Private video")
                {
                    continue;
                }
                string videoId = itemNode["snippet"]["resourceId"]["videoId"].Value;
                氣象標題[numOfVideosFetched].text = videoTitle;
                氣象按鈕[numOfVideosFetched].onClick.RemoveAllListeners();
                // videoId is declared inside the loop, so each button's lambda keeps its own id.
                氣象按鈕[numOfVideosFetched].onClick.AddListener(() => OpenWebPage1(videoId));
                numOfVideosFetched++;
                if (numOfVideosFetched >= 5)
                {
                    break;
                }
            }

            while (numOfVideosFetched < 5 && response["nextPageToken"] != null)
            {
                string nextPageToken = response["nextPageToken"].Value;
                url = $"https://www.googleapis.com/youtube/v3/playlistItems?part=snippet&playlistId={playlistId}&key={apiKey}&maxResults=5&pageToken={nextPageToken}";

                using UnityWebRequest nextRequest = UnityWebRequest.Get(url);
                yield return nextRequest.SendWebRequest();

                if (nextRequest.result == UnityWebRequest.Result.Success)
                {
                    string nextJsonResponse = nextRequest.downloadHandler.text;
                    JSONNode nextResponse = JSON.Parse(nextJsonResponse);
                    response = nextResponse;
                    var nextItems = nextResponse["items"].AsArray;

                    foreach (KeyValuePair<string, JSONNode> nextItem in nextItems)
                    {
                        JSONNode nextItemNode = nextItem;
                        string nextVideoTitle = nextItemNode["snippet"]["title"].Value;
                        if (nextVideoTitle == "Deleted video" || nextVideoTitle == "Private video")
                        {
                            continue;
                        }
                        string nextVideoId = nextItemNode["snippet"]["resourceId"]["videoId"].Value;
                        氣象標題[numOfVideosFetched].text = nextVideoTitle;
                        氣象按鈕[numOfVideosFetched].onClick.RemoveAllListeners();
                        氣象按鈕[numOfVideosFetched].onClick.AddListener(() => OpenWebPage1(nextVideoId));
                        numOfVideosFetched++;
                        if (numOfVideosFetched >= 5)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    Debug.LogError("Failed to fetch next page of playlist videos. Error: " + nextRequest.error);
                    // A failed page ends the coroutine. Slots filled so far stay as they are.
                    yield break;
                }
            }
        }
        else
        {
            Debug.LogError("Failed to fetch playlist videos. Error: " + request.error);
        }
    }

    IEnumerator LoadNews(string url)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            string webpageContent = webRequest.downloadHandler.text;
            HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(webpageContent);
            ParseNews(doc);
        }
        else
        {
            Debug.LogError("Failed to load news. Error: " + webRequest.error);
        }
    }

    /// <summary>
    /// Reads at most the first five table rows. count increases even when a row lacks a date or
    /// title cell, so that slot keeps its earlier text and listener.
    /// </summary>
    private void ParseNews(HtmlAgilityPack.HtmlDocument doc)
    {
        // XPath for all rows within the tbody
        HtmlNodeCollection rows = doc.DocumentNode.SelectNodes("//tbody/tr");
        if (rows != null)
        {
            int count = 0;
            foreach (HtmlNode row in rows.Take(5))
            {
                // XPath relative to each row
                HtmlNode dateNode = row.SelectSingleNode(".//td[@data-title='發布日期']");
                HtmlNode titleNode = row.SelectSingleNode(".//td[@data-title='標題']//a");

                if (dateNode != null && titleNode != null)
                {
                    string date = dateNode.InnerText.Trim();
                    string title = titleNode.InnerText.Trim();
                    string href = titleNode.Attributes["href"].Value;
                    string id = ExtractIDFromURL(href);
                    新聞標題[count].text = title;
                    新聞日期[count].text = date;
                    新聞按鈕[count].onClick.RemoveAllListeners();
                    新聞按鈕[count].onClick.AddListener(() => OpenWebPage(id));
                }
                count++;
            }
        }
    }

    void OpenWebPage1(string id)
    {
        string url = "https://www.youtube.com/watch?v=" + id;
        家網頁(url);
        主畫面.SetActive(false);
        介紹面.SetActive(true);
        編輯_pl.SetActive(false);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }

    void OpenWebPage(string id)
    {
        string url = "https://www.moa.gov.tw/theme_data.php?theme=news&sub_theme=agri&id=" + id;
        家網頁(url);
        主畫面.SetActive(false);
        介紹面.SetActive(true);
        編輯_pl.SetActive(false);
        新增_pl.SetActive(false);
        首頁_pl.SetActive(true);
    }

    /// <summary>
    /// Takes the last path segment, then the part after its last '='. "a/b?x=1&amp;id=42" gives
    /// "b?x=1&amp;id=42", which gives "42".
    /// </summary>
    string ExtractIDFromURL(string url)
    {
        string pattern = url.Split('/').Last();
        string[] substrings = pattern.Split('=');
        return substrings.Last();
    }

    /// <summary>
    /// Uses local system time. The weekday name from "dddd" follows the current culture. The clash
    /// stem and branch in 沖 are passed with the year stem-branch to Main.Global.CalculateAge.
    /// </summary>
    void 讀取日期()
    {
        // 獲取系統時間
        DateTime now = DateTime.Now;

        // 顯示公曆日期
        今日日期.text = $"今天是 {now.Year} 年 {now.Month:D2} 月 {now.Day:D2} 日，{now.ToString("dddd")}";

        // 創建農曆對象
        Lunar.Lunar lunar = Lunar.Lunar.FromDate(now);

        // 顯示農曆日期
        string hr = lunar.WuHou;
        string hour = lunar.Hou;

        string lunarDateString = $"{lunar.YearInGanZhi}年{lunar.MonthInChinese}月{lunar.DayInChinese}";
        string yiText = GetListText(lunar.DayYi);
        string jiText = GetListText(lunar.DayJi);

        string 沖 = $"{lunar.DayChongGan}{lunar.DayChong}";
        string 沖生肖 = $"{lunar.DayChongShengXiao}";
        string 幾歲 = $"{Main.Global.CalculateAge(lunar.YearInGanZhi, 沖)}";
        string 煞方 = $"{lunar.DaySha}";
        Lunar.JieQi jq = lunar.GetPrevJieQi(true);

        農曆日期.text = $"農曆 {lunarDateString}";
        沖煞.text = $"冲 {沖生肖}({幾歲})  煞 {煞方}方";
        宜.text = yiText ?? "";
        忌.text = jiText ?? "";
        節氣.text = $"{jq}•{hr}";
        侯.text = hour ?? "";
    }
    /// <summary>
    /// Joins items with a trailing space after each one: ["a","b"] gives "a b ".
    /// </summary>
    string GetListText(List<string> list)
    {
        string listText = "";
        foreach (var item in list)
        {
            listText += item + " ";
        }
        return listText;
    }
    #endregion

    public void 強制登出()
    {
        firebaseManager.登出();
        讀取面板.SetActive(false);
    }

    /// <summary>
    /// Fewer than three posts: all of them are built at once with no windowing. Otherwise rows 0–2
    /// are built, and the listener is removed before being added so reloads never attach it twice.
    /// Either way the scroll returns to the top.
    /// </summary>
    private void 初始貼文讀取()
    {
        if (posts != null)
        {
            DeletetextCopies(posts);
        }

        DataSet ds = new DataSet();
        SQL_game_sys.SQL_使用者_查詢貼文(Main.Global.使用者UID);
        SQL_Module.da.Fill(ds);
        貼文 = ds.Tables[0];
        currentIndex = 1;
        if (GetTotalPostsCount() < 3)
        {
            讀取貼文();
        }
        else
        {
            總高 = 0;
            for (int i = 0; i < 3 && i < GetTotalPostsCount(); i++)
            {
                CreatePost(i, false);
            }
            post計算();
            buttonscroll1.onValueChanged.RemoveListener(OnScrollValueChanged);
            buttonscroll1.onValueChanged.AddListener(OnScrollValueChanged);
        }
        Vector2 position = buttonscroll1.content.anchoredPosition;
        position.y = 0;
        buttonscroll1.content.anchoredPosition = position;

    }
    /// <summary>
    /// Stacks every post downward by its height so far, then sizes buttonceneter1 to the total. The
    /// per-post build matches CreatePost.
    /// </summary>
    private void 讀取貼文()
    {
        float 高 = 0;
        for (int i = 0; i < 貼文.Rows.Count; i++)
        {
            GameObject buttonCopy1 = Instantiate(buttonPrefab1);
            buttonCopy1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -高);
            buttonCopy1.transform.SetParent(buttonParent1, false);

            // 定義scroll1和content1的引用
            ScrollRect scroll1 = buttonCopy1.transform.Find("相片")?.GetComponent<ScrollRect>();
            RectTransform content1 = scroll1.content;
            // 定義copy1的引用
            Image copy1 = content1.transform.Find("圖")?.GetComponent<Image>();
            圖片資料庫名稱 = 貼文.Rows[i][12].ToString();
            錄音資料庫名稱 = 貼文.Rows[i][13].ToString();
            Debug.Log(圖片資料庫名稱);
            Debug.Log(錄音資料庫名稱);
            SQL_CommString.SQL_連線字串_錄音_SQL(錄音資料庫名稱);
            SQL_CommString.SQL_連線字串_圖片_SQL(圖片資料庫名稱);
            圖片讀取(貼文.Rows[i][0].ToString(), copy1, content1, scroll1);

            copy1.gameObject.SetActive(false);

            TextMeshProUGUI canvasText = buttonCopy1.transform.Find("相片數")?.GetComponent<TextMeshProUGUI>();
            var photoview = scroll1.AddComponent<PhotoScrollView>();
            photoview.largeScrollView = buttonscroll1;
            photoview.smallScrollView = scroll1;
            photoview.pageIndicatorText = canvasText;
            photoview.swipeThreshold = 200f;
            photoview.snapSpeed = 10f;
            photoview.threshold = 100f;
            photoview.InitAfterMainScriptStarts();


            TextMeshProUGUI 暱稱 = buttonCopy1.transform.Find("暱稱")?.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI 地址 = buttonCopy1.transform.Find("地點")?.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI 時間 = buttonCopy1.transform.Find("時間")?.GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI 內容 = buttonCopy1.transform.Find("內容")?.GetComponent<TextMeshProUGUI>();
            Image 錄音 = buttonCopy1.transform.Find("顯示錄音")?.GetComponent<Image>();
            TextMeshProUGUI 錄音時間 = 錄音.transform.Find("時間")?.GetComponent<TextMeshProUGUI>();
            Button 錄音紐 = 錄音.transform.Find("按鈕")?.GetComponent<Button>();
            Slider 錄音時間軸 = 錄音.transform.Find("時間軸")?.GetComponent<Slider>();
            Button 刪除紐 = buttonCopy1.transform.Find("刪除")?.GetComponent<Button>();
            // ii is copied because the for-loop variable is shared by all iterations. Without the
            // copy, every delete button would read the final value of i.
            int ii = i;
            刪除紐.onClick.AddListener(() =>
            {
                預刪除單號 = 貼文.Rows[ii][0].ToString();
                SQL_CommString.SQL_連線字串_錄音_SQL(貼文.Rows[ii][13].ToString());
                SQL_CommString.SQL_連線字串_圖片_SQL(貼文.Rows[ii][12].ToString());
                貼文面.SetActive(false);
                刪除面板.SetActive(true);
            }
                                );
            暱稱.text = Main.Global.使用者暱稱;

            地址.text = 貼文.Rows[i][9].ToString() + 貼文.Rows[i][10].ToString();
            時間.text = ConvertToCustomFormat(貼文.Rows[i][1].ToString());



            float height = 0;


            if (貼文.Rows[i][8].ToString() != "")
            {
                錄音.gameObject.SetActive(true);
                AudioPlayer audioPlayer = buttonCopy1.AddComponent<AudioPlayer>();
                audioPlayer.timeText = 錄音時間;
                audioPlayer.progressBar = 錄音時間軸;
                audioPlayer.playPauseButton = 錄音紐;
                audioPlayer.playSprite = this.playSprite;
                audioPlayer.pauseSprite = this.pauseSprite;

                SQL_game_sys.SQL_讀取錄音(貼文.Rows[i][0].ToString());
                // 讀取 SQL 資料
                if (SQL_Module.dr.Read())
                {
                    byte[] audioData = (byte[])SQL_Module.dr["錄音檔"];
                    Debug.Log(SQL_Module.dr["錄音流水號"].ToString());
                    audioPlayer.LoadAudioClip(audioData);
                }
                if (貼文.Rows[i][2].ToString() != "")
                {
                    內容.rectTransform.anchoredPosition += new Vector2(0, -100);
                }
                height += 100;
            }
            else
            {
                錄音.gameObject.SetActive(false);
            }
            if (貼文.Rows[i][2].ToString() != "")
            {
                內容.gameObject.SetActive(true);
                內容.text = 貼文.Rows[i][2].ToString();
                height += 內容.preferredHeight;
            }
            else
            {
                內容.gameObject.SetActive(false);
            }

            RectTransform postRect = buttonCopy1.GetComponent<RectTransform>();
            RectTransform contentRect = 貼文面.GetComponent<RectTransform>();
            Vector2 sizeDelta = postRect.sizeDelta;
            postRect.sizeDelta = new Vector2(contentRect.rect.width, sizeDelta.y + height);
            Debug.Log(contentRect.rect.width);
            postRect.anchorMin = new Vector2(0, 1);
            postRect.anchorMax = new Vector2(1, 1);
            postRect.pivot = new Vector2(0.5f, 1);
            高 += sizeDelta.y + height;
            posts.Add(buttonCopy1);
        }
        RectTransform centerRect = buttonceneter1.GetComponent<RectTransform>();
        centerRect.sizeDelta = new Vector2(centerRect.sizeDelta.x, 高);
    }
    void OnDestroy()
    {
        // 在腳本銷毀時取消註冊事件
        firebaseManager.auth.StateChanged -= AuthStateChanged;
    }
    /// <summary>
    /// Destroys the runtime textures and objects, then empties the caller's list in place, so posts
    /// stays the same list instance.
    /// </summary>
    public void DeletetextCopies(List<GameObject> copy)
    {
        // 遍歷 textCopies 列表，刪除每個 Text 物件
        foreach (GameObject textObject in copy)
        {
            foreach (RawImage 照片 in textObject.GetComponentsInChildren<RawImage>()) Destroy(照片.texture);
            Destroy(textObject);
        }

        // 清空 textCopies 列表
        copy.Clear();
    }

    public void 截圖()
    {
        Main.截圖();
    }

}
