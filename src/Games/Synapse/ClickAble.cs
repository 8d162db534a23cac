/*
 * Turns mouse input on one grid square into level edits. A left click places the cell type
 * selected on the camera's controller, first destroying whatever cell already sits there, and adds
 * the new component to the same object in grid.grid. Clicking again on an existing Deflector,
 * RotatingDeflector or Teleport changes it in place instead. Holding the right button removes the
 * square's cell. Deflector, RotatingDeflector, Teleport, start and end placements, and right-click
 * removal, then call controller.GridCheck.
 */
using UnityEngine;
namespace Games.Synapse {
    public class ClickAble : MonoBehaviour {
        /// <summary>
        /// Grid coordinates of this square; they are cast to int to index grid.grid.
        /// </summary>
        public Vector2 position;
        public controllerScript.CellType type;

        controllerScript controller;
        gridScript grid;

        /// <summary>
        /// Looks up the controller on the main camera and the grid on the object named Plane; the
        /// click handlers depend on both being found.
        /// </summary>
        void Start() {
            controller = Camera.main.GetComponent<controllerScript>();
            grid = GameObject.Find("Plane").GetComponent<gridScript>();




        }
        void OnMouseDown() {
            // Placement only happens while the left button is down; the selected type is read from
            // the main camera's controller at click time.
            if (Input.GetMouseButton(0)) {
                switch (Camera.main.GetComponent<controllerScript>().selectedCell) {
                    case controllerScript.CellType.Blocker:
                        // Clears the square's current cell before adding the new component to the
                        // same object.
                        if (grid.getGridCell(position) != null) {
                            grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                        }
                        grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<Blocker>().Init(position, grid, controller);
                        break;
                    case controllerScript.CellType.Key:
                        if (grid.getGridCell(position) != null) {
                            grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                        }
                        grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<Key>().Init(position, grid, controller);
                        break;
                    case controllerScript.CellType.Deflector:

                        // Clicking a square that already holds a Deflector turns it one step (ne,
                        // se, sw, nw, then back to ne); any other square gets a new Deflector
                        // facing ne.
                        if (grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>() is Deflector) {
                            Deflector myCell = (Deflector)grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>();
                            myCell.Rotate();
                        } else {

                            if (grid.getGridCell(position) != null) {
                                grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                            }
                            grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<Deflector>().Init(position, Deflector.facingDirection.ne, grid, controller);
                        }


                        controller.GridCheck();
                        break;
                    case controllerScript.CellType.RotatingDeflector:
                        RotatingDeflector rotatingDeflector;

                        // An existing RotatingDeflector is turned in place; otherwise a new one
                        // facing ne and turning clockwise is placed and fetched back so the Ctrl
                        // step below can act on it.
                        if (grid.grid[(int)position.x, (int)position.y].GetComponent<RotatingDeflector>() != null) {
                            rotatingDeflector = grid.grid[(int)position.x, (int)position.y].GetComponent<RotatingDeflector>();
                            rotatingDeflector.Rotate();
                        } else {

                            if (grid.getGridCell(position) != null) {
                                grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                            }
                            grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<RotatingDeflector>().Init(position, RotatingDeflector.facingDirection.ne, RotatingDeflector.rotatingDirection.clockwise, grid, controller);
                            rotatingDeflector = grid.grid[(int)position.x, (int)position.y].GetComponent<RotatingDeflector>();
                        }

                        // With left Ctrl held, (rotation + 1) % 2 swaps between the first two
                        // rotatingDirection values (0 to 1, 1 to 0) and the deflector is turned
                        // once more, also right after a fresh placement.
                        if (Input.GetKey(KeyCode.LeftControl)) {
                            rotatingDeflector.rotation = (RotatingDeflector.rotatingDirection)(((int)rotatingDeflector.rotation + 1) % 2);
                            rotatingDeflector.Rotate();
                        }


                        controller.GridCheck();
                        break;
                    case controllerScript.CellType.Teleport:

                        if (grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>() is Teleport) {
                            Teleport myCell = (Teleport)grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>();
                            // Repeated clicks cycle the colour index through four values, e.g. 3
                            // wraps to (3 + 1) % 4 = 0.
                            myCell.ChangeColor((Teleport.Colour)(((int)myCell.colour + 1) % 4));
                        } else {

                            if (grid.getGridCell(position) != null) {
                                grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                            }
                            // A new teleport starts green and receives this square's position for
                            // both of its position arguments.
                            grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<Teleport>().Init(position, position, Teleport.Colour.green, grid, controller);

                        }


                        controller.GridCheck();
                        break;
                    case controllerScript.CellType.StartPos:
                        // There is only one start; the previous one is removed before a new one is
                        // placed. (-1,-1) means no start is set.
                        if (grid.startPosition != new Vector2(-1, -1)) {
                            int x = (int)grid.startPosition.x;
                            int y = (int)grid.startPosition.y;
                            grid.grid[x, y].GetComponent<Cell>().Destroy();
                        }
                        if (grid.getGridCell(position) != null) {
                            grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                        }
                        // Recording startPosition lets the next start placement find and remove
                        // this one.
                        grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<StartPos>().Init(position, grid, controller);
                        grid.startPosition = position;

                        controller.GridCheck();
                        break;
                    case controllerScript.CellType.EndPos:
                        // Same single-instance rule for the end; EndPos.Destroy resets endPosition
                        // to (-1,-1).
                        if (grid.endPosition != new Vector2(-1, -1)) {
                            int x = (int)grid.endPosition.x;
                            int y = (int)grid.endPosition.y;
                            grid.grid[x, y].GetComponent<Cell>().Destroy();
                        }
                        if (grid.getGridCell(position) != null) {
                            grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                        }
                        // The end is always placed locked.
                        grid.grid[(int)position.x, (int)position.y].gameObject.AddComponent<EndPos>().Init(position, true, grid, controller);
                        grid.endPosition = position;

                        controller.GridCheck();
                        break;

                }
            }
        }
        /// <summary>
        /// Unity calls this every frame the pointer is over the square, so holding the right button
        /// while dragging clears each square passed over.
        /// </summary>
        void OnMouseOver() {

            if (Input.GetMouseButton(1)) {
                if (grid.getGridCell(position) != null) {
                    grid.grid[(int)position.x, (int)position.y].GetComponent<Cell>().Destroy();
                    controller.GridCheck();
                }
            }

        }
    }
}
