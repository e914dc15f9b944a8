/*
 * Shows a green Back button that survives scene loads. It returns to whichever scene was loaded
 * when the component awoke, and it is drawn only while a different scene is active.
 */
using System;
using UnityEngine;

public class WP8NativePreviewBackButton:WPNFeaturePreview
{
    string initalSceneName = "scene";



    public static WP8NativePreviewBackButton Create()
    {
        return new GameObject("BackButton").AddComponent<WP8NativePreviewBackButton>();
    }


    void  Awake()
    {
        DontDestroyOnLoad(gameObject);
        initalSceneName = Application.loadedLevelName;
    }

    void OnGUI()
    {
        float buttonWidth = 120f;
        // With a width of 120, the button sits 144 pixels left of the right edge, 24 pixels from
        // the top, and is 48 pixels tall.
        float marginRight = Screen.width - (buttonWidth * 1.2f);
        float marginTop = (buttonWidth * 0.2f);

        if (!Application.loadedLevelName.Equals(initalSceneName))
        {
       
                Color prevColor = GUI.color;
                GUI.color = Color.green;
            if (GUI.Button(new Rect(marginRight, marginTop, buttonWidth, buttonWidth * 0.4f), "Back"))
            {
                Application.LoadLevel(initalSceneName);
            }
                GUI.color = prevColor;

          
        }
    }
}
