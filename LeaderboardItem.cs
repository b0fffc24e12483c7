/*
 * Fills one leaderboard row from a LeaderboardScore and swaps in the player's avatar once it has
 * downloaded from its URL.
 */
using System.Collections;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
	public UILabel rankLabel;
	public UITexture avatarTexture;
	public UILabel playerNameLabel;
	public UILabel scoreLabel;
	
	public void Init(LeaderboardScore score)
	{
		// A rank of -1 marks a user without an entry and shows "--"; a rank of 3 shows "#3".
		this.rankLabel.text = score.rank == -1 ? "--" : string.Format("#{0}", score.rank);
		this.avatarTexture.mainTexture = score.avatar;
		
		if (!string.IsNullOrEmpty(score.avatarUrl))
			StartCoroutine(LoadAvatar(score.avatarUrl));

		this.playerNameLabel.text = score.name;
		this.scoreLabel.text = score.score == -1 ? "--" : string.Format("{0}", score.score);
	}

	private IEnumerator LoadAvatar(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		Texture2D tex = www.texture;
		// The avatar is replaced only when the download reports no error and the bytes decode;
		// otherwise the new texture is destroyed and the previous image stays.
		if (string.IsNullOrEmpty(www.error) && tex.LoadImage(www.bytes)) {
			this.avatarTexture.mainTexture = tex;
            this.avatarTexture.transform.rotation = Quaternion.identity;
        } else {
			Destroy(tex);
		}

		www.Dispose();
	}
	
	void OnDestroy() {
		if (avatarTexture != null)
			GameObject.Destroy(avatarTexture);
	}
}
