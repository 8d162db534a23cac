namespace JungleFrenzy
{
    public class PickupData
    {
        /// <summary>
        /// Pickup types of a Collectable. Types 1 and 2 are the coins and 3 a life, which
        /// PlayerController scores; a treasure coin is scored when the chest releases it.
        /// </summary>
        public enum TYPE
        {
            TreasureCoin = 4
        }
    }
}
