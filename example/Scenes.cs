// The project's two scenes as the host builds them: every serialized or public field of the scene's scripts gets a
// GameObject named after the field with a component of its type (arrays get five), as Unity's scene loading would
// assign them, and the buttons the scene wires call the scripts' methods.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string Version = "1.0.0";

    /// <summary>
    /// The scene builders are registered under the indices that Engine.Load is given, after
    /// Application.version is set.
    /// </summary>
    public static void Register()
    {
        Application.version = Version;
        Engine.Register(0, Scene0);
        Engine.Register(1, Scene1);
    }

    /// <summary>
    /// Order matters here. The prefab and the canvas components exist before Fill, so Fill leaves
    /// buttonPrefab1 alone and gives any FirebaseManager or CanvasScaler field it fills these
    /// components instead of a new child. The scroll, layout and buttons are wired only after Fill
    /// has made the fields.
    /// </summary>
    static void Scene0()
    {
        var canvas = new GameObject("Canvas");
        var script = canvas.AddComponent<login>();
        canvas.AddComponent<FirebaseManager>();
        canvas.AddComponent<CanvasScaler>();
        script.buttonPrefab1 = PostPrefab();
        Engine.Detach(script.buttonPrefab1);
        Fill(script);
        // Fill gives a GameObject field only a bare object, so the error label's text component is
        // added here.
        Get<GameObject>(script, "錯誤訊息2_lb").AddComponent<TextMeshProUGUI>();
        var posts = Get<GameObject>(script, "貼文面");
        ((RectTransform)posts.transform).sizeDelta = new Vector2(Screen.width, 1900);
        script.buttonscroll1.transform.SetParent(posts.transform);
        script.buttonParent1.SetParent(script.buttonscroll1.transform);
        // The cast to RectTransform relies on Fill's bare Transform objects being RectTransforms,
        // as the other RectTransform casts in this class also assume.
        script.buttonscroll1.content = (RectTransform)script.buttonParent1;
        Arrange(canvas, "登入頁>登入1,登入2,錯誤訊息2_lb;登入2>密碼;輸入面>輸入1,輸入2;輸入1>初姓名,初電話,初地址;輸入2>輸入問題;" +
            "主畫面>今日日期,農曆日期,沖煞,宜,忌,節氣,侯,新聞標題,新聞日期,新聞按鈕,氣象標題,氣象按鈕;編輯頁>編輯頁1,編輯頁2,編輯頁3,信箱_lb,UID;" +
            "編輯頁1>姓名,電話,地址,綁定紐,刪除,登出,保存;編輯頁2>編輯文字;讀取面板>讀取;下排紐>編輯_pl,新增_pl,首頁_pl",
            "更新面,主畫面,貼文面,介紹面,輸入面,編輯頁,刪除面板,讀取面板,登入2,輸入2,編輯頁2,編輯頁3,下排紐");
        Wire(script, "綁定紐", "使用者_ID綁定");
        Wire(script, "刪除", "刪除使用者");
        Wire(script, "登出", "登出使用者");
        Wire(script, "保存", "使用者_修改暱稱");
    }

    static GameObject PostPrefab()
    {
        var post = new GameObject("buttonPrefab1");
        post.AddComponent<AudioSource>();
        ((RectTransform)post.transform).sizeDelta = new Vector2(Screen.width, 1200);
        var photos = Child<ScrollRect>(post, "相片");
        ((RectTransform)photos.transform).sizeDelta = new Vector2(Screen.width, 880);
        photos.content = (RectTransform)Child<RectTransform>(photos.gameObject, "Content").transform;
        Child<RawImage>(Child<Image>(photos.content.gameObject, "圖").gameObject, "照片");
        foreach (var n in new[] { "相片數", "暱稱", "地點", "時間", "內容" }) Child<TextMeshProUGUI>(post, n);
        var sound = Child<Image>(post, "顯示錄音");
        Child<TextMeshProUGUI>(sound.gameObject, "時間");
        Child<Button>(sound.gameObject, "按鈕");
        Child<Slider>(sound.gameObject, "時間軸");
        Child<Button>(post, "刪除");
        return post;
    }

    static void Scene1()
    {
        var canvas = new GameObject("Canvas");
        var script = canvas.AddComponent<錄音測試>();
        canvas.AddComponent<AudioSource>();
        canvas.AddComponent<CanvasScaler>();
        var slots = new GameObject[5];
        var thumbs = new RawImage[5];
        GameObject[] deletes = new GameObject[5], adds = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // slot copies i because a for loop has one variable for all passes. Without the copy,
            // every delete button's lambda would see the final value 5.
            int slot = i;
            // All five slots and their children share one name each, so Host reaches them through
            // #k, counting in Engine.All order, as in 照片欄新增Array#3.
            slots[i] = Child<RectTransform>(canvas, "照片欄Array").gameObject;
            thumbs[i] = Child<RawImage>(slots[i], "縮圖Array");
            deletes[i] = Child<Button>(slots[i], "照片欄刪除Array").gameObject;
            deletes[i].GetComponent<Button>().onClick.AddListener(() => script.欄位刪除(slot));
            adds[i] = Child<Button>(slots[i], "照片欄新增Array").gameObject;
            adds[i].GetComponent<Button>().onClick.AddListener(script.照片選擇);
        }
        // Set searches non-public fields only, so these four fields must not be public for the
        // lookup to find them.
        Set(script, "照片欄Array", slots);
        Set(script, "縮圖Array", thumbs);
        Set(script, "照片欄刪除Array", deletes);
        Set(script, "照片欄新增Array", adds);
        Fill(script);
        Arrange(canvas, "主頁>照片欄Array,文字欄,錄音紐,錄音顯示,貼文內容;錄音頁>錄音頁叉叉,錄音開始,錄音結束,顯示,顯示1;" +
            "錄音顯示>progressBar,timeText,playPauseButton;彈跳面板>彈跳文字,彈跳是,彈跳否,彈跳叉;拍頁>拍照用;讀取面板>讀取",
            "拍頁,錄音頁,相片選擇頁,彈跳面板,讀取面板,錄音顯示");
        // Listeners are added after Fill, which is what made progressBar, playPauseButton and the
        // button fields.
        script.progressBar.onValueChanged.AddListener(_ => script.OnProgressBarValueChanged());
        script.playPauseButton.onClick.AddListener(script.TogglePlayPause);
        Get<Button>(script, "錄音開始").onClick.AddListener(script.StartRecording);
        Get<Button>(script, "錄音結束").onClick.AddListener(script.StopRecording);
        ((Button)Attach(Get<GameObject>(script, "返回紐"), typeof(Button))).onClick.AddListener(script.back);
        ((Button)Attach(Get<GameObject>(script, "錄音頁叉叉"), typeof(Button))).onClick.AddListener(script.關閉錄音頁);
    }

    // Where the scene nests the objects (parent>child,child;…) and which start hidden, as the scene file keeps them.
    static void Arrange(GameObject canvas, string layout, string hidden)
    {
        GameObject[] Named(string n) => Engine.All(false).Where(g => g.name == n && Engine.PathOf(g).StartsWith("Canvas/")).ToArray();
        // Children are matched by name among objects whose path starts with Canvas/, and every
        // match is moved. The parent is the first object with its name. The hidden objects are
        // switched off only after all entries have been applied.
        foreach (var entry in layout.Split(';'))
        {
            var parts = entry.Split('>');
            foreach (var child in parts[1].Split(',').SelectMany(Named)) child.transform.SetParent(Named(parts[0])[0].transform);
        }
        foreach (var g in hidden.Split(',').SelectMany(Named)) g.SetActive(false);
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return (T)Attach(go, typeof(T));
    }

    static Component Attach(GameObject go, Type type)
    {
        // Every Button gets an Image on its object first, so Show lists buttons with an image
        // size. Checking GetComponent before AddComponent returns a type that is already present,
        // such as the Transform.
        if (type == typeof(Button)) go.AddComponent<Image>();
        return go.GetComponent(type) ?? go.AddComponent(type);
    }

    static void Fill(MonoBehaviour script)
    {
        // Only fields declared on the script's own class are visited. Of those, only public or
        // [SerializeField] fields that are still null and whose type, or element type for an
        // array, derives from UnityEngine.Object get filled. An array gets five separate objects,
        // all named after the field.
        foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(script) != null) continue;
            var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) continue;
            if (!f.FieldType.IsArray) { f.SetValue(script, Make(script, f.Name, type)); continue; }
            var array = Array.CreateInstance(type, 5);
            for (int i = 0; i < 5; i++) array.SetValue(Make(script, f.Name, type), i);
            f.SetValue(script, array);
        }
    }

    /// <summary>
    /// A Sprite is made without an object. A component of the wanted type already on the script's
    /// object is reused, except for Transform types, which every object already has. Otherwise a
    /// new child named after the field holds the component, and a GameObject field gets that child
    /// itself.
    /// </summary>
    static UnityEngine.Object Make(MonoBehaviour script, string name, Type type)
    {
        if (type == typeof(Sprite)) return new Sprite { name = name };
        var existing = typeof(Transform).IsAssignableFrom(type) ? null : script.gameObject.GetComponent(type);
        if (existing != null) return (UnityEngine.Object)existing;
        var go = new GameObject(name);
        go.transform.SetParent(script.transform);
        return type == typeof(GameObject) ? go : Attach(go, type);
    }

    static T Get<T>(MonoBehaviour script, string field) =>
        (T)script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script);

    static void Set(MonoBehaviour script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    /// <summary>
    /// The method is bound by name as a UnityAction, so it must be a parameterless void instance
    /// method of login, or CreateDelegate throws ArgumentException.
    /// </summary>
    static void Wire(login script, string button, string method) =>
        Get<Button>(script, button).onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), script, method));
}
