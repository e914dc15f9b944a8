// Stand-in for the mobile plug-in's native rate dialog (MobileNativeRateUs, MNDialogResult): prints the question and answers "remind me later".
using System;
using UnityEngine;

public enum MNDialogResult
{
    RATED,
    REMIND,
    DECLINED,
}

public class MobileNativeRateUs
{
    public Action<MNDialogResult> OnComplete;

    private string m_title;
    private string m_message;

    public MobileNativeRateUs(string title, string message)
    {
        m_title = title;
        m_message = message;
    }

    /// <summary>
    /// The store page is never opened here, so the address is not kept.
    /// </summary>
    public void SetAndroidAppUrl(string url)
    {
    }

    /// <summary>
    /// Prints the dialog and completes with REMIND.
    /// </summary>
    public void Start()
    {
        Debug.Log(m_title + ": " + m_message);
        OnComplete?.Invoke(MNDialogResult.REMIND);
    }
}
