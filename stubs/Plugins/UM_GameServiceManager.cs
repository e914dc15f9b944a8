// Stand-in for the mobile plug-in's game services (UM_GameServiceManager, UM_ConnectionState, UM_LeaderboardResult): a local player, achievements and scores kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTED,
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    /// <summary>
    /// Never raised: the local player stays signed in.
    /// </summary>
    public static event Action OnPlayerDisconnected = delegate { };
    public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

    private UM_ConnectionState m_connectionState = UM_ConnectionState.UNDEFINED;
    private List<string> m_achievements = new List<string>();
    private Dictionary<string, long> m_scores = new Dictionary<string, long>();

    /// <summary>
    /// The plug-in's own spelling.
    /// </summary>
    public UM_ConnectionState ConnectionSate
    {
        get { return m_connectionState; }
    }

    /// <summary>
    /// Signs in the local player at once and raises OnPlayerConnected.
    /// </summary>
    public void Connect()
    {
        m_connectionState = UM_ConnectionState.CONNECTED;
        OnPlayerConnected?.Invoke();
    }

    public void UnlockAchievement(string id)
    {
        if (!m_achievements.Contains(id))
        {
            m_achievements.Add(id);
        }
    }

    /// <summary>
    /// Keeps the latest score of the leaderboard and answers ActionScoreSubmitted with success.
    /// </summary>
    public void SubmitScore(string leaderboardId, long score)
    {
        m_scores[leaderboardId] = score;
        ActionScoreSubmitted?.Invoke(new UM_LeaderboardResult(true, null));
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("Leaderboards: " + m_scores.Count);
        foreach (KeyValuePair<string, long> score in m_scores)
        {
            Debug.Log("Leaderboard " + score.Key + ": " + score.Value);
        }
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("Achievements: " + m_achievements.Count);
        foreach (string id in m_achievements)
        {
            Debug.Log("Achievement " + id);
        }
    }
}

public class UM_Error
{
    public readonly int Code;
    public readonly string Description;

    public UM_Error(int code, string description)
    {
        Code = code;
        Description = description;
    }
}

public class UM_LeaderboardResult
{
    public readonly bool IsSucceeded;
    public readonly UM_Error Error;

    public UM_LeaderboardResult(bool isSucceeded, UM_Error error)
    {
        IsSucceeded = isSucceeded;
        Error = error;
    }
}
