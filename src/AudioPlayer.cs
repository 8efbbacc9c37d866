/*
 * Plays a WAV byte array through the AudioSource on the same GameObject and keeps a play/pause
 * button, a seek slider and a "mm:ss / mm:ss" label in step with it. LoadAudioClip must run first:
 * it builds the clip, assigns it to the source and wires the button and slider listeners. After
 * that, Update refreshes the slider and label every frame and rewinds when playback ends. Moving
 * the slider seeks through OnProgressBarValueChanged, and the pointer-down and pointer-up handlers
 * stop Update from overwriting the slider mid-drag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AudioPlayer : MonoBehaviour
{
    public TextMeshProUGUI timeText;    // 時間字串
    public Slider progressBar;          // 進度條
    public Button playPauseButton;      // 播放、暫停按鈕
    public Sprite playSprite;           // 播放按鈕的圖片
    public Sprite pauseSprite;          // 暫停按鈕的圖片
    /// <summary>
    /// Stays null until LoadAudioClip runs; UpdateProgressBar and UpdateTimeText check it before
    /// using its length.
    /// </summary>
    AudioClip recordedClip;           // 已錄音的緩存

    AudioSource audioSource;            // 聲源
    float currentTime;                  // 目前聲音時間
    bool isPlaying;                     // 判斷是否正在播放
    /// <summary>
    /// True between OnPointerDownProgressBar and OnPointerUpProgressBar; while it is set,
    /// UpdateProgressBar leaves the slider alone so the user's drag is not overwritten each frame.
    /// </summary>
    bool isDraggingProgress;            // 判斷是否正在拖曳進度條物件

    void Awake()
    {
        // Assumes an AudioSource sits on the same GameObject as this component.
        audioSource = GetComponent<AudioSource>();
    }

    // 讀取音檔
    public void LoadAudioClip(byte[] audioData)
    {
        Debug.Log(audioData.ToString());
        recordedClip = WavUtility.ToAudioClip(audioData, 0, "wav");
        Debug.Log(recordedClip.ToString());

        audioSource.clip = recordedClip;
        //播放按鈕
        playPauseButton.onClick.RemoveListener(TogglePlayPause);
        // Removing the listener before adding it keeps repeated loads from stacking handlers; two
        // handlers would toggle twice per click and cancel each other out.
        playPauseButton.onClick.AddListener(TogglePlayPause);
        //進度條
        progressBar.onValueChanged.RemoveListener(OnProgressBarValueChanged);
        progressBar.onValueChanged.AddListener(OnProgressBarValueChanged);
        // 設定進度條範圍
        UpdateProgressBar();
        // 設定時間文字
        UpdateTimeText();
    }

    // 設置是否播放音檔
    public void TogglePlayPause()
    {
        // This flag is tracked separately from audioSource.isPlaying, so Update can tell when the
        // source stopped by itself at the end of the clip.
        if (isPlaying)
        {
            audioSource.Pause();
            playPauseButton.image.sprite = playSprite; // 更換為播放按鈕的圖片
            isPlaying = false;
        }
        else
        {
            audioSource.Play();
            playPauseButton.image.sprite = pauseSprite; // 更換為暫停按鈕的圖片
            isPlaying = true;
        }
    }

    void Update()
    {
        if (isPlaying)
        {
            // 更新進度條範圍
            UpdateProgressBar();
            // 更新時間文字
            UpdateTimeText();

            // 音檔已播放完
            if (!audioSource.isPlaying)
            {
                playPauseButton.image.sprite = playSprite; // 更換為播放按鈕的圖片
                isPlaying = false;
                // Rewinds so the next Play starts from the beginning; setting progressBar.value to
                // 0 fires onValueChanged, which also seeks to 0 × length = 0.
                audioSource.time = 0f;

                progressBar.value = 0f;
                UpdateTimeText();
            }
        }
        else
        {
            // 音檔暫停播放時
            // 但已讀取音檔
            if (audioSource.clip != null)
            {
                // 更新進度條範圍
                UpdateProgressBar();
                // 更新時間文字
                UpdateTimeText();
            }
        }
    }

    // 更新進度條範圍
    void UpdateProgressBar()
    {
        if (recordedClip != null && !isDraggingProgress)
        {
            // SetValueWithoutNotify keeps this per-frame sync from firing
            // OnProgressBarValueChanged and seeking again; for example, 15 s into a 60 s clip
            // gives 0.25.
            progressBar.SetValueWithoutNotify(audioSource.time / recordedClip.length);
            // 更新時間文字
            UpdateTimeText();
        }
    }

    // 更新時間文字
    void UpdateTimeText()
    {
        if (recordedClip != null )
        {
            currentTime = audioSource.time;
            timeText.text = FormatTime(currentTime) + " / " + FormatTime(recordedClip.length);
        }
    }

    // 當音檔進度變動時
    public void OnProgressBarValueChanged(float value)
    {
        // The slider value is treated as a fraction of the clip, so 0.5 on a 90 s clip seeks to 45
        // s; the clamp below covers a slider range wider than 0 to 1.
        float seekTime = progressBar.value * recordedClip.length;

        // 確保拖曳進度範圍只在 0 到音檔總時長之間
        if (seekTime < 0f)
        {
            seekTime = 0f;
        }
        else if (seekTime > recordedClip.length)
        {
            seekTime = recordedClip.length;
        }

        audioSource.time = seekTime;
    }

    // 當音檔進度物件被按下時
    public void OnPointerDownProgressBar()
    {
        isDraggingProgress = true;
    }

    // 當音檔進度物件放開時
    public void OnPointerUpProgressBar()
    {
        isDraggingProgress = false;
    }

    // 格式化時間
    string FormatTime(float time)
    {
        // For example, 125.7 s gives 2 minutes and 5 seconds, shown as "02:05"; 100 minutes or
        // more prints extra digits.
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time % 60f);
        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }
}
