/*
 * Routes one drag gesture between two ScrollRects. A vertical drag is forwarded to largeScrollView
 * while smallScrollView is disabled. A horizontal drag disables largeScrollView and ends in a page
 * change or a snap back on smallScrollView. OnBeginDrag fixes the direction in isVerticalDrag for
 * the whole gesture, and OnEndDrag re-enables the view it disabled. Page moves update currentPage,
 * run one SmoothScrollTo at a time through scrollCoroutine, and refresh the "n/total" text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;

public class PhotoScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ScrollRect smallScrollView;  // 控制小圖滑動
    public ScrollRect largeScrollView;  // 控制大圖滑動
    public TextMeshProUGUI pageIndicatorText;        // 頁數顯示

    public float swipeThreshold = 150f;//水平滑動靈敏度
    public float snapSpeed = 10f;       // 平滑滑動速度

    private Vector2 startDragPos;      // 拖動開始位置
    private Vector2 endDragPos;        // 拖動結束位置
    private bool isDragging = false;
    private bool isVerticalDrag = false;//是否垂直拖動

    private int currentPage = 0;      // 當前頁數
    private int totalPages;           // 總頁數
    public float threshold = 20f;//垂直移動門檻
    private Coroutine scrollCoroutine; // 進行中的平滑滑動

    private void Awake()
    {
        // 在主腳本開始執行之後再進行初始化
        StartCoroutine(InitAfterMainScriptStarts());
    }

    #region 真的 C sharp


    // 確保在主腳本開始執行後才進行初始化
    public IEnumerator InitAfterMainScriptStarts()
    {
        // Counting is delayed to the end of the first frame, so children added to the content
        // earlier in that frame are included.
        yield return new WaitForEndOfFrame(); // 等待主腳本初始化後開始執行
        // One child of the content is left out of the count: 6 children give 5 pages.
        totalPages = smallScrollView.content.childCount - 1; // 確認總頁數
        UpdatePageIndicator();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startDragPos = eventData.position;
        Vector2 dragDirection = eventData.delta.normalized;

        // Only the first delta decides the direction. A delta of (3, 10) is vertical and (10, 3)
        // is horizontal, and the choice holds until OnEndDrag.
        isVerticalDrag = Mathf.Abs(dragDirection.y) > Mathf.Abs(dragDirection.x);
        if (isVerticalDrag)
        {
            largeScrollView.OnBeginDrag(eventData);
            //判斷為垂直滑動，禁用水平滑動
            smallScrollView.enabled = false;
        }
        else
        {
            largeScrollView.enabled = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isVerticalDrag)
        {
            largeScrollView.OnDrag(eventData);
        }
        else
        {
            // 檢查是否有足夠的垂直移動來改變方向
            if (Mathf.Abs(eventData.delta.y) > threshold)
            {
                smallScrollView.enabled = false;
            }
            else
            {
                smallScrollView.enabled = true;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isVerticalDrag)
        {
            largeScrollView.OnEndDrag(eventData);
            smallScrollView.enabled = true;

        }
        else
        {
            largeScrollView.enabled = true;
            // Distance is measured from the start position. Ending more than swipeThreshold to the
            // right shows the previous page and to the left the next page; a shorter swipe returns
            // to the current page.
            if (Mathf.Abs(eventData.position.x - startDragPos.x) > swipeThreshold)
            {
                if (eventData.position.x > startDragPos.x)
                {
                    ShowPreviousPage();
                }
                else
                {
                    ShowNextPage();
                }
            }
            else
            {
                SnapToNearestPage();
            }
        }
    }

    private void ShowPreviousPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            // Pages map onto 0 to 1 of the horizontal range: with totalPages 5, page 2 gives 2/4 =
            // 0.5.
            float targetNormalizedPosition = (float)currentPage / (totalPages - 1);
            // Stopping the running scroll keeps two coroutines from lerping the same position
            // against each other.
            if (scrollCoroutine != null) StopCoroutine(scrollCoroutine);
            scrollCoroutine = StartCoroutine(SmoothScrollTo(targetNormalizedPosition));
            UpdatePageIndicator();
        }
    }

    private void ShowNextPage()
    {
        // Keeps currentPage at most totalPages - 1, the index of the last page.
        if (currentPage < totalPages - 1)
        {
            currentPage++;
            float targetNormalizedPosition = (float)currentPage / (totalPages - 1);
            if (scrollCoroutine != null) StopCoroutine(scrollCoroutine);
            scrollCoroutine = StartCoroutine(SmoothScrollTo(targetNormalizedPosition));
            UpdatePageIndicator();
        }
    }

    private IEnumerator SmoothScrollTo(float targetNormalizedPosition)
    {
        while (Mathf.Abs(smallScrollView.horizontalNormalizedPosition - targetNormalizedPosition) > 0.01f)
        {
            // Each frame moves snapSpeed * deltaTime of the remaining gap, about one sixth at 10
            // and 60 fps, so the motion slows near the target.
            smallScrollView.horizontalNormalizedPosition = Mathf.Lerp(
                smallScrollView.horizontalNormalizedPosition, targetNormalizedPosition, snapSpeed * Time.deltaTime
            );
            yield return null;
        }
        // Once the gap is within 0.01, the loop ends and the position is set exactly.
        smallScrollView.horizontalNormalizedPosition = targetNormalizedPosition;
    }

    private void SnapToNearestPage()
    {
        // With one page or fewer the target is 0, which avoids dividing by totalPages - 1.
        float targetNormalizedPosition = totalPages > 1 ? (float)currentPage / (totalPages - 1) : 0f;
        if (scrollCoroutine != null) StopCoroutine(scrollCoroutine);
        scrollCoroutine = StartCoroutine(SmoothScrollTo(targetNormalizedPosition));
    }

    // 更新頁數顯示
    public void UpdatePageIndicator()
    {
        // Shows currentPage as one-based: page 0 of 5 reads "1/5".
        pageIndicatorText.text = $"{currentPage + 1}/{totalPages}";
    }
    #endregion
}
