/*
 * A hex tile of a grid puzzle that tracks which of its six edges (0 to 5, clockwise) carry an
 * output, and whether every output meets a matching neighbour. Init turns the type number into an
 * edge list and a texture path, loads the sprites, and replays the starting rotation as edge
 * shifts. Neighbours are read from GameManager.levelObjects[yPos][xPos], with side offsets that
 * depend on isRaised. OnRotate shifts the edges and refreshes this tile and its six neighbours.
 * ShowPowered swaps the tint and Light sprites and stores the flag that IsPowered returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HexConnect;

public class ProcessHex : MonoBehaviour
{
    /// <summary>
    /// Column (xPos) and row (yPos) of this tile, read as levelObjects[yPos][xPos]; both are -1
    /// until Init sets them.
    /// </summary>
    public int xPos = -1, yPos = -1;

    /// <summary>
    /// Recomputed by UpdateAllConnected: true when every entry in outputEdge faces a neighbour that
    /// outputs back on the opposite edge.
    /// </summary>
    public bool allConnected = false;

    public bool powerSource = false;

    /// <summary>
    /// Type number; NumberOfEdges and GetHexStringEnd map 1 to 32 to an edge count, a texture
    /// suffix and the output edges.
    /// </summary>
    public int hexType;

    /// <summary>
    /// Current output edges, 0 to 5 clockwise. Init seeds edge 3, GetHexStringEnd appends the rest,
    /// and each rotation shifts every entry by one with wrap-around.
    /// </summary>
    public List<int> outputEdge;
    /// <summary>
    /// Decides which rows the four side neighbours sit in; see ConnectedNeighbor.
    /// </summary>
    bool isRaised = false;

    /// <summary>
    /// Last value given to ShowPowered, returned by IsPowered.
    /// </summary>
    bool hasPower = false;

    /// <summary>
    /// Topper sprites built by ProcessTopper for Power and Light tiles; only Light tiles fill
    /// poweredTopper and unpoweredTopper, which ShowPowered swaps.
    /// </summary>
    Sprite poweredTopperBackground;
    Sprite unpoweredTopperBackground;
    Sprite poweredTopper;
    Sprite unpoweredTopper;

    /// <summary>
    /// Must run before any other method touches outputEdge, which it creates. Edge 3 is added
    /// before GetTexturePath because that call appends the remaining edges as a side effect, and
    /// the rotation is applied only after the edge list is complete. _rotation is parsed with
    /// float.Parse, so text that is not a number throws.
    /// </summary>
    public void Init(int _hexType, bool _isRaised, int _xPos, int _yPos, string _rotation)
    {
        outputEdge = new List<int>();
        hexType = _hexType;
        isRaised = _isRaised;
        xPos = _xPos;
        yPos = _yPos;

        outputEdge.Add(3);

        if (hexType == 1)
        {
            powerSource = true;
        }

        string name = GetTexturePath(hexType);

        Texture2D tex = (Texture2D)Resources.LoadAsync(name).asset;
        // Child 0 holds the tile's main image; the sprite spans the whole texture with its pivot
        // at the centre.
        transform.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        float rot = float.Parse(_rotation);

        // Sets only the displayed angle; SnapRotation leaves outputEdge alone, so the loop below
        // brings the edges in line.
        GetComponent<RotateHex>().SnapRotation(rot);

        // Each 60-degree step is one OnRotate(1), which lowers every edge index by one. For "120",
        // rotCount is 2 and the seeded edge 3 ends as 1; "90" truncates to 1 step; zero or a
        // negative angle skips the loop.
        int rotCount = (int)(rot / RotateHex.rotAngle);
        if (rotCount > 0)
        {
            for(int i = 0; i < rotCount; i++)
            {
                OnRotate();
            }
        }
        else
        {
            // With no shift, only this tile's flag is computed; the neighbours are not refreshed
            // as OnRotate would do.
            UpdateAllConnected();
        }

        ProcessTopper();
    }

    /// <summary>
    /// Only Power and Light tiles show child 1, the topper, and both get the two background sprites
    /// built. A Power tile gets the battery icon on the powered background and keeps it; a Light
    /// tile caches its on and off icons and starts with the off icon. Every other type hides child
    /// 1.
    /// </summary>
    public void ProcessTopper()
    {
        if(hexType == (int)HexConnectGameSettings.HexType.Power || hexType == (int)HexConnectGameSettings.HexType.Light)
        {
            string path = "Games/HexConnect/TopperBackground";

            Texture2D tex = (Texture2D)Resources.LoadAsync(path + "Powered").asset;
            Texture2D tex1 = (Texture2D)Resources.LoadAsync(path + "Unpowered").asset;
            poweredTopperBackground = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            unpoweredTopperBackground = Sprite.Create(tex1, new Rect(0.0f, 0.0f, tex1.width, tex1.height), new Vector2(0.5f, 0.5f));

            if (hexType == (int)HexConnectGameSettings.HexType.Power)
            {
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(1).GetComponent<Image>().sprite = poweredTopperBackground;

                string subPath = "Games/HexConnect/battery";

                Texture2D tex2 = (Texture2D)Resources.LoadAsync(subPath).asset;
                transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = Sprite.Create(tex2, new Rect(0.0f, 0.0f, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
            }
            else if(hexType == (int)HexConnectGameSettings.HexType.Light)
            {
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(1).GetComponent<Image>().sprite = poweredTopperBackground;

                string subPath = "Games/HexConnect/light";

                Texture2D tex2 = (Texture2D)Resources.LoadAsync(subPath + "Off").asset;
                unpoweredTopper = Sprite.Create(tex2, new Rect(0.0f, 0.0f, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));

                tex2 = (Texture2D)Resources.LoadAsync(subPath + "On").asset;
                poweredTopper = Sprite.Create(tex2, new Rect(0.0f, 0.0f, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));


                transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = unpoweredTopper;
            }
        }
        else
        {
            transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the resource path from the edge-count word plus the GetHexStringEnd suffix. Type 9
    /// has 3 edges, giving "Double" plus "CL_S", so the path ends in HexDoubleCL_S. Because
    /// GetHexStringEnd appends to outputEdge, each call adds edges again; Init calls it once.
    /// </summary>
    string GetTexturePath(int _hexType)
    {
        string tex_path = "Games/HexConnect/HexagonDirections/Hex";

        // number of output edges

        switch (NumberOfEdges(_hexType))
        {
            // The count includes the seeded edge 3, so one edge maps to None and six to Full.
            case 1:
                {
                    tex_path += "None";
                    break;
                }
            case 2:
                {
                    tex_path += "Single";
                    break;
                }
            case 3:
                {
                    tex_path += "Double";
                    break;
                }
            case 4:
                {
                    tex_path += "Triple";
                    break;
                }
            case 5:
                {
                    tex_path += "Quad";
                    break;
                }
            case 6:
                {
                    tex_path += "Full";
                    break;
                }
        }

        tex_path += GetHexStringEnd(_hexType);

        return tex_path;
    }

    /// <summary>
    /// Returns the texture suffix for a type and appends that type's extra output edges to
    /// outputEdge. The codes map CL to 4, FL to 5, S to 0, FR to 1 and CR to 2. Types 1 and 2 add
    /// none, 3 to 7 add one, 8 to 17 two, 18 to 27 three, 28 to 31 four, and 32 adds all five with
    /// an empty suffix; any other type adds nothing and returns an empty string.
    /// </summary>
    string GetHexStringEnd(int _hexType)
    {
        string _str = string.Empty;

        switch (_hexType)
        {
            case 1:
                {
                    break;
                }
            case 2:
                {
                    break;
                }
            case 3:
                {
                    _str = "CL";
                    outputEdge.Add(4);
                    break;
                }
            case 4:
                {
                    _str = "FL";
                    outputEdge.Add(5);
                    break;
                }
            case 5:
                {
                    _str = "S";
                    outputEdge.Add(0);
                    break;
                }
            case 6:
                {
                    _str = "FR";
                    outputEdge.Add(1);
                    break;
                }
            case 7:
                {
                    _str = "CR";
                    outputEdge.Add(2);
                    break;
                }
            case 8:
                {
                    _str = "CL_FL";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    break;
                }
            case 9:
                {
                    _str = "CL_S";
                    outputEdge.Add(4);
                    outputEdge.Add(0);
                    break;
                }
            case 10:
                {
                    _str = "CL_FR";
                    outputEdge.Add(4);
                    outputEdge.Add(1);
                    break;
                }
            case 11:
                {
                    _str = "CL_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(2);
                    break;
                }
            case 12:
                {
                    _str = "FL_S";
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    break;
                }
            case 13:
                {
                    _str = "FL_FR";
                    outputEdge.Add(5);
                    outputEdge.Add(1);
                    break;
                }
            case 14:
                {
                    _str = "FL_CR";
                    outputEdge.Add(5);
                    outputEdge.Add(2);
                    break;
                }
            case 15:
                {
                    _str = "S_FR";
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    break;
                }
            case 16:
                {
                    _str = "S_CR";
                    outputEdge.Add(0);
                    outputEdge.Add(2);
                    break;
                }
            case 17:
                {
                    _str = "FR_CR";
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 18:
                {
                    _str = "CL_FL_S";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    break;
                }
            case 19:
                {
                    _str = "CL_FL_FR";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(1);
                    break;
                }
            case 20:
                {
                    _str = "CL_FL_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(2);
                    break;
                }
            case 21:
                {
                    _str = "CL_S_FR";
                    outputEdge.Add(4);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    break;
                }
            case 22:
                {
                    _str = "CL_S_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(0);
                    outputEdge.Add(2);
                    break;
                }
            case 23:
                {
                    _str = "CL_FR_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 24:
                {
                    _str = "FL_S_FR";
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    break;
                }
            case 25:
                {
                    _str = "FL_S_CR";
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(2);
                    break;
                }
            case 26:
                {
                    _str = "FL_FR_CR";
                    outputEdge.Add(5);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 27:
                {
                    _str = "S_FR_CR";
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 28:
                {
                    _str = "CL_FL_S_FR";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    break;
                }
            case 29:
                {
                    _str = "CL_FL_S_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(2);
                    break;
                }
            case 30:
                {
                    _str = "CL_S_FR_CR";
                    outputEdge.Add(4);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 31:
                {
                    _str = "FL_S_FR_CR";
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
            case 32:
                {
                    outputEdge.Add(4);
                    outputEdge.Add(5);
                    outputEdge.Add(0);
                    outputEdge.Add(1);
                    outputEdge.Add(2);
                    break;
                }
        }

        return _str;
    }

    /// <summary>
    /// Total outputs including edge 3, taken from the type band to match how many entries
    /// GetHexStringEnd leaves: 1 for types 1 to 2, 2 for 3 to 7, 3 for 8 to 17, 4 for 18 to 27, 5
    /// for 28 to 31 and 6 for 32. For example, type 18 gives 4.
    /// </summary>
    int NumberOfEdges(int _hexType)
    {
        if (_hexType >= 1 && _hexType < 3) { return 1; }
        else if (_hexType >= 3 && _hexType < 8) { return 2; }
        else if (_hexType >= 8 && _hexType < 18) { return 3; }
        else if (_hexType >= 18 && _hexType < 28) { return 4; }
        else if (_hexType >= 28 && _hexType < 32) { return 5; }
        else if (_hexType == 32) { return 6; }

        // Any other type, including 0 and negatives, falls back to 2, which selects the Single
        // texture.
        return 2;
    }

    /// <summary>
    /// Check if output is on a certain index of this hex (0 to 5, clock-wise).
    /// </summary>
    public bool HasOutputOnEdge(int edge)
    {
        return outputEdge.Contains(edge);
    }

    /// <summary>
    /// Returns the GameObject (if any, null otherwise) connected on a certain index (0 to 5, clock-wise).
    /// </summary>
    public GameObject ConnectedNeighbor(int edge)
    {
        // d is the column offset and e the row offset. Edge 0 looks one row index lower and edge 3
        // one higher. Side edges 1 and 5 take the smaller of the two neighbouring row indices and
        // 2 and 4 the larger: yPos-1 and yPos for a raised tile, otherwise yPos and yPos+1. An
        // unraised tile at (2,3) finds edge 2 at levelObjects[4][3]; a raised one finds it at
        // levelObjects[3][3]. An edge outside 0 to 5 leaves both offsets 0 and returns this tile's
        // own cell.
        int d = 0, e = 0;

        switch (edge)
        {
            case 0: { d = 0; e = -1; break; }
            case 1:
                {
                    d = 1;
                    if (isRaised) e = -1;
                    else e = 0;

                    break;
                }
            case 2:
                {
                    d = 1;
                    if (isRaised) e = 0;
                    else e = 1;

                    break;
                }
            case 3: { d = 0; e = 1; break; }
            case 4:
                {
                    d = -1;
                    if (isRaised) e = 0;
                    else e = 1;

                    break;
                }
            case 5:
                {
                    d = -1;
                    if (isRaised) e = -1;
                    else e = 0;

                    break;
                }
        }

        // Off-grid positions return null. The column bound uses the target row's own Count, so
        // rows may differ in length.
        if (yPos + e < 0 || xPos + d < 0) { return null; }
        if (yPos + e > GameManager.levelObjects.Count - 1 || xPos + d > GameManager.levelObjects[yPos + e].Count - 1) { return null; }

        // Any exception from indexing is logged and treated as no neighbour.
        try
        {
            return GameManager.levelObjects[yPos + e][xPos + d];
        }
        catch
        {
            Debug.LogError("TryCatch was required");
            return null;
        }
    }

    /// <summary>
    /// Edge n meets the neighbour's edge (n+3) mod 6, so edge 4 checks 1 and edge 2 checks 5. The
    /// result is true only when a neighbour cell exists, carries a ProcessHex and outputs on that
    /// opposite edge.
    /// </summary>
    bool NeighborIsConnected(int edge)
    {
        int neighborOutput;
        neighborOutput = edge + 3;
        if (neighborOutput >= 6) neighborOutput -= 6;

        GameObject neighbor = ConnectedNeighbor(edge);
        if (neighbor != null && neighbor.GetComponent<ProcessHex>() != null && neighbor.GetComponent<ProcessHex>().HasOutputOnEdge(neighborOutput))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// dir 1 lowers each edge index by one and any other value raises it, wrapping into 0 to 5.
    /// With edges [3,4], dir 1 gives [2,3], and edge 0 becomes 5. dir 1 matches RotateHex turning
    /// the image by +60 degrees.
    /// </summary>
    public void OnRotate(int dir = 1)
    {
        for (int i = 0; i < outputEdge.Count; i++)
        {
            if (dir == 1)
            {
                outputEdge[i] -= 1;
            }
            else
            {
                outputEdge[i] += 1;
            }

            if (outputEdge[i] < 0) { outputEdge[i] += 6; }
            if (outputEdge[i] >= 6) { outputEdge[i] -= 6; }
        }


        UpdateAllConnected();

        // All six neighbours are refreshed, covering those at both the old and new output
        // edges. Their match depends on this tile's outputs.
        for (int i = 0; i < 6; i++)
        {
            GameObject neighbor = ConnectedNeighbor(i);
            if (neighbor != null && neighbor.GetComponent<ProcessHex>() != null)
            {
                neighbor.GetComponent<ProcessHex>().UpdateAllConnected();
            }
        }
    }

    /// <summary>
    /// Counts the outputs whose neighbour answers on the opposite edge and sets allConnected when
    /// that count equals outputEdge.Count. It reads the neighbours but does not update them.
    /// </summary>
    public void UpdateAllConnected()
    {
        int total = 0;

        for (int i = 0; i < outputEdge.Count; i++)
        {
            if (NeighborIsConnected(outputEdge[i])) { total += 1; }
        }

        allConnected = (total == outputEdge.Count);
    }

    public void ShowPowered(bool show)
    {
        if (show)
        {
            // Powered tiles get a fixed tint on child 0; unpowered ones go back to white.
            transform.GetChild(0).GetComponent<Image>().color = new Color(102.0f/255.0f, 181.0f/255.0f, 200.0f/255.0f);

            // Only Light tiles change their topper art; a Power tile keeps its battery and powered
            // background.
            if(hexType == (int)HexConnectGameSettings.HexType.Light)
            {
                transform.GetChild(1).GetComponent<Image>().sprite = poweredTopperBackground;
                transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = poweredTopper;
            }
        }
        else
        {
            transform.GetChild(0).GetComponent<Image>().color = Color.white;

            if (hexType == (int)HexConnectGameSettings.HexType.Light)
            {
                transform.GetChild(1).GetComponent<Image>().sprite = unpoweredTopperBackground;
                transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite = unpoweredTopper;
            }
        }

        hasPower = show;
    }
    
    /// <summary>
    /// False until ShowPowered(true) is called.
    /// </summary>
    public bool IsPowered()
    {
        return hasPower;
    }
}
