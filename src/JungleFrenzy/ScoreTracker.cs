namespace JungleFrenzy
{
    public class ScoreTracker
    {
        /// <summary>
        /// Sources of points for GameManager.AddScore, which counts types 1 and 2 as coin pickups;
        /// distance points are counted as neither.
        /// </summary>
        public enum PointSource
        {
            Distance = 0
        }
    }
}
