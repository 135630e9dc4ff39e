using UnityEngine;

/// <summary>The leaderboard service; LeaderBoardUI only checks whether one exists.</summary>
public class BoardManager : MonoBehaviour
{
    public static BoardManager instance;

    void Awake()
    {
        if (instance == null) instance = this;
    }
}
