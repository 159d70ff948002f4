using UnityEngine;

/// <summary>
/// The single-player leaderboard (LoginInterface.leaderboardSpPanel): one SpRankingSlot row per account.
/// </summary>
public class LeaderboardSp : MonoBehaviour
{
	public static LeaderboardSp instance;

	// Row prefab holding an SpRankingSlot
	public GameObject RankingSlot;

	// Where the rows go; the leaderboard panel itself when not set
	public Transform RankingScrollRectContent;

	void Awake()
	{
		instance = this;
	}

	public void Feed(Account[] accounts)
	{
		Transform content = RankingScrollRectContent;

		if (content == null)
		{
			content = LoginInterface.instance != null && LoginInterface.instance.leaderboardSpPanel != null ? LoginInterface.instance.leaderboardSpPanel.transform : transform;
		}

		// Only the old rows go, not the panel's other children
		foreach (Transform child in content)
		{
			if (child.GetComponent<SpRankingSlot>() != null)
			{
				Destroy(child.gameObject);
			}
		}

		for (int i = 0; i < accounts.Length; i++)
		{
			GameObject slot = Instantiate(RankingSlot, Vector3.zero, Quaternion.identity);
			slot.transform.SetParent(content);
			slot.transform.SetAsLastSibling();
			slot.GetComponent<SpRankingSlot>().account = accounts[i];
			slot.GetComponent<SpRankingSlot>().Feed();
		}
	}
}
