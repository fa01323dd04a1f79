/*
 * Moves a transform toward targets over a given time on five independent channels, numbered 0 to
 * 4: world position, world euler angles, local scale, local position and local euler angles. Each
 * public setter passes its channel number to SetTargetById, which stores the target and adds the
 * time. Each frame, Update advances every pending channel through ProgressTarget by the share of
 * the remaining gap that one frame is of the remaining time, which gives linear motion that ends
 * on the target. For the angle channels, a target that is angleCheck or more away is first shifted
 * by 360 degrees, so the rotation takes the shorter way.
 */
using UnityEngine;

public class LuckyTransformTween : MonoBehaviour {
    public Transform objectTransform;

    /// <summary>
    /// Per-channel state: seconds left, target value, and whether a tween is pending, all indexed
    /// by channel number 0 to 4.
    /// </summary>
    private float[] targetTime = new float[5];
    private Vector3[] targetVector = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    private bool[] isTargeted = new bool[5];

    /* 避免角度會相反旋轉，設定差距大於此值，把物件轉到差距小於此值的角度 */
    public float angleCheck = 250f;

    // Use this for initialization
    void Awake () {
        // Once Awake runs, this points at this object's own transform, replacing any value set in
        // the inspector.
        objectTransform = gameObject.transform;
    }

    /// <summary>
    /// Returns whether a request should start or change a tween. A missing or destroyed transform
    /// refuses every request.
    /// </summary>
    bool SetTargetDiff(int mId, Vector3 mPos)
    {
        if (!objectTransform) return false;
        // Repeating the pending target changes nothing and adds no time. With no target pending,
        // asking for the current value changes nothing either.
        if (isTargeted[mId]) return targetVector[mId] != mPos;
        if (mId == 0)
        {
            if (mPos == objectTransform.position) return false;
        }
        else if (mId == 1)
        {
            if (mPos == objectTransform.eulerAngles) return false;
        }
        else if (mId == 2)
        {
            if (mPos == objectTransform.localScale) return false;
        }
        else if (mId == 3)
        {
            if (mPos == objectTransform.localPosition) return false;
        }
        else if (mId == 4)
        {
            if (mPos == objectTransform.localEulerAngles) return false;
        }
        return true;
    }

    /// <summary>
    /// 核心控制中心(利用mId判斷要對此腳本屬件動畫)
    /// </summary>
    /// <param name="mId">0:Transform.position修改,1:Transform.eulerAngles修改,2:Transform.localScale修改,3:Transform.localPosition修改,4:Transform.localEulerAngles修改</param>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    void SetTargetById(int mId, Vector3 mPos, float mTime = 0f)
    {
        if (SetTargetDiff(mId, mPos))
        {
            // Time adds up: a new target sent with 1 s while 0.4 s remain leaves 1.4 s to reach
            // it. A time of 0 reaches the target on the next frame.
            targetTime[mId] += mTime;
            targetVector[mId] = mPos;
            isTargeted[mId] = true;
        }
    }

    /// <summary>
    /// 可調用 傳入目標位置和時間，改變此腳本掛載的物件的Transform.position
    /// </summary>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    public void SetTargetPos(Vector3 mPos, float mTime = 0f)
    {
        SetTargetById(0, mPos, mTime);
    }

    /// <summary>
    /// 可調用 傳入目標角度和時間，改變此腳本掛載的物件的Transform.eulerAngles
    /// </summary>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    public void SetTargetAngle(Vector3 mPos, float mTime = 0f)
    {
        SetTargetById(1, mPos, mTime);
    }

    /// <summary>
    /// 可調用 傳入目標縮放大小和時間，改變此腳本掛載的物件的Transform.localScale
    /// </summary>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    public void SetTargetScale(Vector3 mPos, float mTime = 0f)
    {
        SetTargetById(2, mPos, mTime);
    }

    /// <summary>
    /// 可調用 傳入目標位置和時間，改變此腳本掛載的物件的Transform.localPosition
    /// </summary>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    public void SetTargetLocalPos(Vector3 mPos, float mTime = 0f)
    {
        SetTargetById(3, mPos, mTime);
    }

    /// <summary>
    /// 可調用 傳入目標角度和時間，改變此腳本掛載的物件的Transform.localEulerAngles
    /// </summary>
    /// <param name="mPos"></param>
    /// <param name="mTime"></param>
    public void SetTargetLocalAngle(Vector3 mPos, float mTime = 0f)
    {
        SetTargetById(4, mPos, mTime);
    }

    /// <summary>
    /// 強制結束緩動直接到達目的
    /// </summary>
    public void ProgressComplete()
    {
        if (!objectTransform) return;
        // Pending flags stay set, so the next Update finds no time left and snaps every pending
        // channel onto its target.
        for(int i = 0; i < 5; i++)
        {
            targetTime[i] = 0f;
        }
    }

    /// <summary>
    /// 緩動核心 mId 緩動屬性編號
    /// </summary>
    /// <param name="mId"></param>
    /// <param name="mPercent"></param>
    private void ProgressTarget(int mId, float mPercent)
    {
        // Moves the channel's current value by mPercent of its gap to the target; a value of 1
        // lands on it.
        if (mId == 0)
        {
            objectTransform.position += (targetVector[mId] - objectTransform.position) * mPercent;
        }
        else if (mId == 1)
        {
            // The target is adjusted against the current angle every frame, before the step.
            AngleCheckOffset(1, objectTransform.eulerAngles);
            objectTransform.eulerAngles += (targetVector[mId] - objectTransform.eulerAngles) * mPercent;
        }
        else if (mId == 2)
        {
            objectTransform.localScale += (targetVector[mId] - objectTransform.localScale) * mPercent;
        }
        else if (mId == 3)
        {
            objectTransform.localPosition += (targetVector[mId] - objectTransform.localPosition) * mPercent;
        }
        else if (mId == 4)
        {
            AngleCheckOffset(4, objectTransform.localEulerAngles);
            objectTransform.localEulerAngles += (targetVector[mId] - objectTransform.localEulerAngles) * mPercent;
        }
    }

    /// <summary>
    /// 避免角度會相反旋轉，設定差距大於angleCheck此值，把物件轉到差距小於angleCheck此值的角度
    /// </summary>
    /// <param name="mId"></param>
    /// <param name="mNowAngle"></param>
    private void AngleCheckOffset(int mId, Vector3 mNowAngle)
    {
        // A non-positive angleCheck turns this off. Each axis whose gap is angleCheck or more
        // moves its target one full turn toward the current angle: current 350 and target 10 give
        // a gap of 340, so the target becomes 370 and the turn is +20 instead of -340. Unity reads
        // euler angles back in the range 0 to 360, so the check repeats every frame.
        if (angleCheck > 0f)
        {
            if (Mathf.Abs(mNowAngle.x - targetVector[mId].x) >= angleCheck)
            {
                if (targetVector[mId].x > mNowAngle.x)
                {
                    targetVector[mId].x -= 360f;
                }
                else
                {
                    targetVector[mId].x += 360f;
                }
            }

            if (Mathf.Abs(mNowAngle.y - targetVector[mId].y) >= angleCheck)
            {
                if (targetVector[mId].y > mNowAngle.y)
                {
                    targetVector[mId].y -= 360f;
                }
                else
                {
                    targetVector[mId].y += 360f;
                }
            }

            if (Mathf.Abs(mNowAngle.z - targetVector[mId].z) >= angleCheck)
            {
                if (targetVector[mId].z > mNowAngle.z)
                {
                    targetVector[mId].z -= 360f;
                }
                else
                {
                    targetVector[mId].z += 360f;
                }
            }
        }
    }

    /// <summary>
    /// 進度控制核心
    /// </summary>
    // Update is called once per frame
    void Update () {
        if (!objectTransform) return;
        float _tmpPercent = 0f;
        for (int i = 0; i < 5; i++)
        {
            if (isTargeted[i] == true)
            {
                // When no more than one frame's time remains, the channel jumps all the way to the
                // target and stops.
                if (targetTime[i] <= Time.deltaTime)
                {
                    targetTime[i] = 0f;
                    _tmpPercent = 1f;
                    isTargeted[i] = false;
                }
                else
                {
                    // Otherwise the frame covers deltaTime/remaining of the gap. With a gap of 10,
                    // 1 s left and 0.25 s frames, the first frame moves 2.5, then 0.25/0.75 of the
                    // remaining 7.5 is again 2.5, so the speed stays constant.
                    _tmpPercent = (Time.deltaTime / targetTime[i]);
                    targetTime[i] -= Time.deltaTime;
                }
                ProgressTarget(i, _tmpPercent);
            }
        }
        
	}
}
