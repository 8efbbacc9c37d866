/*
 * Drives a Unity screen for composing a post: the user fills photo slots with gallery images or
 * camera shots, records an optional clip of at most 180 seconds, types text and submits. Photos
 * are resized and rotated into 上傳圖Array, with thumbnails in 縮圖Array, both indexed by 照片欄數量, which
 * the add, delete and camera paths keep in step with the slot buttons. Recording fills
 * recordedClip through Microphone, Update and TrimSilenceFromAudioClip, and playback drives the
 * slider and time labels. On submit, 新增貼文流程 runs the location lookup and geocoding, derives serial
 * numbers from database queries, and inserts the audio, each image and then the post row before
 * changing scene. Prompts go through the shared panel opened by 彈跳面板開啟.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using ExifLib;
using System.IO;
using UnityEngine.Networking;
using TMPro;
using SimpleJSON;
using System.Text.RegularExpressions;
using System.Data;

public class 錄音測試 : MonoBehaviour
{
    [SerializeField] private RawImage 拍照用;
    [SerializeField] private TextMeshProUGUI 失敗1;
    [SerializeField] private TextMeshProUGUI 失敗;

    [SerializeField] private GameObject 拍頁;
    [SerializeField] private GameObject 主頁;
    [SerializeField] private GameObject 返回紐;
    [SerializeField] private GameObject 文字欄;
    [SerializeField] private GameObject[] 照片欄Array;
    [SerializeField] private RawImage[] 縮圖Array;
    [SerializeField] private GameObject[] 照片欄刪除Array;
    [SerializeField] private GameObject[] 照片欄新增Array;
    /// <summary>
    /// Number of filled photo slots. Slot 照片欄數量 - 1 is the newest, and slot 照片欄數量, while below the
    /// array length, is the visible empty slot that shows its add button.
    /// </summary>
    private int 照片欄數量;
    /// <summary>
    /// Fixed at five entries, as is 圖片流水, while the slot count comes from the inspector arrays. The
    /// submit path reads indices 0 to 照片欄數量 - 1 and always passes exactly five serials to the post
    /// insert.
    /// </summary>
    private Texture2D[] 上傳圖Array = new Texture2D[5];
    private string[] 圖片流水 = new string[5];
    private WebCamTexture myCam;

    [SerializeField] private GameObject 錄音頁;
    [SerializeField] private GameObject 錄音頁叉叉;
    [SerializeField] private GameObject 錄音顯示;
    [SerializeField] private GameObject 錄音紐;
    [SerializeField] private Button 錄音開始;
    [SerializeField] private Button 錄音結束;

    [SerializeField] private GameObject 相片選擇頁;

    private string 地址1, 地址2;
    private string 錄音流水, 控制表單號;
    [SerializeField] private TMPro.TMP_InputField 貼文內容;
    public CanvasScaler canvasScaler;
    private AudioClip recordedClip;
    public AudioSource audioSource;
    [SerializeField] private TextMeshProUGUI 顯示;
    [SerializeField] private TextMeshProUGUI 顯示1;
    [SerializeField] private TextMeshProUGUI 顯示2;
    public Slider progressBar;
    [SerializeField] private TextMeshProUGUI timeText;
    public Button playPauseButton;
    public Sprite playSprite;
    public Sprite pauseSprite;
    private float currentTime;
    private bool isPlaying = false;
    private bool isDraggingProgress = false;
    private float recordingTime;
    /// <summary>
    /// In seconds. Microphone.Start gets one second more than this, and Update stops the recording
    /// once recordingTime reaches it.
    /// </summary>
    private float maxRecordingTime = 180f;
    private bool isRecording;
    public RawImage imageDisplay;
    Texture2D 存圖1;
    public RawImage 圖1;
    [SerializeField] private TMP_InputField 緯度;
    [SerializeField] private TMP_InputField 經度;
    private int totalPages = 0;
    [SerializeField] private Button 彈跳是;
    [SerializeField] private Button 彈跳否;
    [SerializeField] private Button 彈跳叉;
    [SerializeField] private GameObject 彈跳面板;
    [SerializeField] private TextMeshProUGUI 彈跳文字;
    [SerializeField] private GameObject 讀取面板;
    [SerializeField] private TextMeshProUGUI 讀取;
    private string loadingText = "";
    private int dotCount = 0;
    private bool pic;
    /// <summary>
    /// Filled by 資料庫選擇 at start. They pick the connection strings and are also stored with the
    /// post.
    /// </summary>
    private string 圖片資料庫名稱 = "", 錄音資料庫名稱 = "";
    void Start()
    {
        Screen.autorotateToPortrait = false;
        Screen.orientation = ScreenOrientation.Portrait;
        // Both orientation branches use the same 540/1140 threshold (about 0.474), but in opposite
        // directions. In portrait a rate of 0.5 sets matchWidthOrHeight to 1 and a rate of 0.45
        // sets it to 0, while landscape-right does the reverse.
        if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            float compareValue = 540f / 1140f;
            if (Main.Global.rate < compareValue)
            {
                canvasScaler.matchWidthOrHeight = 1f;
            }
            else
            {
                canvasScaler.matchWidthOrHeight = 0f;
            }
        }
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            float compareValue = 540f / 1140f;
            if (Main.Global.rate > compareValue)
            {
                canvasScaler.matchWidthOrHeight = 1f;
            }
            else
            {
                canvasScaler.matchWidthOrHeight = 0f;
            }
        }
        StartCoroutine(AnimateText());
        audioSource.Stop();
        主頁.SetActive(true);
        拍頁.SetActive(false);
        返回紐.SetActive(true);
        錄音顯示.SetActive(false);

        // Only the first slot starts visible, with its add button. The rest stay hidden until
        // 照片欄位新增 or 相機鈕 reveals the next one, and 文字欄 appears only when every slot is filled.
        照片欄Array[0].SetActive(true);
        照片欄刪除Array[0].SetActive(false);
        照片欄新增Array[0].SetActive(true);
        文字欄.SetActive(false);
        for (int i = 1; i < 照片欄Array.Length; i++)
        {
            照片欄Array[i].SetActive(false);
            照片欄刪除Array[i].SetActive(false);
            照片欄新增Array[i].SetActive(true);
        }
        資料庫選擇();
    }
    /// <summary>
    /// Looks up the audio name first and the image name only after that succeeds. When
    /// SQL_Module.dr.Read() returns false, a panel opens with only the close button, and closing it
    /// leaves the scene through back1.
    /// </summary>
    private void 資料庫選擇()
    {
        SQL_game_sys.SQL_讀取資料庫名稱("音");
        if (SQL_Module.dr.Read())
        {
            錄音資料庫名稱 = SQL_Module.dr["資料庫名稱"].ToString();
            SQL_game_sys.SQL_讀取資料庫名稱("圖");
            if (SQL_Module.dr.Read())
            {
                圖片資料庫名稱 = SQL_Module.dr["資料庫名稱"].ToString();
                Debug.Log(錄音資料庫名稱);
                Debug.Log(圖片資料庫名稱);
            }
            else
            {
                彈跳面板開啟("圖片資料庫已滿，請找系統管理員!!", false, false, true,
                delegate { }, delegate { }, back1);
            }
        }
        else
        {
            彈跳面板開啟("錄音資料庫已滿，請找系統管理員!!", false, false, true,
            delegate { }, delegate { }, back1);
        }
    }
    /// <summary>
    /// Started once from Start and never stopped. Every 0.5 s it appends one dot to the text
    /// captured at start, cycling ".", "..", "..." and then no dots, so a full cycle takes 2 s.
    /// </summary>
    private IEnumerator AnimateText()
    {
        string 原文字 = 讀取.text;
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (dotCount < 3)
            {
                loadingText += ".";
                dotCount++;
            }
            else
            {
                loadingText = "";
                dotCount = 0;
            }
            讀取.text = 原文字 + loadingText;
        }
    }
    /// <summary>
    /// Opens the photo source page, which 照片欄位新增 and 開啟相機 hide again.
    /// </summary>
    public void 照片選擇()
    {
        主頁.SetActive(false);
        相片選擇頁.SetActive(true);
        返回紐.SetActive(false);
    }
    /// <summary>
    /// Reserves the slot before the image exists: the count goes up, the slot's add button becomes
    /// its delete button, and the next slot is revealed, or 文字欄 on the last slot. Example with five
    /// slots and a count of 2: the count becomes 3, slot 2 switches buttons and slot 3 appears.
    /// LoadGalleryImage later writes into index 照片欄數量 - 1, and a cancelled or failed pick releases
    /// the slot through 欄位刪除.
    /// </summary>
    public void 照片欄位新增()
    {
        if (照片欄數量 < 照片欄Array.Length)
        {
            照片欄數量++;
            照片欄新增Array[照片欄數量 - 1].SetActive(false);
            照片欄刪除Array[照片欄數量 - 1].SetActive(true);
            if (照片欄數量 == 照片欄Array.Length)
            {
                文字欄.SetActive(true);
            }
            else
            {
                照片欄Array[照片欄數量].SetActive(true);
            }
            選擇照片();
            相片選擇頁.SetActive(false);
        }
    }
    /// <summary>
    /// Removes slot index by shifting later images one step left and emptying the last filled slot.
    /// Example with a count of 3 and index 0: the empty slot 3 is hidden, slots 1 and 2 move to 0
    /// and 1, slot 2 is cleared and shows its add button again, and the count drops to 2. When
    /// every slot was full, 文字欄 is hidden instead, since no empty slot is showing.
    /// </summary>
    public void 欄位刪除(int index)
    {
        if (照片欄數量 == 照片欄Array.Length)
        {
            文字欄.SetActive(false);
        }
        else
        {
            照片欄Array[照片欄數量].SetActive(false);
        }

        for (int i = index; i < 照片欄數量 - 1; i++)
        {
            縮圖Array[i].texture = 縮圖Array[i + 1].texture;
            上傳圖Array[i] = 上傳圖Array[i + 1];
        }

        照片欄刪除Array[照片欄數量 - 1].SetActive(false);
        照片欄新增Array[照片欄數量 - 1].SetActive(true);
        上傳圖Array[照片欄數量 - 1] = null;
        縮圖Array[照片欄數量 - 1].texture = null;
        照片欄數量--;
    }
    public void 選擇照片()
    {
        // The callback runs when the picker returns, and a null path means nothing was picked. The
        // returned permission is only logged.
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
            if (path != null)
            {
                StartCoroutine(LoadGalleryImage(path));
                主頁.SetActive(true);
                返回紐.SetActive(true);
            }
            else
            {
                // A cancelled pick gives the reserved, still empty slot back through 欄位刪除, as a
                // failed load does.
                欄位刪除(照片欄數量 - 1);
                主頁.SetActive(true);
                返回紐.SetActive(true);
            }
        }, "", "image/*");

        if (permission == NativeGallery.Permission.Granted)
        {
            Debug.Log("Gallery permission granted");
        }
        else if (permission == NativeGallery.Permission.ShouldAsk)
        {
            Debug.Log("Gallery permission should ask");
        }
        else
        {
            Debug.Log("Gallery permission denied");
        }
    }
    /// <summary>
    /// Reads the file twice: once as a texture through UnityWebRequest and once as raw bytes for
    /// the Exif header. 上傳圖 and 縮圖 start as the same texture object and become separate only when
    /// ResizeImage creates new ones.
    /// </summary>
    private IEnumerator LoadGalleryImage(string path)
    {
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture("file://" + path);
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("Failed to load image: " + www.error);
            欄位刪除(照片欄數量 - 1);
        }
        else
        {
            Texture2D 上傳圖 = ((DownloadHandlerTexture)www.downloadHandler).texture;
            Texture2D 縮圖 = ((DownloadHandlerTexture)www.downloadHandler).texture;
            byte[] fileBytes = File.ReadAllBytes(path);
            try
            {
                // 依照 Exif 資訊調整尺寸與方向
                JpegInfo info = ExifReader.ReadJpeg(fileBytes, "Foo");
                // The Exif width and height choose a 1920x1080 or 1080x1920 target, the thumbnail
                // is always 196x196, and rotation runs after resizing. If any step here throws,
                // both variables keep the unresized, unrotated download, which then fills both the
                // upload and the thumbnail slot.
                if (info.Width > info.Height)
                {
                    上傳圖 = ResizeImage(上傳圖, 1920, 1080);
                }
                else
                {
                    上傳圖 = ResizeImage(上傳圖, 1080, 1920);
                }
                縮圖 = ResizeImage(縮圖, 196, 196);
                上傳圖 = AdjustImageOrientation(上傳圖, info.Orientation);
                縮圖 = AdjustImageOrientation(縮圖, info.Orientation);
            }
            catch (Exception e)
            {
                Debug.LogError("Error reading Exif data: " + e.Message);
            }
            // Stores into the slot reserved by 照片欄位新增, using the count at the moment the load
            // finishes.
            上傳圖Array[照片欄數量 - 1] = 上傳圖;
            縮圖Array[照片欄數量 - 1].texture = 縮圖;
        }
    }
    /// <summary>
    /// Samples with normalized coordinates: ratioX reduces to 1 / newWidth, so for newWidth 196 the
    /// pixel at x = 98 reads the source at u = 0.5. The aspect ratio is not kept, so a 1920x1080
    /// source is scaled unevenly into 196x196.
    /// </summary>
    internal static Texture2D ResizeImage(Texture2D originalTexture, int newWidth, int newHeight)
    {
        Texture2D resizedTexture = new Texture2D(newWidth, newHeight, originalTexture.format, true);
        Color[] pixels = new Color[newWidth * newHeight];

        float ratioX = (1.0f / originalTexture.width) * ((float)originalTexture.width / newWidth);
        float ratioY = (1.0f / originalTexture.height) * ((float)originalTexture.height / newHeight);

        for (int x = 0; x < newWidth; x++)
        {
            for (int y = 0; y < newHeight; y++)
            {
                pixels[y * newWidth + x] = originalTexture.GetPixelBilinear(ratioX * x, ratioY * y);
            }
        }

        resizedTexture.SetPixels(pixels);
        resizedTexture.Apply();

        return resizedTexture;
    }
    /// <summary>
    /// Only four Exif orientations become rotations. TopLeft and any other value return the same
    /// texture object.
    /// </summary>
    internal static Texture2D AdjustImageOrientation(Texture2D originalTexture, ExifOrientation orientation)
    {
        Texture2D transformedTexture;
        switch (orientation)
        {
            case ExifOrientation.TopLeft:
                transformedTexture = originalTexture;
                break;
            case ExifOrientation.RightTop:
                transformedTexture = RotateImage(originalTexture, -90f);
                break;
            case ExifOrientation.BottomRight:
                transformedTexture = RotateImage(originalTexture, 180f);
                break;
            case ExifOrientation.LeftBottom:
                transformedTexture = RotateImage(originalTexture, 90f);
                break;
            default:
                transformedTexture = originalTexture;
                break;
        }

        return transformedTexture;
    }
    /// <summary>
    /// Sizes the output as the rotated bounding box, then fills it by inverse mapping. Each output
    /// pixel is rotated by -angle about the centers back into the source and copied from the
    /// nearest source pixel, or set to transparent black when it falls outside. For a 1080x1920
    /// source at 90 degrees the box rounds to 1920x1080.
    /// </summary>
    internal static Texture2D RotateImage(Texture2D originalTexture, float angle)
    {
        int width = originalTexture.width;
        int height = originalTexture.height;

        float newWidth = Mathf.Abs(width * Mathf.Cos(angle * Mathf.Deg2Rad)) + Mathf.Abs(height * Mathf.Sin(angle * Mathf.Deg2Rad));
        float newHeight = Mathf.Abs(width * Mathf.Sin(angle * Mathf.Deg2Rad)) + Mathf.Abs(height * Mathf.Cos(angle * Mathf.Deg2Rad));

        Texture2D rotatedTexture = new Texture2D(Mathf.RoundToInt(newWidth), Mathf.RoundToInt(newHeight));
        Color32[] originalPixels = originalTexture.GetPixels32();
        Color32[] rotatedPixels = new Color32[Mathf.RoundToInt(newWidth) * Mathf.RoundToInt(newHeight)];

        float centerX = width / 2f;
        float centerY = height / 2f;

        for (int x = 0; x < rotatedTexture.width; x++)
        {
            for (int y = 0; y < rotatedTexture.height; y++)
            {
                float translatedX = (Mathf.Cos(-angle * Mathf.Deg2Rad) * (x - newWidth / 2f)) - (Mathf.Sin(-angle * Mathf.Deg2Rad) * (y - newHeight / 2f)) + centerX;
                float translatedY = (Mathf.Sin(-angle * Mathf.Deg2Rad) * (x - newWidth / 2f)) + (Mathf.Cos(-angle * Mathf.Deg2Rad) * (y - newHeight / 2f)) + centerY;

                if (translatedX >= 0 && translatedX < width && translatedY >= 0 && translatedY < height)
                {
                    int originalIndex = Mathf.RoundToInt(translatedY) * width + Mathf.RoundToInt(translatedX);
                    rotatedPixels[y * rotatedTexture.width + x] = originalPixels[originalIndex];
                }
                else
                {
                    rotatedPixels[y * rotatedTexture.width + x] = new Color32(0, 0, 0, 0);
                }
            }
        }

        rotatedTexture.SetPixels32(rotatedPixels);
        rotatedTexture.Apply();

        return rotatedTexture;
    }

    #region 錄音
    /// <summary>
    /// Resets the recording page. Only start is clickable until StartRecording enables stop.
    /// </summary>
    public void 新增錄音()
    {
        錄音頁.SetActive(true);
        錄音頁叉叉.SetActive(true);
        主頁.SetActive(false);
        返回紐.SetActive(false);

        錄音開始.interactable = true;
        錄音結束.interactable = false;

        顯示.text = "錄音最大時長為3分鐘，按下start後開始錄音";
        顯示1.text = "";
        timeText.text = "0:00 / 0:00";
    }
    public void 關閉錄音頁()
    {
        錄音頁.SetActive(false);
        主頁.SetActive(true);
        返回紐.SetActive(true);
    }
    /// <summary>
    /// Dropping the clip makes back see no recording and makes 新增貼文流程 skip the audio insert; the
    /// record button is shown again.
    /// </summary>
    public void 刪除錄音()
    {
        if (recordedClip != null)
        {
            recordedClip = null;
        }
        顯示.text = "";
        顯示1.text = "";
        timeText.text = "0:00 / 0:00";
        錄音顯示.SetActive(false);
        錄音紐.SetActive(true);
    }
    /// <summary>
    /// Hides the close button so the page cannot be left mid-recording. Microphone.Start with null
    /// uses the default device and a non-looping 181-second buffer at 44100 Hz, while recordingTime
    /// is counted by Update, not by the microphone.
    /// </summary>
    public void StartRecording()
    {
        錄音頁叉叉.SetActive(false);

        錄音開始.interactable = false;
        錄音結束.interactable = true;

        if (recordedClip != null)
        {
            recordedClip = null;
        }
        isRecording = true;
        recordingTime = 0f;
        recordedClip = Microphone.Start(null, false, (int)maxRecordingTime + 1, 44100);
        audioSource.clip = null;
        顯示.text = "錄音中...";
    }
    /// <summary>
    /// Microphone.End must come before trimming. The trimmed clip replaces recordedClip, so
    /// playback and the upload both use the trimmed length. Called by the stop button, or by Update
    /// at 180 s.
    /// </summary>
    public void StopRecording()
    {
        Microphone.End(null);
        isRecording = false;
        recordedClip = TrimSilenceFromAudioClip(recordedClip);
        audioSource.clip = recordedClip;
        UpdateProgressBar();
        UpdateTimeText();
        錄音頁.SetActive(false);
        錄音顯示.SetActive(true);
        錄音紐.SetActive(false);
        主頁.SetActive(true);
        返回紐.SetActive(true);
    }
    /// <summary>
    /// Keeps the first recordingTime + 1 seconds of the fixed 181-second buffer. Example: 10 s
    /// recorded at 44100 Hz gives a clip of about 7,982,100 samples and endSample = floor(11 / 181
    /// * 7,982,100), about 485,100. Mathf.Min caps a value past the buffer end at clip.samples.
    /// </summary>
    private AudioClip TrimSilenceFromAudioClip(AudioClip clip)
    {
        // 取得 AudioClip 的數據
        float[] data = new float[clip.samples * clip.channels];
        clip.GetData(data, 0);

        // 計算適當的長度，根據錄音時間
        float clipLength = clip.length;
        float targetTime = recordingTime + 1;
        int startSample = 0; // 假設修剪從頭開始
        int endSample = Mathf.FloorToInt((targetTime / clipLength) * clip.samples) - startSample;
        endSample = Mathf.Min(endSample, clip.samples);

        // 複製修剪後的數據到一個新的陣列
        float[] trimmedData = new float[endSample];
        Array.Copy(data, startSample, trimmedData, 0, endSample);

        // 創建一個新的 AudioClip 用於存儲修剪後的數據
        AudioClip trimmedClip = AudioClip.Create("TrimmedAudio", endSample, clip.channels, clip.frequency, false);
        trimmedClip.SetData(trimmedData, 0);

        return trimmedClip;
    }
    /// <summary>
    /// isPlaying mirrors the button state, and Update resets it when playback reaches the end on
    /// its own.
    /// </summary>
    public void TogglePlayPause()
    {
        if (isPlaying)
        {
            audioSource.Pause();
            playPauseButton.image.sprite = playSprite;
            isPlaying = false;
        }
        else
        {
            audioSource.Play();
            playPauseButton.image.sprite = pauseSprite;
            isPlaying = true;
        }
    }
    /// <summary>
    /// While playing, the labels refresh every frame, and once audioSource stops by itself the
    /// position rewinds to 0 and the button goes back to the play sprite. While paused with a clip
    /// they still refresh, so a slider drag shows the new time. The recording timer also runs here
    /// and calls StopRecording at maxRecordingTime.
    /// </summary>
    void Update()
    {
        if (isPlaying)
        {
            UpdateProgressBar();
            UpdateTimeText();

            // 播放完一次後自動停止
            if (!audioSource.isPlaying)
            {
                playPauseButton.image.sprite = playSprite;
                isPlaying = false;
                audioSource.time = 0;
                progressBar.value = 0;
                UpdateTimeText();
            }
        }
        else if (audioSource.clip != null)
        {
            UpdateProgressBar();
            UpdateTimeText();
        }

        if (isRecording)
        {
            recordingTime += Time.deltaTime;
            UpdateRecordingTimeText();
            if (recordingTime >= maxRecordingTime)
            {
                StopRecording();
            }
        }
    }
    void UpdateRecordingTimeText()
    {
        顯示1.text = FormatTime(recordingTime);
    }
    /// <summary>
    /// Skips the update when the position equals the clip length exactly. Otherwise the slider
    /// value is the played fraction, so 15 s into a 60 s clip gives 0.25.
    /// </summary>
    void UpdateProgressBar()
    {
        if (recordedClip != null && audioSource.time != recordedClip.length)
        {
            progressBar.value = audioSource.time / recordedClip.length;
            UpdateTimeText();
        }
    }
    void UpdateTimeText()
    {
        if (recordedClip != null)
        {
            currentTime = audioSource.time;
            timeText.text = FormatTime(currentTime) + " / " + FormatTime(recordedClip.length);
        }
    }
    /// <summary>
    /// Floors both parts, so 75.9 s gives minutes 1 and seconds 15, shown as "01:15".
    /// </summary>
    string FormatTime(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60F);
        int seconds = Mathf.FloorToInt(time % 60F);
        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    /// <summary>
    /// Maps the slider fraction back to seconds and clamps it to the clip, so 0.5 on a 40 s clip
    /// seeks to 20 s. Needs recordedClip to be set.
    /// </summary>
    public void OnProgressBarValueChanged()
    {
        float newTime = progressBar.value * recordedClip.length;
        // 确保 newTime 不超出范围
        if (newTime < 0)
            newTime = 0;
        else if (newTime > recordedClip.length)
            newTime = recordedClip.length;
        audioSource.time = newTime;
    }

    public void OnPointerDownProgressBar()
    {
        isDraggingProgress = true;
    }
    public void OnPointerUpProgressBar()
    {
        isDraggingProgress = false;
    }

    #endregion

    #region 相機
    /// <summary>
    /// Shows the camera page and starts the camera coroutine; back or 相機鈕 stops the camera again.
    /// </summary>
    public void 開啟相機()
    {
        拍頁.SetActive(true);
        返回紐.SetActive(true);
        主頁.SetActive(false);
        相片選擇頁.SetActive(false);
        StartCoroutine(open_Camera());
    }
    /// <summary>
    /// Waits for the webcam permission prompt. Without permission no texture is created and myCam
    /// stays null, so 相機鈕 captures nothing. The first listed device is used, with 1080x1920 at 60
    /// fps as the requested size.
    /// </summary>
    private IEnumerator open_Camera()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            myCam = new WebCamTexture(WebCamTexture.devices[0].name, 1080, 1920, 60);
            拍照用.texture = myCam;
            myCam.Play();
        }
    }
    /// <summary>
    /// Takes a frame from myCam through the local helpers and stores it in the next free slot, as
    /// 照片欄位新增 does. It then stops the camera and returns to the main page whether or not a frame
    /// was stored.
    /// </summary>
    public void 相機鈕()
    {
        Texture2D AdjustTextureOrientation(Texture2D originalTexture, DeviceOrientation orientation)
        {
            Texture2D transformedTexture;
            switch (orientation)
            {
                case DeviceOrientation.LandscapeLeft:
                    transformedTexture = RotateTexture1(originalTexture, 90f);
                    break;
                case DeviceOrientation.LandscapeRight:
                    transformedTexture = RotateTexture1(originalTexture, -90f);
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    transformedTexture = RotateTexture1(originalTexture, 180f);
                    break;
                default:
                    transformedTexture = originalTexture;
                    break;
            }

            return transformedTexture;
        }
        // Copies the current frame and turns it a quarter turn with RotateTexture, so a width x
        // height frame becomes height x width.
        Texture2D CapturePhoto()
        {
            // 確保攝影機不為空
            if (myCam != null)
            {
                // 取得攝影機的寬度和高度
                int width = myCam.width;
                int height = myCam.height;

                // 創建一個新的 Texture2D 物件來存放拍攝的照片
                Texture2D photo = new Texture2D(width, height);

                // 設置照片貼圖的像素值為攝影機的影像資料
                photo.SetPixels(myCam.GetPixels());
                photo.Apply();
                return RotateTexture(photo, true);
            }
            return null;
        }
        Texture2D ResizeTexture(Texture2D originalTexture, int newWidth, int newHeight)
        {
            Texture2D resizedTexture = new Texture2D(newWidth, newHeight, originalTexture.format, true);
            Color[] pixels = new Color[newWidth * newHeight];

            float ratioX = (1.0f / originalTexture.width) * ((float)originalTexture.width / newWidth);
            float ratioY = (1.0f / originalTexture.height) * ((float)originalTexture.height / newHeight);

            for (int x = 0; x < newWidth; x++)
            {
                for (int y = 0; y < newHeight; y++)
                {
                    pixels[y * newWidth + x] = originalTexture.GetPixelBilinear(ratioX * x, ratioY * y);
                }
            }

            resizedTexture.SetPixels(pixels);
            resizedTexture.Apply();

            return resizedTexture;
        }
        // Moves pixels by index. With clockwise true, source (x, y) goes to (y, width - x - 1) in
        // an output that is height wide. For a 4x2 source, pixel (0, 0) lands at newX 0, newY 3,
        // index 3 * 2 + 0 = 6.
        Texture2D RotateTexture(Texture2D originalTexture, bool clockwise)
        {
            int width = originalTexture.width;
            int height = originalTexture.height;
            Texture2D rotatedTexture = new Texture2D(height, width);
            Color32[] originalPixels = originalTexture.GetPixels32();
            Color32[] rotatedPixels = new Color32[width * height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int newX = clockwise ? y : height - y - 1;
                    int newY = clockwise ? width - x - 1 : x;
                    rotatedPixels[newY * height + newX] = originalPixels[y * width + x];
                }
            }

            rotatedTexture.SetPixels32(rotatedPixels);
            rotatedTexture.Apply();

            return rotatedTexture;
        }
        // Same inverse-mapped rotation as RotateImage, only with rows in the outer loop; 90 and
        // -90 swap width and height.
        Texture2D RotateTexture1(Texture2D originalTexture, float angle)
        {
            int width = originalTexture.width;
            int height = originalTexture.height;

            float newWidth = Mathf.Abs(width * Mathf.Cos(angle * Mathf.Deg2Rad)) + Mathf.Abs(height * Mathf.Sin(angle * Mathf.Deg2Rad));
            float newHeight = Mathf.Abs(width * Mathf.Sin(angle * Mathf.Deg2Rad)) + Mathf.Abs(height * Mathf.Cos(angle * Mathf.Deg2Rad));

            Texture2D rotatedTexture = new Texture2D(Mathf.RoundToInt(newWidth), Mathf.RoundToInt(newHeight));
            Color32[] originalPixels = originalTexture.GetPixels32();
            Color32[] rotatedPixels = new Color32[Mathf.RoundToInt(newWidth) * Mathf.RoundToInt(newHeight)];

            float centerX = width / 2f;
            float centerY = height / 2f;

            for (int y = 0; y < rotatedTexture.height; y++)
            {
                for (int x = 0; x < rotatedTexture.width; x++)
                {
                    float translatedX = (Mathf.Cos(-angle * Mathf.Deg2Rad) * (x - newWidth / 2f)) - (Mathf.Sin(-angle * Mathf.Deg2Rad) * (y - newHeight / 2f)) + centerX;
                    float translatedY = (Mathf.Sin(-angle * Mathf.Deg2Rad) * (x - newWidth / 2f)) + (Mathf.Cos(-angle * Mathf.Deg2Rad) * (y - newHeight / 2f)) + centerY;

                    if (translatedX >= 0 && translatedX < width && translatedY >= 0 && translatedY < height)
                    {
                        int originalIndex = Mathf.RoundToInt(translatedY) * width + Mathf.RoundToInt(translatedX);
                        rotatedPixels[y * rotatedTexture.width + x] = originalPixels[originalIndex];
                    }
                    else
                    {
                        rotatedPixels[y * rotatedTexture.width + x] = new Color32(0, 0, 0, 0);
                    }
                }
            }

            rotatedTexture.SetPixels32(rotatedPixels);
            rotatedTexture.Apply();

            return rotatedTexture;
        }
        Texture2D 照片 = CapturePhoto();
        // A slot is taken only when a frame exists and a slot is free; otherwise the camera still
        // closes below.
        if (照片 != null && 照片欄數量 < 照片欄Array.Length)
        {
            照片欄數量++;
            照片欄新增Array[照片欄數量 - 1].SetActive(false);
            照片欄刪除Array[照片欄數量 - 1].SetActive(true);
            if (照片欄數量 == 照片欄Array.Length)
            {
                文字欄.SetActive(true);
            }
            else
            {
                照片欄Array[照片欄數量].SetActive(true);
            }
            // The upload image keeps the frame's size, and only the thumbnail is scaled to
            // 196x196. Both are then turned by the device orientation at the moment of the tap,
            // and portrait or any other unmatched orientation is left as is. The orientation name
            // is appended to 失敗1.
            Texture2D 上傳圖 = 照片;
            Texture2D 縮圖 = 照片;
            縮圖 = ResizeTexture(縮圖, 196, 196);
            DeviceOrientation 裝置方向 = Input.deviceOrientation;
            失敗1.text += 裝置方向.ToString();
            上傳圖 = AdjustTextureOrientation(上傳圖, 裝置方向);
            縮圖 = AdjustTextureOrientation(縮圖, 裝置方向);
            上傳圖Array[照片欄數量 - 1] = 上傳圖;
            縮圖Array[照片欄數量 - 1].texture = 縮圖;
            相片選擇頁.SetActive(false);
        }
        // Stops and releases the camera, if permission let open_Camera create it, even when
        // nothing was captured.
        myCam?.Stop();
        myCam = null;
        拍頁.SetActive(false);
        主頁.SetActive(true);
    }
    #endregion
    #region 取得地點
    /// <summary>
    /// Geocoding runs only when the user has location enabled. It then waits up to 20 s of frame
    /// time while the service is initializing and reads lastData after the wait even if no fix
    /// arrived. Without that setting the addresses stay empty.
    /// </summary>
    private IEnumerator WaitForLocationService()
    {
        float Latitude = 0;
        float Longitude = 0;
        if (Input.location.isEnabledByUser)
        {
            // 等待位置服務開啟，最多 20 秒
            float 等待 = 0;
            while (Input.location.status == LocationServiceStatus.Initializing && 等待 < 20)
            {
                等待 += Time.deltaTime;
                yield return null;
            }

            // 檢查位置服務是否已啟用
            if (Input.location.isEnabledByUser)
            {
                // 獲取經度和緯度
                Latitude = Input.location.lastData.latitude;
                Longitude = Input.location.lastData.longitude;

                顯示2.text += "Latitude: " + Latitude + "\n\rLongitude: " + Longitude;
            }
            else
            {
                Debug.LogWarning("Location services are not enabled.");
            }
            // The location service is stopped after the wait, with or without a fix, and geocoding
            // always follows.
            Input.location.Stop();
            yield return StartCoroutine(GetGeocodingData(Latitude, Longitude));
        }
        else
        {
            Debug.LogWarning("Location services are not enabled.");
        }
    }
    /// <summary>
    /// Errors are only logged, so 地址1 and 地址2 keep the empty values set by 新增貼文, and the post is
    /// saved without a place.
    /// </summary>
    private IEnumerator GetGeocodingData(float latitude, float longitude)
    {
        string apiKey = "YOUR_GOOGLE_MAPS_API_KEY";
        string url = $"https://maps.googleapis.com/maps/api/geocode/json?latlng={latitude},{longitude}&key={apiKey}";

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            // 等待請求完成
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("Error: " + www.error);
            }
            else
            {
                // 獲取 API 響應並進行解析
                string jsonResponse = www.downloadHandler.text;
                ParseGeocodingResponse(jsonResponse);
            }
        }
    }
    /// <summary>
    /// Two passes over the results stop at the first result that yields both names. The first uses
    /// long_name and requires both names to contain a character in the pattern's range. Only if
    /// that finds nothing, the second uses short_name with no such check. Within one result, a
    /// later component with the same type overwrites an earlier one. Only the first pass writes to
    /// 顯示2, and a status other than "OK" leaves the addresses unchanged.
    /// </summary>
    private void ParseGeocodingResponse(string jsonResponse)
    {
        // 使用 SimpleJSON 解析 JSON 字符串
        JSONNode node = JSON.Parse(jsonResponse);
        Debug.Log(node);
        // 检查是否成功获取到地理位置
        if (node["status"].Value == "OK")
        {
            // 获取结果数组
            JSONArray 結果 = node["results"].AsArray;

            // 遍历结果数组，寻找具有中文名称的县和乡镇
            string 都市鄉鎮 = "";
            foreach (KeyValuePair<string, JSONNode> 地點結果 in 結果)
            {
                JSONArray 地理位置成分 = 地點結果.Value["address_components"].AsArray;

                string 縣 = "";
                string 鄉 = "";

                foreach (KeyValuePair<string, JSONNode> node1 in 地理位置成分)
                {
                    JSONNode 地理位置 = node1.Value;
                    JSONArray 地理位置類型 = 地理位置["types"].AsArray;
                    string longName = 地理位置["long_name"];

                    // 检查当前地理位置的类型是否包含 "county" 或 "town"
                    if (地理位置類型 != null && 地理位置類型.Count > 0)
                    {
                        foreach (KeyValuePair<string, JSONNode> node2 in 地理位置類型)
                        {
                            JSONNode 地理位置類型_ = node2.Value;
                            if (地理位置類型_.Value == "administrative_area_level_1")
                            {
                                縣 = longName;
                            }
                            else if (地理位置類型_.Value == "administrative_area_level_2")
                            {
                                鄉 = longName;
                            }
                        }
                    }
                }

                // 检查是否获取到了 "county" 和 "town" 的名字
                if (!string.IsNullOrEmpty(縣) && !string.IsNullOrEmpty(鄉))
                {
                    // 检查名字是否是中文
                    bool 縣IsChinese = Regex.IsMatch(縣, @"[\u4e00-\u9fa5]");
                    bool 鄉IsChinese = Regex.IsMatch(鄉, @"[\u4e00-\u9fa5]");
                    if (縣IsChinese && 鄉IsChinese)
                    {
                        都市鄉鎮 = 縣 + "+" + 鄉;
                        地址1 = 縣;
                        地址2 = 鄉;
                        Debug.Log("縣和鄉的地理位置：" + 都市鄉鎮);
                        顯示2.text += "\n\r縣和鄉的地理位置：" + 都市鄉鎮;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(都市鄉鎮))
            {
                // 遍历结果数组，改用简称寻找县和乡镇
                foreach (KeyValuePair<string, JSONNode> 地點結果 in 結果)
                {
                    JSONArray 地理位置成分 = 地點結果.Value["address_components"].AsArray;

                    string 縣 = "";
                    string 鄉 = "";

                    foreach (KeyValuePair<string, JSONNode> node1 in 地理位置成分)
                    {
                        JSONNode 地理位置 = node1.Value;
                        JSONArray 地理位置類型 = 地理位置["types"].AsArray;
                        string ShortName = 地理位置["short_name"];

                        // 检查当前地理位置的类型是否包含 "county" 或 "town"
                        if (地理位置類型 != null && 地理位置類型.Count > 0)
                        {
                            foreach (KeyValuePair<string, JSONNode> node2 in 地理位置類型)
                            {
                                JSONNode 地理位置類型_ = node2.Value;
                                if (地理位置類型_.Value == "administrative_area_level_1")
                                {
                                    縣 = ShortName;
                                }
                                else if (地理位置類型_.Value == "administrative_area_level_2")
                                {
                                    鄉 = ShortName;
                                }
                            }
                        }
                    }

                    // 检查是否获取到了 "county" 和 "town" 的名字
                    if (!string.IsNullOrEmpty(縣) && !string.IsNullOrEmpty(鄉))
                    {
                        都市鄉鎮 = 縣 + "+" + 鄉;
                        地址1 = 縣;
                        地址2 = 鄉;
                        Debug.Log("縣和鄉的地理位置：" + 都市鄉鎮);
                        break;
                    }
                }
            }

        }
        else
        {
            Debug.Log("找不到縣和鄉的地理位置");
        }
    }
    #endregion
    #region 貼文上傳
    /// <summary>
    /// Refuses to submit without a photo. Otherwise it shows the loading panel and clears the
    /// serials and addresses, so values from an earlier attempt are not reused, then runs the
    /// upload coroutine.
    /// </summary>
    public void 新增貼文()
    {
        Debug.Log(照片欄數量);
        if (照片欄數量 == 0)
        {
            彈跳面板開啟("至少新增一張相片!!", false, false, true,
            delegate { }, delegate { }, delegate { 彈跳面板關閉(); });
            return;
        }
        讀取面板.SetActive(true);

        地址1 = "";
        地址2 = "";
        for (int i = 0; i < 圖片流水.Length; i++)
        {
            圖片流水[i] = "";
        }
        錄音流水 = "";
        控制表單號 = "";

        StartCoroutine(新增貼文流程());
    }
    /// <summary>
    /// Order matters: the control number is made before any insert because the audio and image rows
    /// carry it, and the post row comes last with the serials they produced. Unused image serials
    /// stay "" from the reset in 新增貼文.
    /// </summary>
    IEnumerator 新增貼文流程()
    {
        // Location is started here and stopped inside WaitForLocationService.
        Input.location.Start();
        yield return StartCoroutine(WaitForLocationService());
        //產生控制單號
        Set_控制表單號();
        
        //判斷有無錄音
        if (recordedClip != null)
        {
            SQL_CommString.SQL_連線字串_錄音_SQL(錄音資料庫名稱);
            //錄音新增
            Set_錄音流水號();
            byte[] wav = WavUtility.FromAudioClip(recordedClip);
            SQL_game_sys.SQL_新增錄音(錄音流水, wav, 控制表單號);
        }

        //判斷有無圖片
        for (int i = 0; i < 照片欄數量; i++)
        {
            //圖片新增
            SQL_CommString.SQL_連線字串_圖片_SQL(圖片資料庫名稱);
            // The serial query runs again for each image, after the previous image's insert, and
            // the connection string is set before each one.
            Set_圖片流水號(i);
            byte[] jpgBytes = 上傳圖Array[i].EncodeToJPG();
            SQL_game_sys.SQL_新增圖片(圖片流水[i], jpgBytes, 控制表單號);
        }

        //貼文新增
        string 發文時間 = DateTime.Now.ToString("yyyyMMdd-HHmmss");
        SQL_game_sys.SQL_新增貼文(控制表單號, 發文時間, 貼文內容.text, 圖片流水[0], 圖片流水[1], 圖片流水[2], 圖片流水[3], 圖片流水[4], 錄音流水, 地址1, 地址2, Main.Global.使用者UID, 圖片資料庫名稱, 錄音資料庫名稱);

        //跳轉
        Main.change_Secen(0);
    }
    /// <summary>
    /// On the camera page, back only closes the camera. Otherwise it leaves at once when there is
    /// no photo, text or recording, and asks first when any exists: yes leaves through back1, and
    /// no closes the panel.
    /// </summary>
    public void back()
    {
        if (拍頁.activeSelf == true)
        {
            myCam?.Stop();
            myCam = null;
            拍頁.SetActive(false);
            相片選擇頁.SetActive(false);
            主頁.SetActive(true);
        }
        else
        {
            if (照片欄數量 == 0 && 貼文內容.text == "" && recordedClip == null)
            {
                Main.change_Secen(0);
            }
            else
            {
                彈跳面板開啟("有讀取到內容，是否要放棄編輯", true, true, false,
                back1, 彈跳面板關閉, delegate { });
            }
        }
    }
    /// <summary>
    /// Used as a callback by both the confirmation panel and the database-full panels.
    /// </summary>
    void back1()
    {
        Main.change_Secen(0);
    }
    #endregion
    #region 彈跳式面板
    /// <summary>
    /// Hides the main page and back button while open and shows only the buttons whose flag is
    /// true. Listeners on all three buttons are cleared first, so a handler added by an earlier
    /// call is not carried over.
    /// </summary>
    public void 彈跳面板開啟(string str, bool 是, bool 否, bool 叉, Action 是監聽, Action 否監聽, Action 叉監聽)
    {
        彈跳面板.SetActive(true);
        主頁.SetActive(false);
        返回紐.SetActive(false);

        彈跳是.gameObject.SetActive(是);
        彈跳否.gameObject.SetActive(否);
        彈跳叉.gameObject.SetActive(叉);

        彈跳文字.text = str;

        // 監聽彈跳式面板的事件
        彈跳叉.onClick.RemoveAllListeners();
        彈跳是.onClick.RemoveAllListeners();
        彈跳否.onClick.RemoveAllListeners();
        彈跳叉.onClick.AddListener(Onclick叉);
        // RemoveListener matches by delegate equality, so each handler detaches the listener it
        // added after it runs once. A button that is never clicked keeps its listener until the
        // panel opens again.
        void Onclick叉()
        {
            叉監聽();
            彈跳叉.onClick.RemoveListener(Onclick叉);
        }

        彈跳是.onClick.AddListener(Onclick是);
        void Onclick是()
        {
            是監聽();
            彈跳是.onClick.RemoveListener(Onclick是);
        }

        彈跳否.onClick.AddListener(Onclick否);
        void Onclick否()
        {
            否監聽();
            彈跳否.onClick.RemoveListener(Onclick否);
        }
    }

    /// <summary>
    /// Restores the main page and back button. It leaves the listeners alone, and 彈跳面板開啟 resets
    /// them on the next open.
    /// </summary>
    public void 彈跳面板關閉()
    {
        主頁.SetActive(true);
        返回紐.SetActive(true);

        彈跳面板.SetActive(false);
        彈跳文字.text = "";
    }
    #endregion
    #region 錄音號碼、控制單號、圖片號碼

    /// <summary>
    /// Takes the highest serial after its one-letter prefix, adds 1 and zero-pads to eight digits.
    /// Example: "V00000041" gives 41 + 1 = 42 and then "V00000042". With no row the serial is
    /// "V00000000", and a value past 99999999 is not cut, so the digits just grow.
    /// </summary>
    void Set_錄音流水號()
    {
        SQL_game_sys.SQL_查詢錄音流水號();
        if (SQL_Module.dr.Read())
        {
            double i = double.Parse(SQL_Module.dr["錄音流水號"].ToString().Substring(1)) + 1;

            string str = i.ToString();
            if (str.Length < 8)
            {
                int tmp = 8 - str.Length;
                for (int j = 0; j < tmp; j++)
                {
                    str = "0" + str;
                }
            }
            錄音流水 = "V" + str;
        }
        else
        {
            錄音流水 = "V00000000";
        }
    }
    /// <summary>
    /// Same scheme with the prefix "P", written to 圖片流水[i] for image i.
    /// </summary>
    void Set_圖片流水號(int i)
    {
        SQL_game_sys.SQL_查詢圖片流水號();
        if (SQL_Module.dr.Read())
        {
            double j = double.Parse(SQL_Module.dr["圖片流水號"].ToString().Substring(1)) + 1;

            string str = j.ToString();
            if (str.Length < 8)
            {
                int tmp = 8 - str.Length;
                for (int k = 0; k < tmp; k++)
                {
                    str = "0" + str;
                }
            }
            圖片流水[i] = "P" + str;
        }
        else
        {
            圖片流水[i] = "P00000000";
        }
    }
    /// <summary>
    /// Numbers restart per day. The last eight characters of today's highest control number are
    /// incremented and padded, so a highest suffix of 00000007 gives "A-" + 日期 + "-00000008". With
    /// no row for today the suffix is 00000001.
    /// </summary>
    void Set_控制表單號()
    {
        string 日期 = DateTime.Today.ToString("yyyyMMdd");
        SQL_game_sys.SQL_查詢貼文流水號(日期);
        if (SQL_Module.dr.Read())
        {
            //"yyyymmdd"
            string 今天最大控表號 = SQL_Module.dr["控制表單號"].ToString();
            double j = double.Parse(今天最大控表號.Substring(今天最大控表號.Length - 8)) + 1;
            string str = j.ToString();
            if (str.Length < 8)
            {
                int tmp = 8 - str.Length;
                for (int k = 0; k < tmp; k++)
                {
                    str = "0" + str;
                }
            }
            控制表單號 = "A-" + 日期 + "-" + str;
        }
        else
        {
            控制表單號 = "A-" + 日期 + "-00000001";
        }
    }
    #endregion
    /// <summary>
    /// Passes straight to Main.截圖.
    /// </summary>
    public void 截圖()
    {
        Main.截圖();
    }
}
