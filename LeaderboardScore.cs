/*
 * Plain data for one leaderboard row; a rank or score of -1 means none.
 */
using UnityEngine;

public class LeaderboardScore
{
	public int rank;
    public Texture2D avatar;
    public string avatarUrl;
    public string name;
    public int score;
}
