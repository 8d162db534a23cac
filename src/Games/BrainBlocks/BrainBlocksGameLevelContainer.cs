/*
 * Root of the level JSON: one grid container per level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Games.BrainBlocks
{
    public class BrainBlocksGameLevelContainer
    {
        public System.Collections.Generic.List<BrainBlocksLevelGridContainer> gridContainers;
    }
}
