/*
 * Drives one flip tile of the grid game: a click or a call to Flip, FlipBack or ShowAnimation only
 * sets the rotation mode, and Update then turns the tile frame by frame until it is face up or
 * face down. Rotation advances only while the grid's manager is started and neither the manager
 * nor the grid is paused. A click also reports the tile's type to the owning grid through OpenTile
 * and locks the tile against further clicks. The shadow object is hidden while the tile turns and
 * re-shown when it settles: grey for face down or wrong tiles, translucent white for a face-up
 * correct tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Domain;

namespace Games.BrainBlocks
{
    public class GameBlock : MonoBehaviour
    {
        /// <summary>
        /// True while Update is still turning the tile; cleared when the rotation snaps to its end
        /// angle.
        /// </summary>
        bool isRotating;
        /// <summary>
        /// Holds ROTATE_FORWARD or ROTATE_BACKWARD; starts at 0, so the first click picks forward.
        /// </summary>
        int rotationType;
        const int ROTATE_FORWARD = 1;
        const int ROTATE_BACKWARD = 2;
        const int SPEED_FORWARD = 400;
        const int SPEED_BACK = 400;

        public int blockType = 0;
        public GameGrid myGrid = null;
        public bool flipped = false;
        public bool can_click = false;
        public int grid_x;
        public int grid_y;
        public int[] rotations;
        public int c_rotation;
        public int rotation_value;
        public float rotation_target;
        public Vector3 gridCenter;
        public GameObject shadow;

        Coroutine showAnimation;

        /// <summary>
        /// Places the shadow just below the tile at z 0, tints it dark grey and parents it to the
        /// grid, so it stays put when the tile turns.
        /// </summary>
        public void ResetShadow()
        {
            if (shadow)
            {
                Vector3 pos = transform.position;
                shadow.transform.position = new Vector3(pos.x, pos.y - Constants.GRID_TILE_OFFSET, 0);
                shadow.GetComponent<Renderer>().material.color = new Color(0.196079f, 0.196079f, 0.196079f, 1);
                if (myGrid)
                {
                    shadow.transform.parent = myGrid.transform;
                }
                shadow.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Same placement as ResetShadow, but at z -0.1 and in translucent white; shown only when a
        /// correct tile finishes turning face up.
        /// </summary>
        private void WhiteShadow()
        {
            if (shadow)
            {
                Vector3 pos = transform.position;
                shadow.transform.position = new Vector3(pos.x, pos.y - Constants.GRID_TILE_OFFSET, -0.1f);
                shadow.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.3f);
                if (myGrid)
                {
                    shadow.transform.parent = myGrid.transform;
                }
                shadow.gameObject.SetActive(true);
            }
        }


        void Update()
        {
            if (isRotating && myGrid.myGM.started && !myGrid.myGM.paused && !myGrid.paused)
            {
                switch (rotationType)
                {
                    case ROTATE_BACKWARD:
                        // Both directions turn by a positive angle, so a backward flip keeps
                        // spinning the same way until it comes round to the start.
                        transform.Rotate(transform.up, SPEED_BACK * Time.deltaTime);
                        // Stops once the quaternion's y component goes negative, then snaps to the
                        // identity rotation.
                        if (transform.rotation.y < 0)
                        {
                            isRotating = false;
                            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                            ResetShadow();
                        }
                        break;
                    case ROTATE_FORWARD:
                        transform.Rotate(transform.up, SPEED_FORWARD * Time.deltaTime);
                        // The quaternion y component is the sine of half the turned angle, so 0.99
                        // is reached at about 164 degrees; the next line snaps the tile to exactly
                        // 180.
                        if (transform.rotation.y >= 0.99000)
                        {
                            isRotating = false;
                            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                            if (blockType == Constants.BLOCK_TYPE_CORRECT)
                            {
                                WhiteShadow();
                            }
                            else
                            {
                                ResetShadow();
                            }
                        }
                        break;
                }
            }
        }

        void OnMouseDown()
        {
            // Clicks are ignored while the tile is locked, while either the game or the grid is
            // paused, and before the game starts.
            if (can_click == false || myGrid.myGM.paused ||
                 myGrid.paused || myGrid.myGM.started == false) { return; }

            if (!isRotating)
            {
                isRotating = true;
                // Alternates direction from the last turn: after a forward turn the next click
                // turns backward.
                if (rotationType == ROTATE_FORWARD)
                {
                    rotationType = ROTATE_BACKWARD;
                }
                else
                {
                    rotationType = ROTATE_FORWARD;
                }
                if (myGrid)
                {
                    myGrid.OpenTile(blockType);
                }
                flipped = true;
                // Locks the tile so a second click cannot report it to the grid again; the grid or
                // another caller must set can_click to allow clicks again.
                can_click = false;
            }
        }

        public void StartShowAnimation(float seconds)
        {
            showAnimation = StartCoroutine(ShowAnimation(seconds));

        }

        public IEnumerator ShowAnimation(float seconds)
        {
            isRotating = true;
            rotationType = ROTATE_FORWARD;
            yield return null;
        }

        /// <summary>
        /// Unlike a click, Flip and FlipBack neither notify the grid nor change can_click.
        /// </summary>
        public void Flip()
        {
            if (shadow)
            {
                shadow.gameObject.SetActive(false);
            }
            isRotating = true;
            rotationType = ROTATE_FORWARD;
            flipped = true;
        }

        public void FlipBack()
        {
            if (shadow)
            {
                shadow.gameObject.SetActive(false);
            }
            isRotating = true;
            rotationType = ROTATE_BACKWARD;
            flipped = false;
        }

        /// <summary>
        /// Stops any pending show coroutine and puts the tile face down at once, with no animation
        /// and the shadow hidden.
        /// </summary>
        public void Reset()
        {
            if (showAnimation != null) { this.StopCoroutine(showAnimation); }
            isRotating = false;
            flipped = false;
            transform.localEulerAngles = new Vector3(0, 0, 0);
            if (shadow)
            {
                shadow.gameObject.SetActive(false);
            }
        }

        public void SetActive(bool b)
        {
            gameObject.SetActive(b);
            if (shadow != null)
            {
                shadow.gameObject.SetActive(b);
            }
        }
    }
}
