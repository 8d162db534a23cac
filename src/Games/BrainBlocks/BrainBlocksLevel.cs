namespace Games.BrainBlocks
{
    /// <summary>
    /// Settings for one level: grid size, tile count to find, rotation choices and difficulty.
    /// </summary>
    public class BrainBlocksLevel
    {
        public int width;              /**< Width of the grid */
        public int height;             /**< Height of the grid */
        public int blocks_to_guess;    /**< Number of tiles to guess */
        public int[] rotation_steps;   /**< Possible rotations for each question */
        public int difficulty;         /**< Difficulty of the level */

        public BrainBlocksLevel() { }
        public BrainBlocksLevel(int width, int height, int blocks_to_guess, int[] rotation_steps, int difficulty)
        {

            this.width = width;
            this.height = height;
            this.blocks_to_guess = blocks_to_guess;
            this.rotation_steps = rotation_steps;
            this.difficulty = difficulty;
        }

        public override string ToString()
        {
            // Only size and tile count appear; rotations and difficulty are omitted.
            return string.Format(
                "[BrainBlocksLevel ] "
                + width
                + "x" + height
                + " ?=" + blocks_to_guess

            );
        }
    }

}
