/*
 * Keeps play statistics for one level. Each finished play is folded into a running average score,
 * and classify turns that average into a LevelStatus once enough plays exist. RandomLevel fills
 * every field with random values instead.
 */
using UnityEngine;

namespace Games.MindStream {
	public class AbstractLevel {
		public int levelNumber;
		public float levelPercentage;
		public int levelPlays;
		public int win_consecutive;
		public LevelStatus status;
		
		private const float GOOD = 0.90f;		//percentage
		private const float AVERAGE = 0.75f;
		private const float BAD = 0.4f;

		public AbstractLevel() {
			
		}

		public void addLevelComplete(float new_score) {
			// This is a running mean that needs no stored history. For example, 3 plays averaging
			// 0.8 plus a new score of 1.0 gives (2.4 + 1.0) / 4 = 0.85.
			levelPercentage = ( ( levelPlays * levelPercentage) + new_score ) / (levelPlays+1 );
			levelPlays ++;
			classify();
		}

		public void classify() {
			// Below four plays the status stays undefined. The bounds are strict, so an average of
			// exactly 0.75 counts as bad.
			if (levelPlays > 3) {
				if (levelPercentage > GOOD) {
					status = LevelStatus.LEVEL_GOOD;
				} else if (levelPercentage > AVERAGE) {
					status = LevelStatus.LEVEL_AVERAGE;
				} else {
					status = LevelStatus.LEVEL_BAD;
				}
			} else {
				status = LevelStatus.LEVEL_UNDEFINED;
			}
		}

		public void RandomLevel(int level_num) {
			levelNumber = level_num;
			levelPlays = Random.Range (0, 1000);
			levelPercentage = Random.Range (0, 1000) / 1000f;
			win_consecutive = Random.Range (0, 5);
			classify ();
		}
		
	}
}
