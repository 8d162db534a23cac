/*
 * Loads every level from a JSON resource once, at construction, and hands out the list of boards
 * for a level index.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Games.BrainBlocks
{
    public class BrainBlockLevels
    {
        public BrainBlocksGameLevelContainer levels = new BrainBlocksGameLevelContainer();
        /// <summary>
        /// Field initializers run before the constructor body, so the asset is already loaded when
        /// the constructor parses it.
        /// </summary>
        TextAsset levelsJSON = Resources.Load("Games/Brain-Blocks/levels") as TextAsset;

        public BrainBlockLevels()
        {
            levels.gridContainers = new System.Collections.Generic.List<BrainBlocksLevelGridContainer>();
            string jsonString = levelsJSON.text;
            levels = JsonMapper.ToObject<BrainBlocksGameLevelContainer>(jsonString);
        }

        private BrainBlocksLevelGridContainer levelFactory(int width, int height, int tiles_to_guess, int[] rotations, bool two_boards, int difficulty)
        {
            BrainBlocksLevelGridContainer container = new BrainBlocksLevelGridContainer();
            container.gridLevels = new System.Collections.Generic.List<BrainBlocksLevel>();
            BrainBlocksLevel bbl = new BrainBlocksLevel(width, height, tiles_to_guess, rotations, difficulty);
            container.gridLevels.Add(bbl);
            if (two_boards)
            {
                // With two boards, both entries point to the same level object, so a change made
                // through one shows on the other.
                container.gridLevels.Add(bbl);
            }
            return container;

        }
        public System.Collections.Generic.List<BrainBlocksLevel> GetLevels(int level)
        {
            // Lookup is by level index only; an index at or past the container count throws.
            return (levels.gridContainers[level].gridLevels);
        }
    }
}
