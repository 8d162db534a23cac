/*
 * Plain data holder for one level: grid size, difficulty and outline shape, with blocks_to_guess
 * and rotation_steps left for callers to set.
 */
namespace Games.BlockPairs
{
  public class BlockPairsLevel
  {
		public enum Shape
		{
			normal,
			z,
			upArrow,
			rightArrow,
			hexagon,
			rhombus
		}

		public int width;
		public int height;
		public int blocks_to_guess;
		public int[] rotation_steps;
		public int difficulty;
		public Shape shape;

    public BlockPairsLevel() {}

    public BlockPairsLevel(int width, int height, int difficulty, Shape shape)
		{
			this.width = width;
			this.height = height;
			this.difficulty = difficulty;
			this.shape = shape;
		}

    public override string ToString()
    {
      // Shows only the dimensions, e.g. "[BlockPairsLevel ] 4x3".
      return string.Format("[BlockPairsLevel ] " + width + "x" + height);
    }
  }
}
