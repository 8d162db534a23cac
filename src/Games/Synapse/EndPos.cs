/*
 * The level exit: it refuses entry while locked, Unlock switches its texture to an open door and
 * lets moves in, and crossing it stops the neuron and ends the game through the controller.
 */
using UnityEngine;
namespace Games.Synapse {
    public class EndPos : Cell, ICrossable {
        /// <summary>
        /// Set from Init and cleared only by Unlock; IsCrossable returns its inverse.
        /// </summary>
        bool locked;
        controllerScript controller;
        gridScript grid;

        public void Init(Vector2 position, bool newLocked, gridScript _grid, controllerScript _controller) {
            controller = _controller;
            grid = _grid;
            obj = gameObject;
            obj.name = "EndPos";

            Material objMat = obj.GetComponent<Renderer>().material;
            Texture2D doorTexture = (Texture2D)Resources.Load("Games/Synapse/011-door_closed");

            objMat.SetFloat("_Mode", 2);
            obj.GetComponent<Renderer>().UpdateGIMaterials();
            objMat.mainTexture = doorTexture;

            obj.transform.SetParent(controller.gameMasterParent.transform);
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y - grid.height / 2f + 0.5f+controller.offsetY, 85);
            obj.isStatic = true;

            this.position = position;
            locked = newLocked;
        }
        public override bool IsCrossable(Vector2 position, Vector2 incomingDir) {
            return !locked;
        }

        public override void Cross(Vector2 position, Vector2 incomingDir) {
            // Zeroing neuronMovement halts the neuron on this square before EndGame runs.
            controller.neuronMovement = Vector2.zero;
            controller.EndGame();

        }
        public void Unlock() {
            locked = false;

            Texture2D doorTexture = (Texture2D)Resources.Load("Games/Synapse/010-door_open");

            Material rendermat = obj.GetComponent<Renderer>().material;
            rendermat.mainTexture = doorTexture ;


        }

        /// <summary>
        /// Besides removing the component, marks the grid as having no end again, using the same
        /// (-1,-1) value ClickAble tests.
        /// </summary>
        public override void Destroy() {
            Destroy(this);
            grid.endPosition = new Vector2(-1, -1);
        }

    }
}
