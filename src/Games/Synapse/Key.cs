/*
 * A collectable gem tracked by a static count of keys still on the board: Init raises it, and
 * PickUp or Destroy lowers it once per key. When a pickup brings the count to zero, the
 * controller's CollectedAllKeys runs.
 */
using UnityEngine;
namespace Games.Synapse {
    public class Key : Cell, ICrossable, IPickable
    {
        public static int numberOfKeys=0;
        public static int numberOfKeysCollected;
        /// <summary>
        /// Set by PickUp so a later Destroy does not lower the count a second time.
        /// </summary>
        bool hasMyKeyBeenRemoved=false;

        controllerScript controller;
        gridScript grid;

        public void Init(Vector2 position, gridScript _grid, controllerScript _controller)
        {
            controller = _controller;
            grid = _grid;
            numberOfKeys++;
            obj = gameObject;
            obj.name = "Key";

            Material objMat = obj.GetComponent<Renderer>().material;
            Texture2D gemTexture = (Texture2D)Resources.Load("Games/Synapse/009-gem_collectable");

            objMat.mainTexture = gemTexture;
            objMat.SetFloat("_Mode", 2);
            obj.GetComponent<Renderer>().UpdateGIMaterials();

            obj.transform.SetParent(controller.gameMasterParent.transform);
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y - grid.height / 2f+ 0.5f+controller.offsetY, 85);
            this.position = position;
        }

         public override void PickUp(Vector2 position, Vector2 incomingDir)
        {
            numberOfKeys--;
            hasMyKeyBeenRemoved = true;
            Destroy(obj);
            // Only a pickup triggers this; erasing the last key through Destroy lowers the count
            // without calling CollectedAllKeys.
            if (numberOfKeys == 0) {
                controller.CollectedAllKeys();
            }
            grid.grid[(int)position.x, (int)position.y] = null;
            // Post-increment passes the previous total, so the first pickup plays with 0.
            controller.PlaySoundPickup(numberOfKeysCollected++);
        }
        public override void Destroy()
        {
            Destroy(this);
            if (!hasMyKeyBeenRemoved)
            {
                numberOfKeys--;
            }
        }
    }
}
