/*
 * Fixed tuning values for the pairs game: difficulty codes, scoring, per-difficulty open times,
 * grid layout spacing and win or lose status codes.
 */
namespace Games.BlockPairs {

	public class Constants
	{
		// Internal constants
		public const float GAUGE_HEIGHT = 5.0f;
		public const float UI_OFFSET = 0.1f;

		/// <summary>
		/// Difficulty codes run 0 to 2, from easiest to hardest.
		/// </summary>
		public const int BLOCK_PAIRS_DIFFICULTY_EASY = 0;
		public const int BLOCK_PAIRS_DIFFICULTY_MEDIUM = 1;
		public const int BLOCK_PAIRS_DIFFICULTY_HARD = 2;

		public const int LEVEL_TILE_SCORE = 10;
		public const int LEVEL_ROTATION_STEP_MULTIPLIER = 3;
		public const int LEVEL_GRID_SCORE_MULTIPLIER = 1;

		/// <summary>
		/// Open time shrinks as difficulty rises, from 3.5 to 3.0 seconds.
		/// </summary>
		public const float DIFFICULTY_EASY_OPEN_TIME = 3.5f;
		public const float DIFFICULTY_MEDIUM_OPEN_TIME = 3.2f;
		public const float DIFFICULTY_HARD_OPEN_TIME = 3.0f;

		public const float GRID_TILE_SIZE = 1.0f;
		public const float GRID_TILE_OFFSET = 0.2f;
		public const float GRID_OFFSET = -0.5f;
		public const float GRID_BORDER_OFFSET = 0.6f;

		public const int STATUS_WIN = 0;
		public const int STATUS_LOOSE = 1;

		public const float MIN_BLOCK_MATCH_TIME = 2.6f;

  }
}
