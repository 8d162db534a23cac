/*
 * Holds the list of boards that make up one level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Games.BrainBlocks
{
    public class BrainBlocksLevelGridContainer
    {
    public System.Collections.Generic.List<BrainBlocksLevel> gridLevels;

    }
}
