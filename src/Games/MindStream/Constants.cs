/*
 * Holds shared values for difficulty grid indices, block types, scoring, timing, grid layout and
 * win/lose codes, plus a helper that fits a row of tiles into a given width.
 */
namespace Games.MindStream {
	
	public class Constants {

		public const int MIND_STREAM_DIFFICULTY_5X5 = 0;
		public const int MIND_STREAM_DIFFICULTY_6X6 = 1;
		public const int MIND_STREAM_DIFFICULTY_7X7 = 2;
		public const int MIND_STREAM_DIFFICULTY_8X8 = 3;
		public const int MIND_STREAM_DIFFICULTY_9X9 = 4;
		public const int MIND_STREAM_DIFFICULTY_12X12 = 5;

		// Block color and shape config
		public const int BLOCK_TYPE_CORRECT = 0;
		public const int BLOCK_TYPE_INCORRECT = 1;

		// Scoring System
		public const int LEVEL_TILE_SCORE = 10;					// Each tile gives you 10 points
		public const int LEVEL_ROTATION_STEP_MULTIPLIER = 3;	// At iterations of more than 3, adicional points
		public const int LEVEL_GRID_SCORE_MULTIPLIER = 1;

		// Timing Constants
		public const float DIFFICULTY_EASY_OPEN_TIME = 3.5f;
		public const float DIFFICULTY_MEDIUM_OPEN_TIME = 3.2f;
		public const float DIFFICULTY_HARD_OPEN_TIME = 3.0f;

		// Grid Specificy
		public const float GRID_TILE_SIZE = 0.8f;
		public const float GRID_TILE_OFFSET = 0f;
		public const float GRID_BACKGROUND_OFFSETS = 0.18f;
		public const int GRID_OFFSET = 2;
		public const float OFFSET_Y = 0.50f;

		// Status
		public const int STATUS_WIN = 0;
		public const int STATUS_LOOSE = 1;

		public const float DEGREE_TO_SECONDS = 180f;

		/// <summary>
		/// Subtracts the background margin from both sides and the gaps between tiles, then splits
		/// the rest evenly. For example, 5 meters and 5 tiles gives (5 - 0.36 - 4 * 0) / 5 = 0.928.
		/// A tile count of zero gives a non-finite size.
		/// </summary>
		public static float GetTileSizeByWidth(float meters, int tiles) {
			float line_length = (meters - (GRID_BACKGROUND_OFFSETS * 2)) - (tiles - 1) * GRID_TILE_OFFSET;
			return (line_length / tiles);
		}

	}
}
