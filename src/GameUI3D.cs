/*
 * Places friends' scores as text labels in the 3D world at z = score × 2, so a label sits at the
 * track distance matching its score. Each label's score and object are kept in a list of
 * ScoreEntry. AddFriendsScores pulls scores from the CLgameCenterManager on the GameManager object
 * and feeds them to AddScore. HandleCurrentScoreIncrease recolors the labels the player has
 * passed, and ClearAllScores destroys every label. The list is created in Start, so these methods
 * must not run before Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameUI3D : MonoBehaviour {
	public RectTransform scoresContainer;
	public Color scoreBeatenColor;
	public int maxSameScoringFriends = 3;
	public GameObject prefab_score_text;

	struct ScoreEntry {
		public int score;
		public GameObject gameObject;
	} ;

	List<ScoreEntry> scores;

	// Use this for initialization
	void Start () {
		scores = new List<ScoreEntry>(20);
	}

	public int GetNumScoresWithValue(int score) {
		int result = 0;
		
		foreach (ScoreEntry scoreEntry in scores) {
			if (scoreEntry.score == score) {
				result ++;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the world y of the first label with exactly this score, or 0 when there is none.
	/// </summary>
	float getHeightOfScore(int score) {
		foreach (ScoreEntry scoreEntry in scores) {
			if (scoreEntry.score == score) {
				Vector3 pos = scoreEntry.gameObject.GetComponent<RectTransform>().position;
				return pos.y;
			}
		}
		return 0;
	}

	public void AddScore(int score, string text) {
		// The label one score lower sets a floor 0.5 below itself. For example, a label for 41 at
		// y 3.0 gives 2.5 for score 42. If GetMinSafeHeightAtZ(84) returns 2.0, the Max below
		// places the label at 2.5.
		float refHeight = getHeightOfScore(score - 1) - 0.5f;
		int score_index = GetNumScoresWithValue(score);

		// Labels beyond maxSameScoringFriends for one score are dropped. Those that are kept stack
		// one unit apart, so the third friend on 42 sits at height + 2.
		if (score_index < maxSameScoringFriends) {
			GameObject newTextObject = GameObject.Instantiate(prefab_score_text);
			Text textNode = newTextObject.GetComponent<Text> ();
			float height = Mathf.Max(refHeight, GetComponent<GroundList>().GetMinSafeHeightAtZ(score * 2));

			ScoreEntry newScoreEntry = new ScoreEntry();
			newScoreEntry.score = score;
			newScoreEntry.gameObject = newTextObject;
			scores.Add(newScoreEntry);

			textNode.text = text + "  " + score;
			textNode.transform.SetParent (scoresContainer, false);
			textNode.transform.SetAsFirstSibling();
			textNode.transform.position = new Vector3 (0.0f, height + score_index, score * 2);
		}
    }

    public void HandleCurrentScoreIncrease(int oldScore, int newScore)
    {
		foreach (ScoreEntry scoreEntry in scores) {
			// The range includes oldScore and excludes newScore. Going from 10 to 12 recolors the
			// labels for 10 and 11 but not the one for 12.
			if (scoreEntry.score >= oldScore && scoreEntry.score < newScore) {
				scoreEntry.gameObject.GetComponent<Text> ().color = scoreBeatenColor;
			}
		}
    }
    
    public void ClearAllScores()
	{
		// Entries are taken from the end, and each object is destroyed before its entry is
		// removed, until the list is empty.
		while (scores.Count > 0) {
			GameObject obj = scores[scores.Count-1].gameObject;
			Destroy(obj);
			scores.RemoveAt(scores.Count-1);
		}
	}

	public void AddFriendsScores(int from, int to) {
		List<CLgameCenterManager.FriendsScore> scoreList = GameManager.GetInstance().GetComponent<CLgameCenterManager> ().GetFriendsScores ();
		if (scoreList != null)
		{
			foreach (CLgameCenterManager.FriendsScore friendScore in scoreList) {
				// Both ends of the range are included. A null list adds nothing.
				if (friendScore.score >= from && friendScore.score <= to) {
					AddScore(friendScore.score, friendScore.name);
				}
			}
		}
	}
    
    public void AddTestScores(int from, int to) {
        // Adds one test label for each whole score from "from" to "to", inclusive; the same
        // per-score cap still applies.
        for (int score = from; score <= to; score++) {
            AddScore(score, "Test friend score");
        }
    }
}
