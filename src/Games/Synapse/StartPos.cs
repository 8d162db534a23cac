/*
 * Marks the grid's start cell: the object is named, textured and placed only in editor mode, while
 * the position is always stored.
 */
using UnityEngine;
using Games.Synapse;
using UnityEngine.UI;

namespace Games.Synapse
{
    public class StartPos : Cell, ICrossable
    {
        controllerScript controller;
        gridScript grid;
        public void Init(Vector2 position, gridScript _grid, controllerScript _controller)
        {
            controller = _controller;
            grid = _grid;

            if(controller.editor)
            {
                obj = gameObject;
                obj.name = "StartPos";

                Material mat = obj.GetComponent<Renderer>().material;
                // Quarter-size scale with offset (0.75, 0.5) selects one tile of a 4 by 4 texture
                // atlas.
                mat.mainTextureScale = new Vector2(0.25f, 0.25f);
                mat.mainTextureOffset = new Vector2(0.75f, 0.5f);

                obj.transform.SetParent(controller.gameMasterParent.transform);
                obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y -  grid.height / 2f + 0.5f + controller.offsetY, 85);
                obj.isStatic = true;
            }
                
            this.position = position;
        }

        public override void Destroy()
        {
            if (obj != null)
            {
                Destroy(this);
            }
        
              // Runs even when obj was never set, resetting the grid's start to an off-grid value.
              grid.startPosition = new Vector2(-1, -1);
        }
    }
}
