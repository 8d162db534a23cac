/*
 * Pairs a color with a shape; ToString gives the lowercase key, such as red_star, that GameBlock
 * uses to build texture paths.
 */
namespace Games.MindStream {
	[System.Serializable]
	public class ColorShapePair {
		public PositionColor color;
		public PositionShape shape;

		public ColorShapePair(PositionColor c, PositionShape s) {
			color = c;
			shape = s;
		}

		public override string ToString () {
			return this.color.ToString ().ToLower () + "_" + this.shape.ToString ().ToLower ();
		}

	}
}
