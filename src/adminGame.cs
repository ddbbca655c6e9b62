using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Inspector switches checked each physics step either wipe all PlayerPrefs or capture a
/// screenshot, then reset. The tick count appended to the name keeps repeated captures distinct.
/// </summary>
public class adminGame: MonoBehaviour{

    //screenshots
    public bool deletePrefs;
    public bool makeScreenshot;
    public string screenshotName;

	void FixedUpdate () {

        if (deletePrefs)
        {
            deletePrefs = false;
            PlayerPrefs.DeleteAll();
        }
       
        if(makeScreenshot)
        {
            makeScreenshot = false;
            ScreenCapture.CaptureScreenshot(screenshotName + "_" + DateTime.Now.Ticks.ToString() + ".png");
        }
	}
}
