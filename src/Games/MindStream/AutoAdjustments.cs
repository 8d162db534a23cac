/*
 * Builds a 100-entry list of randomised AbstractLevel records, numbered 0 to 99, replacing any
 * list built before.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Games.MindStream {
	public class AutoAdjustments {

		List<AbstractLevel> levels;

		public AutoAdjustments() {

		}

		public void GenerateRandomPlayerHistory() {
			levels = new List<AbstractLevel>();
			for (int i=0; i<100; i++) {
				AbstractLevel level = new AbstractLevel();
				level.RandomLevel(i);
				levels.Add(level);
			}
		}

	}
}
