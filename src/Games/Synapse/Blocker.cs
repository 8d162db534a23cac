/*
 * Turns a grid square into a wall: Init gives the square's object the block texture, parents it
 * under the controller's game parent and places it in the world, and IsCrossable refuses every
 * entry.
 */
using UnityEngine;
namespace Games.Synapse {
    public class Blocker : Cell {
        controllerScript controller;
        gridScript grid;

        public void Init(Vector2 position, gridScript _grid, controllerScript _controller) {
            controller = _controller;
            grid = _grid;
            obj = gameObject;
            obj.name = "Blocker";

            Material objMat = obj.GetComponent<Renderer>().material;
            Texture2D blockTexture = (Texture2D)Resources.Load("Games/Synapse/007-block");

            objMat.SetFloat("_Mode", 2);
            obj.GetComponent<Renderer>().UpdateGIMaterials();
            objMat.mainTexture = blockTexture;

            obj.transform.SetParent(controller.gameMasterParent.transform);
            // Centres the square on the grid, e.g. width 10 puts column 0 at x = -4.5 and column 9
            // at 4.5; z stays 85.
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y - grid.height / 2f + 0.5f + controller.offsetY, 85);
            obj.isStatic = true;

            this.position = position;


        }
        public override bool IsCrossable(Vector2 position, Vector2 incomingDir) { return false; }

        public override void Destroy() {
            Destroy(this);
        }


    }
}
