/*
 * Builds a vertically scrolling strip of equal-height pages, each holding areaItemTotal items, and
 * keeps only the pages near the current one alive. MakeMe must run first: it works out the page
 * count and scroll limits, puts scrollPanel on the page that holds itemNowId, and draws the pages
 * around it. Update turns mouse or touch drags into DrawPanleMove calls and keeps the list
 * coasting for a while after release. Each move clamps the offset, moves scrollPanel and its
 * optional background twin together, and calls DrawPanelsAt, which destroys pages outside the
 * window and starts DrawOnePanel for missing ones. Pages are found by name, which is the page
 * index as text.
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
public class LuckyPanelMaker : MonoBehaviour {
    public GameObject mainPanel; // 最主要的起始點置中對齊
    public GameObject scrollPanel;
    private RectTransform scrollPanelRect;

    public GameObject scrollBgPanel;
    private RectTransform scrollBgPanelRect;

    /// <summary>
    /// Only its Image colour is used here; MakeMe sets it to bgColor.
    /// </summary>
    public GameObject dddMask; // 會調整版面一定大小讓滑動扣版

    public GameObject areaPanelPrefab;
    public int panelBtnStartId; // 版面上的第一個按鈕ID
    public float panelLoadingTime; // 載版面時的Loading元件刪除時間

    public int itemTotal; // 項目數量
    public int itemNowId;
    /// <summary>
    /// Holds only the main pages under scrollPanel, never the background twins. DrawOnePanel adds a
    /// page before its first yield, so a DrawPanelsAt call in the same frame sees it and does not
    /// start a second copy.
    /// </summary>
    public List<GameObject> listPanels = new List<GameObject>();
    /// <summary>
    /// The sign picks the layout. A negative value draws page n at areaMaxHeight minus n page
    /// heights and scrolls with positive offsets; a positive value draws pages upward from
    /// areaMinHeight. MakeMe turns 0 into 1.
    /// </summary>
    public int direction = -1;
    public float areaPanelHeight = 1000f;
    public int areaItemTotal = 4;
    /// <summary>
    /// Pages kept alive on each side of the current one, so the default keeps up to 2*2+1 = 5
    /// pages.
    /// </summary>
    public int areaCheckDrawTotal = 2;

    public int areaTotal;
    public float areaMaxHeight;
    public float areaMinHeight;
    /// <summary>
    /// Current anchored y of scrollPanel and the background panel; DrawPanleMove keeps it inside
    /// the limits above.
    /// </summary>
    public float panelMovedPosY;

    public float panelMainHeight; // 清除範圍用的高度
    public float panelMainHeight2; // 清除範圍用的高度一半
    public float panelTopSpace = 200f;
    public Color bgColor;

    /// <summary>
    /// Update does nothing until this is true.
    /// </summary>
    public bool updateStatus = false;
    [HideInInspector]
    public float mouseMoveSpeedNow = 0f;
    public float mouseMoveSpeed = 50f;
    /// <summary>
    /// Coast speed, set in each frame where the drag moves more than 0.05 on the axis. After
    /// release it falls by mouseMoveEndSpeedFps per second, so 10 at 15 per second coasts for about
    /// two thirds of a second.
    /// </summary>
    public float mouseMoveEndSpeed = 10f;
    public float mouseMoveEndSpeedFps = 15f;
    private float mouseMoveSpeedDirection = 1f;

    /// <summary>
    /// When set, this takes over every DrawPanleMove call, and no clamping, moving or page drawing
    /// happens here.
    /// </summary>
    public System.Action<float> DrawPanelMoveCustom;

    /// <summary>
    /// Called once for each new page with its area id and a two-slot array holding the main page
    /// and its background twin; the twin is null when scrollBgPanel is null.
    /// </summary>
    public System.Action<int, GameObject[]> DrawPanelsOneAt = (a, b) => { };
    // Use this for initialization
    void Start () {
		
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
        // GlobalGameHelper._uiHeight minus the top space, e.g. 1920 - 200 = 1720.
        panelMainHeight = GlobalGameHelper._uiHeight - panelTopSpace;
        panelMainHeight2 = panelMainHeight / 2;

        if (dddMask != null) dddMask.GetComponent<Image>().color = bgColor;
        // One page per areaItemTotal items, counting from panelBtnStartId through itemTotal and
        // rounding up. For example, itemTotal 10, start 1 and 4 per page give ceil(10/4) = 3
        // pages.
        areaTotal = (int)Mathf.Ceil((float)(itemTotal+1 - panelBtnStartId) / areaItemTotal);
        if (areaTotal < 1) areaTotal = 1;
        if (direction < 0)
        {
            // With 1720, page height 1000 and 3 pages, areaMinHeight = 1720 - 3000 - 100 = -1380,
            // so offsets run from -100 to 1380. The clamp below keeps -areaMinHeight at 100 or
            // more for short lists.
            areaMaxHeight = panelMainHeight - areaPanelHeight;
            areaMinHeight = panelMainHeight - areaTotal * areaPanelHeight - 100f;
            if (areaMinHeight > -100f) areaMinHeight = -100f;
            panelMovedPosY = areaMaxHeight;
        }
        else
        {
            // For an upward list, the first page sits between 100 and 300 units up. The range then
            // grows by one page height for each further page, plus 100.
            areaMinHeight = Mathf.Min(panelMainHeight - areaPanelHeight, 300f);
            if (areaMinHeight < 100f) areaMinHeight = 100f;
            areaMaxHeight = areaMinHeight + (areaTotal-1) * areaPanelHeight + 100f;
            panelMovedPosY = areaMinHeight;
        }

        // Finds the page holding itemNowId, counted from panelBtnStartId, and the item's slot
        // inside it. Ids below the start map to page 0.
        int nowAreaId = Mathf.FloorToInt((float)(itemNowId - panelBtnStartId) / areaItemTotal);
        if (nowAreaId < 0) nowAreaId = 0;
        float tmpNowId = (itemNowId - panelBtnStartId) % areaItemTotal;
        // Page n is drawn n page heights further along the strip, so this offset cancels that
        // distance and puts page n where page 0 sits at offset zero.
        panelMovedPosY = nowAreaId * areaPanelHeight * -direction;

        if (direction < 0)
        {
            // Stops a downward list from opening past its end. In the example, page 2 asks for
            // 2000 but is held at 1380; a one-page list keeps its offset.
            if (panelMovedPosY > -areaMinHeight && areaTotal >= 2 && -areaMinHeight >= 0) panelMovedPosY = -areaMinHeight;
        }
        else
        {
            // Items in the first third of their page (slots 0 and 1 of 4, since 4/3 is about 1.33)
            // shift the list by 0.3 page heights, which is 300 with the default height. The result
            // is then clamped to the scroll range.
            if (tmpNowId < areaItemTotal / 3f) panelMovedPosY += areaPanelHeight * 0.3f;
            if (panelMovedPosY < -areaMaxHeight) panelMovedPosY = -areaMaxHeight;
            if (panelMovedPosY > areaMinHeight) panelMovedPosY = areaMinHeight;
        }

        Vector3 mPos = scrollPanelRect.anchoredPosition;
        mPos.y = panelMovedPosY;
        scrollPanelRect.anchoredPosition = mPos;
        // The background panel always copies scrollPanel's position.
        if (scrollBgPanel != null) scrollBgPanelRect.anchoredPosition = mPos;
        DrawPanelsAt(nowAreaId);
    }
	// Update is called once per frame
	void Update () {
        if (updateStatus == false) return;
        // A drag comes from the held left mouse button when there are no touches, or from the
        // first touch only while it moves. A touch held still counts as a release and starts the
        // coast.
        if ((Input.GetMouseButton(0) && Input.touchCount <= 0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
        {
            float diff = Input.GetAxis("Mouse Y");
            // Small axis readings leave the coast speed and its sign unchanged but still move the
            // list.
            if (Mathf.Abs(diff) > 0.05f)
            {
                mouseMoveSpeedNow = mouseMoveEndSpeed;
                mouseMoveSpeedDirection = (diff > 0 ? 1 : -1);
            }
            DrawPanleMove(diff * mouseMoveSpeed);
        }
        else if (mouseMoveSpeedNow > 0f)
        {
            // While coasting, the speed falls linearly each frame and the list keeps moving in the
            // last drag direction. A clamp in DrawPanleMove sets the speed to zero and ends the
            // coast early.
            mouseMoveSpeedNow -= Time.deltaTime * mouseMoveEndSpeedFps;
            DrawPanleMove(mouseMoveSpeedNow * mouseMoveSpeedDirection);
        }
    }

    /// <summary>
    /// 推擠板面移動
    /// </summary>
    /// <param name="mPosY"></param>
    public void DrawPanleMove(float mPosY)
    {
        if (DrawPanelMoveCustom != null)
        {
            DrawPanelMoveCustom(mPosY);
            return;
        }
        if (direction < 0)
        {
            // Trims the step so the offset lands exactly on the limit, and stops the coast.
            if (panelMovedPosY + mPosY < -100f)
            {
                mPosY = -100f - panelMovedPosY;
                mouseMoveSpeedNow = 0f;
            }
            else if (panelMovedPosY + mPosY > -areaMinHeight)
            {
                mPosY = -areaMinHeight - panelMovedPosY;
                mouseMoveSpeedNow = 0f;
            }
        }
        else
        {
            if (panelMovedPosY + mPosY > areaMinHeight)
            {
                mPosY = areaMinHeight - panelMovedPosY;
                mouseMoveSpeedNow = 0f;
            }
            else if (panelMovedPosY + mPosY < -areaMaxHeight)
            {
                mPosY = -areaMaxHeight - panelMovedPosY;
                mouseMoveSpeedNow = 0f;
            }
        }
        panelMovedPosY += mPosY;
        Vector3 mPos = scrollPanelRect.anchoredPosition;
        mPos.y = panelMovedPosY;
        scrollPanelRect.anchoredPosition = mPos;
        if (scrollBgPanel != null) scrollBgPanelRect.anchoredPosition = mPos;
        // Picks the page under the offset. With direction -1 and height 1000, offset 1380 gives
        // floor(1.38) = 1. An upward list at a positive offset gives -1, which DrawPanelsAt drops
        // from the window.
        DrawPanelsAt(Mathf.FloorToInt(panelMovedPosY * -direction / areaPanelHeight));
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
        // Packs the in-range ids from mId-areaCheckDrawTotal to mId+areaCheckDrawTotal at the
        // front of the arrays. For mId 0, 2 pages on each side and 3 pages in total, this keeps 0,
        // 1 and 2 and sets checkTotal to 3. The next candidate overwrites any out-of-range id.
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

        // Walks the list from GlobalHelper.GameObjectListCopyOf while removing pages from
        // listPanels. A page whose name matches a window id marks that id as present; any other
        // page is destroyed along with its same-named background twin.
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
            if(!_targetStatus)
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
        Vector3 mPos;
        mPos.x = 512f;
        mPos.z = 0f;
        if (direction < 0)
        {
            // With direction -1, page n sits at areaMaxHeight - n*areaPanelHeight. At the offset
            // n*areaPanelHeight set by MakeMe it lands at areaMaxHeight, e.g. 720 for 1720 and
            // 1000.
            mPos.y = areaMaxHeight - mId * areaPanelHeight;
        }
        else
        {
            mPos.y = areaMinHeight + mId * areaPanelHeight;
        }

        int mPanelTotal = 1;
        GameObject[] mPanelParents = new GameObject[] { scrollPanel, scrollBgPanel };
        if (scrollBgPanel != null) mPanelTotal = 2;
        GameObject[] mPanels = new GameObject[2];
        for (int i = 0; i < mPanelTotal; i++)
        {
            // A page cleared or dropped before its twin was made gets no twin and no callback.
            if (i > 0 && !listPanels.Contains(mPanels[0])) yield break;
            GameObject mPanel = Instantiate(areaPanelPrefab, mPos, Quaternion.identity);
            // Passing false keeps the local values, so mPos becomes the page's local position
            // inside its parent.
            mPanel.transform.SetParent(mPanelParents[i].transform, false);
            mPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1024f, areaPanelHeight);
            mPanel.name = mId + "";
            // Only the main page goes into the list; the twin is found later by name.
            if(i == 0) listPanels.Add(mPanel);
            mPanels[i] = mPanel;
            // Waits one frame per page. The page can be destroyed in the meantime, so it is
            // checked before its Loading child is touched.
            yield return null;
            if (mPanel)
            {
                Transform loadingTrans = mPanel.transform.Find("Loading");
                // Any Loading child is removed panelLoadingTime seconds later.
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
