/*
 * Turns the moving neuron through a right angle at one grid cell. The facing names the two open
 * sides (ne opens north and east). IsCrossable refuses entry through a closed side. Cross sends
 * the neuron out of the other open side by writing the new heading to the controller. Rotate steps
 * the facing a quarter turn and re-orients the model, and every instance records its grid position
 * in a list shared by all deflectors.
 */
using System.Collections.Generic;
using UnityEngine;
using Games.Synapse;
using UnityEngine.UI;

namespace Games.Synapse
{
    public class RotatingDeflector : Cell, ICrossable
    {
        /// <summary>
        /// Declared in clockwise order with int values 0 to 3, which Rotate's modular arithmetic
        /// relies on.
        /// </summary>
        public enum facingDirection
        {
            ne,
            se,
            sw,
            nw
        }

        public enum rotatingDirection
        {
            clockwise,
            anticlockwise
        }

        /// <summary>
        /// Rotate changes this, and UpdateModel must follow so the visible rotation matches.
        /// </summary>
        public facingDirection direction;
        public rotatingDirection rotation;

        /// <summary>
        /// Shared by every deflector and filled once per Init; List.Remove drops only the first
        /// equal entry, so two deflectors at one position leave one entry after either is
        /// destroyed.
        /// </summary>
        public static List<Vector2> positions = new List<Vector2>();
        controllerScript controller;
        gridScript grid;

        /// <summary>
        /// Must run before any other member, since controller, grid and obj are set only here.
        /// Cells are centred on the grid: with width 8, x 0 maps to -3.5 and x 7 to 3.5, with z
        /// fixed at 85.
        /// </summary>
        public void Init(Vector2 position, facingDirection newDirection, rotatingDirection newRotation, gridScript _grid, controllerScript _controller)
        {
            controller = _controller;
            grid = _grid;
            direction = newDirection;
            rotation = newRotation;
            obj = gameObject;
            obj.name = "RotatingDeflector";
            obj.transform.SetParent(controller.gameMasterParent.transform);
            obj.transform.position = new Vector3(position.x - grid.width / 2f + 0.5f, position.y - grid.height / 2f + 0.5f + controller.offsetY, 85);
            obj.isStatic = true;
            Texture2D texture = Resources.Load<Texture2D>("Games/Synapse/012-pipe");
            obj.GetComponent<Renderer>().material.mainTexture = texture;
            obj.GetComponent<Renderer>().material.SetFloat("_Mode", 2f);
            obj.GetComponent<Renderer>().UpdateGIMaterials();
            UpdateModel();

            this.position = position;

            positions.Add(position);
        }

        /// <summary>
        /// incomingDir is the direction of travel, so moving up enters through the south side; each
        /// test rejects the two facings with no opening on that side. Moving right enters from the
        /// west, which only nw and sw open, so ne and se return false.
        /// </summary>
        public override bool IsCrossable(Vector2 position, Vector2 incomingDir)
        {
            if (incomingDir == Vector2.up)
            {
                if (direction == facingDirection.ne || direction == facingDirection.nw)
                    return false;
            }
            if (incomingDir == -Vector2.up)
            {
                if (direction == facingDirection.se || direction == facingDirection.sw)
                    return false;
            }
            if (incomingDir == Vector2.right)
            {
                if (direction == facingDirection.ne || direction == facingDirection.se)
                    return false;
            }
            if (incomingDir == -Vector2.right)
            {
                if (direction == facingDirection.nw || direction == facingDirection.sw)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Relies on IsCrossable having passed: one entry direction is tested and any other falls
        /// to the else branch. Facing ne, moving down leaves right, and moving left leaves up.
        /// </summary>
        public override void Cross(Vector2 position, Vector2 incomingDir)
        {
            Vector2 outgoingDir = new Vector2();
            switch (direction)
            {
                case facingDirection.ne:
                    if (incomingDir == -Vector2.up)
                    {
                        outgoingDir = Vector2.right;
                    }
                    else
                    {
                        outgoingDir = Vector2.up;
                    }
                    break;
                case facingDirection.nw:
                    if (incomingDir == -Vector2.up)
                    {
                        outgoingDir = -Vector2.right;
                    }
                    else
                    {
                        outgoingDir = Vector2.up;
                    }
                    break;
                case facingDirection.se:
                    if (incomingDir == Vector2.up)
                    {
                        outgoingDir = Vector2.right;
                    }
                    else
                    {
                        outgoingDir = -Vector2.up;
                    }
                    break;
                case facingDirection.sw:
                    if (incomingDir == Vector2.up)
                    {
                        outgoingDir = -Vector2.right;
                    }
                    else
                    {
                        outgoingDir = -Vector2.up;
                    }
                    break;
                default:
                    break;
            }
            // The heading is handed to the controller rather than applied here.
            controller.neuronMovement = outgoingDir;
            controller.PlaySoundSwish();
        }

        public void Rotate()
        {
            if (rotation == rotatingDirection.clockwise)
            {
                direction = (facingDirection)(((int)direction + 1) % 4);
            }
            else
            {
                // Adding 3 modulo 4 steps back one without going negative, so ne (0) becomes nw
                // (3).
                direction = (facingDirection)(((int)direction + 3) % 4);
            }
            UpdateModel();
        }

        /// <summary>
        /// Returns false when Init never set the grid. Otherwise returns true if either open side
        /// points past the grid edge or into a cell whose IsCrossable refuses that outgoing
        /// direction. An empty neighbour counts as passable.
        /// </summary>
        public bool NeedToSkip()
        {
            bool isSkipped = false;

            if (grid == null)
            {
                return false;
            }

            if (direction == facingDirection.ne)
            {
                // Stepping up can only pass the upper bound: facing ne at y = height - 1, y + 1
                // equals height and the result is true.
                if ((position + Vector2.up).y >= grid.height)
                    isSkipped = true;
                else if (grid.getGridCell(position + Vector2.up) != null && !grid.getGridCell(position + Vector2.up).IsCrossable(position + Vector2.up, Vector2.up))
                    isSkipped = true;

                if ((position + Vector2.right).x >= grid.width)
                    isSkipped = true;
                else if (grid.getGridCell(position + Vector2.right) != null && !grid.getGridCell(position + Vector2.right).IsCrossable(position + Vector2.right, Vector2.right))
                    isSkipped = true;
            }
            else if (direction == facingDirection.se)
            {
                if ((position - Vector2.up).y < 0)
                    isSkipped = true;
                else if (grid.getGridCell(position - Vector2.up) != null && !grid.getGridCell(position - Vector2.up).IsCrossable(position - Vector2.up, -Vector2.up))
                    isSkipped = true;

                if ((position + Vector2.right).x >= grid.width)
                    isSkipped = true;
                else if (grid.getGridCell(position + Vector2.right) != null && !grid.getGridCell(position + Vector2.right).IsCrossable(position + Vector2.right, Vector2.right))
                    isSkipped = true;
            }
            else if (direction == facingDirection.nw)
            {
                if ((position + Vector2.up).y >= grid.height)
                    isSkipped = true;
                else if (grid.getGridCell(position + Vector2.up) != null && !grid.getGridCell(position + Vector2.up).IsCrossable(position + Vector2.up, Vector2.up))
                    isSkipped = true;

                if ((position - Vector2.right).x < 0)
                    isSkipped = true;
                else if (grid.getGridCell(position - Vector2.right) != null && !grid.getGridCell(position - Vector2.right).IsCrossable(position - Vector2.right, -Vector2.right))
                    isSkipped = true;
            }
            else if (direction == facingDirection.sw)
            {
                if ((position - Vector2.up).y < 0)
                    isSkipped = true;
                else if (grid.getGridCell(position - Vector2.up) != null && !grid.getGridCell(position - Vector2.up).IsCrossable(position - Vector2.up, -Vector2.up))
                    isSkipped = true;

                if ((position - Vector2.right).x < 0)
                    isSkipped = true;
                else if (grid.getGridCell(position - Vector2.right) != null && !grid.getGridCell(position - Vector2.right).IsCrossable(position - Vector2.right, -Vector2.right))
                    isSkipped = true;
            }

            return isSkipped;
        }

        /// <summary>
        /// Angles fall by 90 degrees per clockwise step of facing, so the unrotated model shows se.
        /// </summary>
        private void UpdateModel()
        {
            switch (direction)
            {
                case facingDirection.ne:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                case facingDirection.se:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                case facingDirection.sw:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 270);
                    break;
                case facingDirection.nw:
                    obj.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Object.Destroy removes the component only at the end of the frame, while the list entry
        /// is dropped at once.
        /// </summary>
        public override void Destroy()
        {
            Destroy(this);
            positions.Remove(position);
        }
    }
}
