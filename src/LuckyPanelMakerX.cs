/*
 * Builds a horizontally scrolling strip of equal-width pages, each holding areaItemTotal items,
 * keeps only the pages near the current one alive, and snaps to a page when a move ends. MakeMe
 * must run first: it works out the page count and offset limits, sets the offset from itemNowId,
 * and draws the window around that page. Update turns X-axis mouse or touch drags into
 * DrawPanleMove calls and keeps coasting after release. DrawPanelsAt records the current page in
 * areaNowId, destroys pages outside the window and starts DrawOnePanel for missing ones. When the
 * coast speed drops to zero, DrawPanleMoveEnd snaps to the nearest page and calls MoveEndCallBack.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/* 可滑動扣版和多版面使用(畫布需選擇螢幕中間)
 * 滑動扣板時，如果滑到異常的地方請把Mask的前後距離拉開避免扣左右邊版判斷有問題
 * (如果還有問題可能獲取Mask的浮點數有問題，但扣板的模式一直沒有以前是多流程建置策略的問題，暫時先這樣吧)
 * 
 * 引用此腳本:
 * lyTmp.DrawPanelsOneAt = DrawPanelsOneAt;
lyTmp.MakeMe();
 * 
 * 
 * 
 * */
[DisallowMultipleComponent]
public class LuckyPanelMakerX : MonoBehaviour
{
    public GameObject mainPanel; // 最主要的起始點置中對齊
    public GameObject scrollPanel;
    private RectTransform scrollPanelRect;

    public GameObject scrollBgPanel;
    private RectTransform scrollBgPanelRect;

    public GameObject dddMask; // 會調整版面一定大小讓滑動扣版

    public GameObject areaPanelPrefab;
    public int panelBtnStartId; // 版面上的第一個按鈕ID
    public float panelLoadingTime; // 載版面時的Loading元件刪除時間

    public int itemTotal; // 項目數量
    public int itemNowId;
    public List<GameObject> listPanels = new List<GameObject>();
    /// <summary>
    /// The sign sets which way pages run: page n is drawn at x = n*areaPanelWidth*direction. MakeMe
    /// turns 0 into 1.
    /// </summary>
    public int direction = -1;
    public float areaPanelWidth = 1000f;
    public int areaItemTotal = 4;
    /// <summary>
    /// Pages kept alive on each side of the current one; the default gives up to 5 live pages.
    /// </summary>
    public int areaCheckDrawTotal = 2;

    /// <summary>
    /// The current page, rewritten by every DrawPanelsAt call. It holds the floored page while
    /// moving and the rounded page after a snap.
    /// </summary>
    public int areaNowId;
    public int areaTotal;
    public float areaMaxWidth;
    public float areaMinWidth;
    /// <summary>
    /// Current anchored x of scrollPanel and the background panel.
    /// </summary>
    private float panelMovedPosX;

    private float panelMainWidth; // 清除範圍用的寬度
    private float panelMainWidth2; // 清除範圍用的寬度一半
    public Color bgColor;

    public bool updateStatus = false;
    [HideInInspector]
    public float mouseMoveSpeedNow = 0f;
    public float mouseMoveSpeed = 50f;
    /// <summary>
    /// Coast speed set while dragging. After release it falls by mouseMoveEndSpeedFps per second,
    /// so 1 at 4 per second coasts for a quarter second.
    /// </summary>
    public float mouseMoveEndSpeed = 1f;
    public float mouseMoveEndSpeedFps = 4f;
    private float mouseMoveSpeedDirection = 1f;

    public float areaPanelHeight = 1024f;

    public System.Action<float> DrawPanelMoveCustom;

    public System.Action<int, GameObject[]> DrawPanelsOneAt = (a, b) => { };
    /// <summary>
    /// When false, a finished move stays where it stopped, and MoveEndCallBack still fires.
    /// </summary>
    public bool endCheckPagePos = true;
    /// <summary>
    /// Receives areaNowId and areaTotal after each move ends.
    /// </summary>
    public System.Action<int,int> MoveEndCallBack = (a, b) => { };
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// 設置各區域版面設置完後呼叫
    /// </summary>
    public void MakeMe()
    {


        if (direction == 0) direction = 1;
        scrollPanelRect = scrollPanel.GetComponent<RectTransform>();
        if (scrollBgPanel != null)
        {
            scrollBgPanelRect = scrollBgPanel.GetComponent<RectTransform>();
        }
        panelMainWidth = GlobalGameHelper._uiWidth;
        panelMainWidth2 = panelMainWidth / 2;

        if (dddMask != null) dddMask.GetComponent<Image>().color = bgColor;
        // One page per areaItemTotal items from panelBtnStartId through itemTotal, rounded up and
        // never less than 1. For example, 10 items from 1 at 4 per page give 3 pages.
        areaTotal = (int)Mathf.Ceil((float)(itemTotal + 1 - panelBtnStartId) / areaItemTotal);
        if (areaTotal < 1) areaTotal = 1;
        if (direction < 0)
        {
            // The offset range is 0 to (areaTotal-1)*width for direction -1 and the mirror image
            // otherwise, e.g. 0 to 2000 or -2000 to 0 for 3 pages of 1000.
            areaMaxWidth = (areaTotal - 1) * areaPanelWidth;
            areaMinWidth = 0f;
            panelMovedPosX = areaMaxWidth;
        }
        else
        {
            areaMaxWidth = 0f;
            areaMinWidth = -(areaTotal - 1) * areaPanelWidth;
            panelMovedPosX = areaMinWidth;
        }

        // Finds the page of itemNowId counted from panelBtnStartId, never below 0. The offset
        // -n*width*direction cancels that page's drawn x; page 2 with direction -1 gives 2000.
        areaNowId = Mathf.FloorToInt((float)(itemNowId - panelBtnStartId) / areaItemTotal);
        if (areaNowId < 0) areaNowId = 0;
        panelMovedPosX = -areaNowId * areaPanelWidth * direction;
        DrawPanleSetPos();
        DrawPanelsAt(areaNowId);
    }
    // Update is called once per frame
    void Update()
    {
        if (updateStatus == false) return;
        // Speed at the start of the frame, compared below to catch the frame in which the coast
        // stops.
        float oldSpeed = mouseMoveSpeedNow;
        // A drag comes from the held left mouse button with no touches, or from the first touch
        // while it moves.
        if ((Input.GetMouseButton(0) && Input.touchCount <= 0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
        {
            float diff = Input.GetAxis("Mouse X");
            if (Mathf.Abs(diff) > 0.05f)
            {
                mouseMoveSpeedNow = mouseMoveEndSpeed;
                mouseMoveSpeedDirection = (diff > 0 ? 1 : -1);
            }
            DrawPanleMove(diff * mouseMoveSpeed);
        }
        else if (mouseMoveSpeedNow > 0f)
        {
            mouseMoveSpeedNow -= Time.deltaTime * mouseMoveEndSpeedFps;
            DrawPanleMove(mouseMoveSpeedNow * mouseMoveSpeedDirection);
        }
        // Fires once when the speed goes from positive to zero or below. That happens when the
        // coast runs out, or when DrawPanleMove clamps at either end, which can also happen during
        // a drag.
        if(oldSpeed > 0 && mouseMoveSpeedNow <= 0)
        {
            DrawPanleMoveEnd();
        }
    }

    private void DrawPanleMoveEnd()
    {
        if (endCheckPagePos == true)
        {
            // Rounds to the nearest page instead of flooring. Offset 1600 with direction -1 and
            // width 1000 gives page 2, which DrawPanelsAt stores in areaNowId before the offset
            // snaps to 2000.
            DrawPanelsAt(Mathf.RoundToInt(panelMovedPosX * -direction / areaPanelWidth));
            panelMovedPosX = -areaNowId * areaPanelWidth * direction;
            DrawPanleSetPos();
        }
        MoveEndCallBack(areaNowId, areaTotal);
    }

    /// <summary>
    /// Copies the offset to the x of scrollPanel and, if present, the background panel.
    /// </summary>
    private void DrawPanleSetPos()
    {
        Vector3 mPos = scrollPanelRect.anchoredPosition;
        mPos.x = panelMovedPosX;
        scrollPanelRect.anchoredPosition = mPos;
        if (scrollBgPanel != null) scrollBgPanelRect.anchoredPosition = mPos;
    }
    /// <summary>
    /// 推擠板面移動
    /// </summary>
    /// <param name="mPosX"></param>
    private void DrawPanleMove(float mPosX)
    {
        if (DrawPanelMoveCustom != null)
        {
            DrawPanelMoveCustom(mPosX);
            return;
        }
        float tmpPosX = panelMovedPosX + mPosX;
        // Reaching either limit, including landing exactly on it, clamps the offset there and sets
        // the coast speed to zero.
        if (tmpPosX <= areaMinWidth)
        {
            tmpPosX = areaMinWidth;
            mouseMoveSpeedNow = 0f;
        }
        else if (tmpPosX >= areaMaxWidth)
        {
            tmpPosX = areaMaxWidth;
            mouseMoveSpeedNow = 0f;
        }
        panelMovedPosX = tmpPosX;
        DrawPanleSetPos();
        // Floors while moving, so areaNowId stays on the lower page until the offset passes the
        // next page boundary.
        DrawPanelsAt(Mathf.FloorToInt(panelMovedPosX * -direction / areaPanelWidth));
    }

    /// <summary>
    /// 清除已產生的所有版面
    /// </summary>
    public void DrawPanelClear()
    {
        for (int i = 0; i < listPanels.Count; i++)
        {
            // A new page's background twin is made a frame after it, so it may not be there yet.
            Transform _bgTrans = scrollBgPanel != null ? scrollBgPanel.transform.Find(listPanels[i].name) : null;
            if (_bgTrans) DestroyObject(_bgTrans.gameObject);
            DestroyObject(listPanels[i]);
        }
        listPanels.Clear();
    }

    /// <summary>
    /// 更新指定版面位置(可能會更新多個版面)
    /// </summary>
    /// <param name="mId"></param>
    private void DrawPanelsAt(int mId)
    {
        // Stored before any filtering, so areaNowId is mId as given, even outside 0 to
        // areaTotal-1.
        areaNowId = mId;
        // Packs the in-range ids around mId at the front of the arrays; checkTotal ends up as
        // their count.
        int checkTotal = areaCheckDrawTotal * 2 + 1;
        int[] areaAddIds = new int[checkTotal];
        int[] areaStatus = new int[checkTotal];

        int _tmpTotal = 0;
        for (int i = 0; i < checkTotal; i++)
        {
            areaAddIds[_tmpTotal] = mId - areaCheckDrawTotal + i;
            if (areaAddIds[_tmpTotal] < 0 || areaAddIds[_tmpTotal] >= areaTotal) continue;
            areaStatus[_tmpTotal] = 0;
            _tmpTotal++;
        }
        checkTotal = _tmpTotal;

        // Walks the list from GlobalHelper.GameObjectListCopyOf while removing from listPanels.
        // Pages named after a window id mark it present; any other page is destroyed with its
        // same-named twin.
        List<GameObject> tmpListPanels = GlobalHelper.GameObjectListCopyOf(listPanels);
        for (int i = 0; i < tmpListPanels.Count; i++)
        {
            string name = tmpListPanels[i].name;
            bool _targetStatus = false;
            for (int j = 0; j < checkTotal; j++)
            {
                if (name == areaAddIds[j] + "")
                {
                    _targetStatus = true;
                    areaStatus[j] = 1;
                    break;
                }
            }
            if (!_targetStatus)
            {
                if (scrollBgPanel != null)
                {
                    Transform _bgTrans = scrollBgPanel.transform.Find(name);
                    if (_bgTrans) DestroyObject(_bgTrans.gameObject);
                }
                DestroyObject(tmpListPanels[i]);
                listPanels.Remove(tmpListPanels[i]);
            }
        }
        tmpListPanels.Clear();

        // Each window id with no matching live page gets its own DrawOnePanel coroutine.
        for (int i = 0; i < checkTotal; i++)
        {
            if (areaAddIds[i] < 0 || areaAddIds[i] >= areaTotal) continue;
            if (areaStatus[i] == 0)
            {
                StartCoroutine(DrawOnePanel(areaAddIds[i]));
            }
        }
    }


    /// <summary>
    /// Makes page mId on scrollPanel, then its twin on scrollBgPanel one frame later, then reports
    /// both through DrawPanelsOneAt.
    /// </summary>
    IEnumerator DrawOnePanel(int mId)
    {
        Vector3 mPos = Vector3.zero;
        mPos.y = 0f;
        mPos.z = 0f;
        // The x is the negative of the offset that shows this page, so the shown page sits at x 0
        // relative to the strip's parent.
        mPos.x = mId * areaPanelWidth * direction;

        int mPanelTotal = 1;
        GameObject[] mPanelParents = new GameObject[] { scrollPanel, scrollBgPanel };
        if (scrollBgPanel != null) mPanelTotal = 2;
        GameObject[] mPanels = new GameObject[2];
        for (int i = 0; i < mPanelTotal; i++)
        {
            // A page cleared or dropped before its twin was made gets no twin and no callback.
            if (i > 0 && !listPanels.Contains(mPanels[0])) yield break;
            GameObject mPanel = Instantiate(areaPanelPrefab, mPos, Quaternion.identity);
            // Passing false makes mPos the page's local position inside its parent.
            mPanel.transform.SetParent(mPanelParents[i].transform, false);
            mPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(areaPanelWidth, areaPanelHeight);
            mPanel.name = mId + "";
            // The main page is listed before the first yield, so a DrawPanelsAt call in the same
            // frame sees it; the twin is found by name.
            if (i == 0) listPanels.Add(mPanel);
            mPanels[i] = mPanel;
            // Waits one frame per page, so the page is checked before its Loading child is removed
            // panelLoadingTime seconds later.
            yield return null;
            if (mPanel)
            {
                Transform loadingTrans = mPanel.transform.Find("Loading");
                if (loadingTrans != null) Destroy(loadingTrans.gameObject, panelLoadingTime);
            }
        }
        // No callback is made if the main page was destroyed during the waits.
        if (mPanels[0])
        {
            DrawPanelsOneAt(mId, mPanels);
        }
        yield return null;
    }

}
