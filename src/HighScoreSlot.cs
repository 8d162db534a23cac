/*
 * Shows one leaderboard row's score, player name and optional rank in child TextMeshPro labels
 * found by name.
 */
using TMPro;
using UnityEngine;

public class HighScoreSlot : MonoBehaviour
{
	private TextMeshProUGUI scoreLabel;

	private TextMeshProUGUI usernameLabel;

	private TextMeshProUGUI rankLabel;

	private void Start()
	{
		scoreLabel = transform.Find("Score").GetComponent<TextMeshProUGUI>();
		usernameLabel = transform.Find("Player").GetComponent<TextMeshProUGUI>();
		Transform rank = transform.Find("Rank");
		// The Rank child is optional, but Score and Player must exist or Start throws. Setters
		// called before Start, or for a missing rank, do nothing.
		if (rank)
		{
			rankLabel = rank.GetComponent<TextMeshProUGUI>();
		}
	}

	public void SetScoreText(string score)
	{
		if (scoreLabel != null)
		{
			scoreLabel.text = score;
		}
	}

	public void SetUsernameText(string username)
	{
		if (usernameLabel != null)
		{
			usernameLabel.text = username;
		}
	}

	public void SetRankText(string rank)
	{
		if (rankLabel != null)
		{
			rankLabel.text = rank;
		}
	}
}
