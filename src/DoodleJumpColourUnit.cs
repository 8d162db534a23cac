/*
 * Looks up a platform type's colour in a serialisable palette list, keeping the entry's RGB and
 * replacing its alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DoodleJumpColourUnit
{
    [Serializable]
    public class PlatformColourData
    {
        public DoodleJumpPlatformSegmentSystem.PlatformType type;

        public Color colour;
    }

    public static Color GetColor(DoodleJumpPlatformSegmentSystem.PlatformType type, List<PlatformColourData> colourPalette, float alpha = 1f)
    {
        Color createdColour = Color.white;

        // The first matching entry wins. With no match the result stays opaque white and the alpha
        // argument is ignored. A null list throws from the foreach.
        foreach (PlatformColourData data in colourPalette)
        {
            if (data.type == type)
            {
                createdColour = new Color(data.colour.r, data.colour.g, data.colour.b, alpha);
                break;
            }
        }

        return createdColour;
    }
}
