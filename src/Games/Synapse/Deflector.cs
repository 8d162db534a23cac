/*
 * A corner cell that turns the moving neuron by 90 degrees. The facing value names the two open
 * sides: IsCrossable admits only moves that enter through one of them, and Cross writes the
 * outgoing direction, out through the other open side, into controller.neuronMovement. Rotate
 * steps the facing clockwise through the enum and UpdateModel keeps the object's z rotation in
 * step with it. NeedToSkip reports whether either open side runs into the grid edge or into a
 * neighbour that refuses the move.
 */
using UnityEngine;
namespace Games.Synapse {
    public class Deflector : Cell, ICrossable {
        /// <summary>
        /// Which two sides are open, e.g. ne means entries from the north and east.
        /// </summary>
        public facingDirection direction;

        controllerScript controller;
        gridScript grid;
        public void Init(Vector2 position, facingDirection newDirection, gridScript _grid, controllerScript _controller) {
            controller = _controller;
            grid = _grid;

            direction = newDirection;
            obj = gameObject;
            obj.name = "Deflector";

            obj.transform.SetParent(controller.gameMasterParent.transform);
            // Same centring as the other cells: x - width/2 + 0.5 puts column 0 of a width-8 grid
            // at -3.5.
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y - grid.height / 2f + 0.5f + controller.offsetY, 85);
            obj.isStatic = true;

            Texture2D deflectorTexture = (Texture2D)Resources.Load("Games/Synapse/012-pipe");
            obj.GetComponent<Renderer>().material.mainTexture = deflectorTexture;
            obj.GetComponent<Renderer>().material.SetFloat("_Mode", 2);

            // UpdateModel reads obj, so it runs after obj is assigned above.
            UpdateModel();

            // NeedToSkip measures neighbours from this stored position.
            this.position = position;
        }
        /// <summary>
        /// incomingDir is the direction of travel, so moving up means entering through the south
        /// side. A move is refused when it would enter through a closed side, e.g. facing ne
        /// refuses moves up (south side) and right (west side). Any other vector, including zero,
        /// is allowed.
        /// </summary>
        public override bool IsCrossable(Vector2 position, Vector2 incomingDir) {
            if (incomingDir == Vector2.up) {
                if (direction == facingDirection.ne || direction == facingDirection.nw) {
                    return false;
                }
            }

            if (incomingDir == -Vector2.up) {
                if (direction == facingDirection.se || direction == facingDirection.sw) {
                    return false;
                }
            }

            if (incomingDir == Vector2.right) {
                if (direction == facingDirection.ne || direction == facingDirection.se) {
                    return false;
                }
            }
            if (incomingDir == -Vector2.right) {
                if (direction == facingDirection.nw || direction == facingDirection.sw) {
                    return false;
                }
            }

            return true;

        }
        /// <summary>
        /// Sends the move out through the other open side. For ne, a move down (entering from the
        /// north) leaves right, and anything else, normally a move left, leaves up; the other
        /// facings mirror this.
        /// </summary>
        public override void Cross(Vector2 position, Vector2 incomingDir) {
            Vector2 retVec;
            retVec = new Vector2();
            switch (direction) {
                case facingDirection.ne:
                    if (incomingDir == -Vector2.up) {
                        retVec = Vector2.right;
                    } else {
                        retVec = Vector2.up;
                    }

                    break;

                case facingDirection.nw:
                    if (incomingDir == -Vector2.up) {
                        retVec = -Vector2.right;
                    } else {
                        retVec = Vector2.up;
                    }
                    break;


                case facingDirection.se:
                    if (incomingDir == Vector2.up) {
                        retVec = Vector2.right;
                    } else {
                        retVec = -Vector2.up;
                    }

                    break;

                case facingDirection.sw:
                    if (incomingDir == Vector2.up) {
                        retVec = -Vector2.right;
                    } else {
                        retVec = -Vector2.up;
                    }

                    break;
                default:

                    break;
            }

            // The controller's movement vector is overwritten here; the default branch would leave
            // it zero.
            controller.neuronMovement = retVec;
            controller.PlaySoundSwish();
        }


        public override void Destroy() {
            Destroy(this);
        }

        /// <summary>
        /// Advances one quarter turn and wraps, e.g. nw (3) goes to (3 + 1) % 4 = 0, ne.
        /// </summary>
        public void Rotate() {
            direction = (facingDirection)(((int)direction + 1) % 4);
            UpdateModel();
        }


        /// <summary>
        /// True when either open side is blocked, meaning outside the grid or held by a cell whose
        /// IsCrossable refuses a move heading that way; empty neighbours count as open. Checks
        /// accumulate, so one blocked side is enough.
        /// </summary>
        public bool NeedToSkip() {
            bool retValue = false;
            //If direction is ne
            if (direction == facingDirection.ne) {
                // Example: a ne deflector at y = height - 1 has its north neighbour at y = height,
                // off the grid, so the result is true even if the east side is open.
                if ((position + Vector2.up).y >= grid.height) {//If right or top is wall
                    retValue = true;
                } else if (grid.getGridCell(position + Vector2.up) != null && !(grid.getGridCell(position + Vector2.up).IsCrossable(position + Vector2.up, Vector2.up))) {
                    retValue = true;
                }
                if ((position + Vector2.right).x >= grid.width) {//If right or top is wall
                    retValue = true;
                } else if (grid.getGridCell(position + Vector2.right) != null && !(grid.getGridCell(position + Vector2.right).IsCrossable(position + Vector2.right, Vector2.right))) {
                    retValue = true;
                }


            }

            //If direction is se
            if (direction == facingDirection.se) {
                // Low sides test for coordinates below 0, high sides for coordinates reaching
                // width or height.
                if ((position - Vector2.up).y < 0) {//If right or bottom is wall
                    retValue = true;
                } else if (grid.getGridCell(position - Vector2.up) != null && !(grid.getGridCell(position - Vector2.up).IsCrossable(position - Vector2.up, -Vector2.up))) {
                    retValue = true;
                }
                if ((position + Vector2.right).x >= grid.width) {//If right or bottom is wall
                    retValue = true;
                } else if (grid.getGridCell(position + Vector2.right) != null && !(grid.getGridCell(position + Vector2.right).IsCrossable(position + Vector2.right, Vector2.right))) {
                    retValue = true;
                }

            }

            //If direction is nw
            if (direction == facingDirection.nw) {
                if ((position + Vector2.up).y >= grid.height) {//If up or left is wall
                    retValue = true;
                } else if (grid.getGridCell(position + Vector2.up) != null && !(grid.getGridCell(position + Vector2.up).IsCrossable(position + Vector2.up, Vector2.up))) {
                    retValue = true;
                }
                if ((position - Vector2.right).x < 0) {//If up or left is wall
                    retValue = true;
                } else if (grid.getGridCell(position - Vector2.right) != null && !(grid.getGridCell(position - Vector2.right).IsCrossable(position - Vector2.right, -Vector2.right))) {
                    retValue = true;
                }

            }

            //If direction is sw
            if (direction == facingDirection.sw) {
                if ((position - Vector2.up).y < 0) {//If down or left is wall
                    retValue = true;
                } else if (grid.getGridCell(position - Vector2.up) != null && !(grid.getGridCell(position - Vector2.up).IsCrossable(position - Vector2.up, -Vector2.up))) {
                    retValue = true;
                }
                if ((position - Vector2.right).x < 0) {//If down or left is wall
                    retValue = true;
                } else if (grid.getGridCell(position - Vector2.right) != null && !(grid.getGridCell(position - Vector2.right).IsCrossable(position - Vector2.right, -Vector2.right))) {
                    retValue = true;
                }

            }
            return retValue;
        }

        /// <summary>
        /// Each facing maps to a fixed z angle: se 0, ne 90, nw 180, sw 270, so every Rotate step
        /// lowers the angle by 90 degrees modulo 360.
        /// </summary>
        void UpdateModel() {
            switch (direction) {
                case facingDirection.sw:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 270);


                    break;

                case facingDirection.nw:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 180);

                    break;
                case facingDirection.se:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 0);

                    break;
                case facingDirection.ne:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 90);


                    break;
            }
        }

        /// <summary>
        /// Declared order ne, se, sw, nw is clockwise, which Rotate relies on through its integer
        /// arithmetic.
        /// </summary>
        public enum facingDirection { ne, se, sw, nw }

    }
}
