/*
 * Base for grid squares: by default any move may enter, and crossing, picking up and destroying do
 * nothing until a subclass overrides them.
 */
using UnityEngine;
namespace Games.Synapse {
    public class Cell : MonoBehaviour {
        public GameObject obj;
        public Vector2 position;
        public virtual bool IsCrossable(Vector2 position, Vector2 incomingDir) { return true; }
        public virtual void Cross(Vector2 position, Vector2 incomingDir) { }
        public virtual void PickUp(Vector2 position, Vector2 incomingDir) { }
        public virtual void Destroy() { }
    }
}
