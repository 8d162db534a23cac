/*
 * Builds the hex tile grid from a level string. Rows are split on '-', cells on ',', and each cell
 * on '_' into a type number and a second field. SetNewLevel stores the string, destroys the
 * previous tiles, then calls CreateLevel. CreateLevel sizes the hexes from the row count, and
 * CreateLevelObjects instantiates the tiles under hexParent and records each one in the shared
 * GameManager.levelObjects grid, indexed [row][column].
 */
using System.Collections.Generic;
using UnityEngine;

namespace HexConnect
{
    public class GenerateLevel : MonoBehaviour
    {
        /// <summary>
        /// Not read here; the tiles are parented to hexParent instead.
        /// </summary>
        public GameObject localCanvas = null;
        public GameObject hexParent = null;
        public GameObject hexPrefab = null;

        /// <summary>
        /// False while CreateLevelObjects is placing tiles, and true once the whole grid is built
        /// and the parent has been repositioned.
        /// </summary>
        public bool levelInit = false;

        List<string> rows = null;
        string currentLevel = string.Empty;

        /// <summary>
        /// Replaced in Start, so these initial values never reach the layout.
        /// </summary>
        float startHexWidth = 101.75f;
        float startHexHeight = 88.6875f;

        float hexWidth = 0.0f;
        float hexHeight = 0.0f;
        float midRowWidthOffset = 0.0f;
        float midRowHeightOffset = 0.0f;

        /// <summary>
        /// Scales the base hex size by the screen aspect ratio. For example, at 16:9 the width is
        /// 56 × 1.78 ≈ 99.6 and the height is 49 × 1.78 ≈ 87.1. Columns overlap by a quarter of the
        /// width, so each column steps three quarters of a width, and odd columns shift by half a
        /// height.
        /// </summary>
        void Start()
        {
            float textureScale = (float)Screen.width / Screen.height;

            float w = 56 * textureScale;
            float h = 49 * textureScale;

            startHexWidth = w;
            startHexHeight = h;

            hexWidth = startHexWidth;
            hexHeight = startHexHeight;

            midRowWidthOffset = startHexWidth * 0.75f;
            midRowHeightOffset = startHexHeight * 0.5f;
        }

        public void CreateLevel()
        {
            // Resets the move counter. The grid list is created on first use and reused
            // afterwards.
            GameManager.numberOfMoves = 0;
            if (GameManager.levelObjects == null)
            {
                GameManager.levelObjects = new List<List<GameObject>>();
            }

            rows = new List<string>();

            string[] rowSplit = currentLevel.Split(new char[] { '-' },
                System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < rowSplit.Length; i++)
            {
                rows.Add(rowSplit[i]);
            }

            // The column count is taken from the first row only and is used only to centre the
            // grid horizontally.
            float numOfColumns = rowSplit[0].Split(new char[] { ',' },
                System.StringSplitOptions.RemoveEmptyEntries).Length;
            float numOfRows = rowSplit.Length;

            // Hex size depends on the row count alone. Four rows keep the base size, two rows
            // double it, and eight rows halve it.
            float maxVal = numOfRows;

            hexWidth = startHexWidth * 4 / maxVal;
            hexHeight = startHexHeight * 4 / maxVal;

            midRowWidthOffset = hexWidth * 0.75f;
            midRowHeightOffset = hexHeight * 0.5f;

            CreateLevelObjects(maxVal, numOfColumns, numOfRows);
        }

        /// <summary>
        /// Returns hexPrefab for every type; the type argument is ignored.
        /// </summary>
        GameObject GetTypePrefab(int type)
        {
            return hexPrefab;
        }

        /// <summary>
        /// Tile i, j is stored at levelObjects[i][j], and a new row list is appended for each row,
        /// so the grid must start empty. SetNewLevel ensures this by destroying the old tiles
        /// first.
        /// </summary>
        void CreateLevelObjects(float maxVal, float numOfColumns, float numOfRows)
        {
            levelInit = false;

            // The parent is reset to the origin so that tiles are placed relative to a known
            // position before it is moved again at the end.
            hexParent.GetComponent<RectTransform>().localPosition = Vector3.zero;

            // Centres the columns on x = 0. With 5 columns, the first tile sits 1.5 hex widths
            // left of centre.
            float currentPosX = midRowWidthOffset * ((numOfColumns - 1) * -0.5f);
            float currentPosY = 5f * numOfRows + (midRowHeightOffset * ((numOfRows - 1) * 0.5f));

            float startPosX = currentPosX;
            float startPosY = currentPosY;

            for (int i = 0; i < rows.Count; i++)
            {
                GameManager.levelObjects.Add(new List<GameObject>());

                currentPosX = startPosX;

                string[] rowSplit = rows[i].Split(new char[] { ',' },
                    System.StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < rowSplit.Length; j++)
                {
                    // A null placeholder goes in first, so a type-0 cell, or a cell whose
                    // processing throws before it is stored, leaves a null gap at its column
                    // index.
                    GameManager.levelObjects[i].Add(null);

                    string[] rowSplitSplit = rowSplit[j].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        // Type 0 means no tile.
                        if (System.Int32.Parse(rowSplitSplit[0]) != 0)
                        {
                            GameObject type = GetTypePrefab(System.Int32.Parse(rowSplitSplit[0]));
                            GameObject currentTile = null;

                            // Odd columns are raised to produce the staggered hex layout. With one
                            // or two rows the raise is reduced (half, or divided by 1.25),
                            // matching the smaller column step used below.
                            if (j % 2 == 1)
                            {
                                if (maxVal == 1)
                                {
                                    currentTile = Instantiate(type, new Vector3(currentPosX,
                                       currentPosY + midRowHeightOffset / (2 / 1), 0), Quaternion.identity, hexParent.transform);
                                }
                                else if (maxVal == 2)
                                {
                                    currentTile = Instantiate(type, new Vector3(currentPosX,
                                       currentPosY + midRowHeightOffset / 1.25f, 0), Quaternion.identity, hexParent.transform);
                                }
                                else
                                {
                                    currentTile = Instantiate(type, new Vector3(currentPosX,
                                       currentPosY + midRowHeightOffset, 0), Quaternion.identity, hexParent.transform);
                                }
                            }
                            else
                            {
                                currentTile = Instantiate(type, new Vector3(currentPosX,
                                   currentPosY, 0), Quaternion.identity, hexParent.transform);
                            }

                            if (currentTile != null)
                                currentTile.name = "HexConnect: " + j + ", " + i;

                            // Forces local z to 0 so that every tile sits flat in the parent's
                            // plane.
                            Vector3 localPos = currentTile.transform.localPosition;
                            localPos.z = 0;
                            currentTile.transform.localPosition = localPos;

                            // The tile scale is inversely proportional to the row count. One row
                            // gives 3 / 1 / 2 = 1.5, two rows give 1.5 / 1.25 = 1.2, and four rows
                            // give 0.75.
                            float scale = 3 * (1 / maxVal);

                            if (maxVal == 1)
                            {
                                scale /= 2;
                            }
                            else if (maxVal == 2)
                            {
                                scale /= 1.25f;
                            }

                            currentTile.transform.localScale = new Vector3(scale, scale, 1);
                            if (currentTile.GetComponent<ProcessHex>() != null)
                                currentTile.GetComponent<ProcessHex>().Init(System.Int32.Parse(rowSplitSplit[0]), j % 2 == 1, j, i, rowSplitSplit[1]);

                            try
                            {
                                GameManager.levelObjects[i][j] = currentTile;
                            }
                            catch
                            {
                                Debug.LogWarning("Error: " + j + ", " + i);
                            }
                        }
                    }
                    catch
                    {
                        Debug.LogWarning("ParseError: " + rowSplitSplit[0]);
                    }

                    // The column advance runs even when a cell is empty or fails to parse, so
                    // later tiles keep their positions.
                    if (maxVal == 1)
                    {
                        currentPosX += midRowWidthOffset / (2 / 1);
                    }
                    else if (maxVal == 2)
                    {
                        currentPosX += midRowWidthOffset / 1.25f;
                    }
                    else
                    {
                        currentPosX += midRowWidthOffset;
                    }
                }

                if (maxVal == 1)
                {
                    currentPosY -= hexHeight / (2 / 1);
                }
                else if (maxVal == 2)
                {
                    currentPosY -= hexHeight / 1.25f;
                }
                else
                {
                    currentPosY -= hexHeight;
                }
            }

            // After all tiles are placed, the parent is moved to a fixed offset that depends only
            // on the row count.
            if (numOfRows == 2)
            {
                currentPosY = -25;
            }
            else if (numOfRows == 3)
            {
                currentPosY = 0;
            }
            else
            {
                currentPosY = 10;
            }

            currentPosX = 18;

            hexParent.GetComponent<RectTransform>().localPosition = new Vector3(currentPosX, currentPosY, 0);

            levelInit = true;
        }

        /// <summary>
        /// Walks both levels backwards so that RemoveAt does not shift entries that are still to be
        /// visited. This leaves levelObjects empty but still allocated.
        /// </summary>
        public void DestroyLevelObjects()
        {
            if (GameManager.levelObjects != null)
            {
                for (int i = GameManager.levelObjects.Count - 1; i >= 0; i--)
                {
                    for (int j = GameManager.levelObjects[i].Count - 1; j >= 0; j--)
                    {
                        Destroy(GameManager.levelObjects[i][j]);
                        GameManager.levelObjects[i].RemoveAt(j);
                    }

                    GameManager.levelObjects.RemoveAt(i);
                }
            }
        }

        public void SetNewLevel(string level)
        {
            currentLevel = level;
            DestroyLevelObjects();
            CreateLevel();
        }
    }
}
