namespace Games.BrainBlocks
{
    /**
*  A static class that offers a constant values referenced from the game
*
*/
    public class Constants
    {
        ///GAME DIFFICULTY
        public const int BRAIN_BLOCKS_DIFFICULTY_EASY = 0;
        /// <summary>
        /// These difficulty values pair with the OPEN_TIME constants below, where a higher
        /// difficulty shows tiles for a shorter time.
        /// </summary>
        public const int BRAIN_BLOCKS_DIFFICULTY_MEDIUM = 1;
        public const int BRAIN_BLOCKS_DIFFICULTY_HARD = 2;

        /* BRAIN BLOCK TYPE */
        public const int BLOCK_TYPE_CORRECT = 0;
        public const int BLOCK_TYPE_INCORRECT = 1;
        /// <summary>
        /// Score weights for correct tiles, rotation steps and grid size.
        /// </summary>
        public const int LEVEL_TILE_SCORE = 10; /**< Score given for every correct tile found **/
        public const int LEVEL_ROTATION_STEP_MULTIPLIER = 3; /**< Multiplier given for the total rotation steps **/
        public const int LEVEL_GRID_SCORE_MULTIPLIER = 1; /**< Multiplier given for the grid size */

        // How long should the squares be visible for examination
        public const float DIFFICULTY_EASY_OPEN_TIME = 1.75f;
        public const float DIFFICULTY_MEDIUM_OPEN_TIME = 1.6f;
        public const float DIFFICULTY_HARD_OPEN_TIME = 1.5f;
        // pixel scale

        public const float GRID_TILE_SIZE = 0.82f;
        public const float GRID_TILE_OFFSET = 0.05f;
        public const float GRID_OFFSET = 1f;
        public const float GRID_BORDER_OFFSET = 0.15f;

        /* GAME STATUS  */
        public const int STATUS_WIN = 0;
        public const int STATUS_LOOSE = 1;
        public const float DEGREE_TO_SECONDS = 180f;

        public const float GRID_TOP_BAR_HEIGHT = 0.5f;

    }
}
