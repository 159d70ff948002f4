using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Health in single player, on the player's root and on vehicles (enabled while driven). The
/// HUD shows it; at 0 the match is lost.
/// </summary>
public class SinglePlayerDamage : MonoBehaviour
{
	public int hp = 100;

	/// <summary>
	/// Hit flash, set to 1 on each hit (AI sets it too) and fading back to 0.
	/// </summary>
	public float fadeValue;

	void OnEnable()
	{
		ShowHp();
	}

	void Update()
	{
		fadeValue = Mathf.Lerp(fadeValue, 0, Time.deltaTime * 2);
	}

	public void DoDamage(int damage)
	{
		if (hp <= 0 || (SinglePlayerGameManager.Instance && SinglePlayerGameManager.Instance.gameOver))
			return;

		hp -= damage;
		fadeValue = 1f;

		if (hp <= 0)
		{
			hp = 0;
			ShowHp();
			if (SinglePlayerGameManager.Instance)
				SinglePlayerGameManager.Instance.EndGame(false);
			return;
		}

		ShowHp();
	}

	public void ShowHp()
	{
		if (SinglePlayerGameManager.Instance && SinglePlayerGameManager.Instance.hpText)
			SinglePlayerGameManager.Instance.hpText.text = hp.ToString();
	}
}
