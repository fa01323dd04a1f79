using UnityEngine;

public class ScreenShot : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Keypad1)) //in the editor a screenshot is requested by pressing keypad 1
        {
            // OnPostRender starts a capture whenever this value is above -1.
            GlobalHelper.screenShotNeeded = 2;
        }
    }


    /// <summary>
    /// Unity calls this only on a camera's object, once per rendered frame.
    /// </summary>
    void OnPostRender() //this function will be called automatically when the camera has finished rendering
    {
        if (GlobalHelper.screenShotNeeded > -1)
        {
            StartCoroutine(GlobalHelper.ScreenShot());
        }
    }
}
