/*
 * Loads Brain-Pairs level data from a JSON resource into nested lists: the game container holds
 * one grid container per level, and each grid container holds the boards shown together for that
 * level. The game manager reads a level's boards by index and uses the shared stopwatch to time
 * play.
 */
using System.Collections.Generic;
using System.Diagnostics;

using LitJson;
using UnityEngine;

namespace Games.BlockPairs
{
    public class BlockPairsLevelGridContainer
    {
        public List<BlockPairsLevel> gridLevels;
    }

    public class BlockPairsGameLevelContainer
    {
        public List<BlockPairsLevelGridContainer> gridContainers;
    }

    public class BlockPairsLevels
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this text asset is already loaded
        /// when the constructor parses it.
        /// </summary>
        private TextAsset levelsJSON = Resources.Load("Games/Brain-Pairs/levels") as TextAsset;

        public BlockPairsGameLevelContainer levels = new BlockPairsGameLevelContainer();

        public Stopwatch timer;

        public BlockPairsLevels()
        {
            levels.gridContainers = new List<BlockPairsLevelGridContainer>();
            timer = new Stopwatch();
            // Replaces the whole container with the one LitJson maps from the file.
            levels = JsonMapper.ToObject<BlockPairsGameLevelContainer>(levelsJSON.text);
        }

        private BlockPairsLevelGridContainer levelFactory(int width, int height, int difficulty)
        {
            BlockPairsLevelGridContainer _container = new BlockPairsLevelGridContainer();
            _container.gridLevels = new List<BlockPairsLevel>();
            BlockPairsLevel _blockPairs = new BlockPairsLevel (width, height, difficulty, BlockPairsLevel.Shape.normal);
            _container.gridLevels.Add (_blockPairs);
            
            return _container;
        }

        private BlockPairsLevelGridContainer levelFactory(int width, int height, int difficulty, BlockPairsLevel.Shape shape)
        {
            BlockPairsLevelGridContainer _container = new BlockPairsLevelGridContainer();
            _container.gridLevels = new List<BlockPairsLevel>();
            BlockPairsLevel _blockPairs = new BlockPairsLevel (width, height, difficulty, shape);
            _container.gridLevels.Add (_blockPairs);
            
            return _container;
        }

        /// <summary>
        /// The level is a zero-based index into gridContainers, so a value outside the list throws.
        /// </summary>
        public List<BlockPairsLevel> GetLevel (int level)
        {
            return levels.gridContainers [level].gridLevels;
        }
    }
}
