/*
 * Holds one peer-to-peer client's state, with a display-name rule and a reset that clears score
 * and position fields while keeping identity and object references.
 */
using UnityEngine;
using System.Timers;

public class PlayerP2PNetGameClientInfo
{
    public int clientId = 0;
    public string clientIp = string.Empty;
    public int userNameType = 0;
    public string userName = "#";
    public int activeTime = 0;
    public int status = 0;
    public GameObject stickObject = null;
    public int score = 0;
    public int lastPosId = 0;
    public float lastPosTime = 0.0f;
    public GameAreaInfo areaInfo = null;

    public PlayerP2PNetGameClientInfo()
    {
    }

    public string GetUserName()
    {
        // An empty or "#" name gives a guest label with a two-digit id, e.g. clientId 7 becomes
        // "#Guest 07".
        if (userName == string.Empty || userName == "#")
        {
            return string.Format("#Guest {0:D2}", clientId);
        }
        else if (userNameType == 1)
        {
            return userName;
        }
        else
        {
            // Any name type other than 1 gets a '#' prefix.
            return '#' + userName;
        }
    }

    public void Reset(int mStatus = 0)
    {
        status = mStatus;
        score = 0;
        lastPosId = 0;
        // Reset uses -1, not the initial 0.
        lastPosTime = -1.0f;
    }
}
