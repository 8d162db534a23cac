/*
 * Splits a path of grid blocks into straight runs by comparing each block with the one before it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Games.MindStream {
public class QuadLineRenderer : MonoBehaviour
{
public QuadLineRenderer() { }

public void RenderPath(List<GameBlock> path) {
GameBlock prev = null;
Direction dir = Direction.UNDEFINED;
foreach (GameBlock cur in path) {
if (prev != null) {
if(dir == Direction.UNDEFINED || dir != GetDirection(prev,cur)) {
dir = GetDirection(prev, cur);
}
}

prev = cur;
}
}

/// <summary>
/// The x difference is checked first, so a diagonal step counts as LEFT_RIGHT. Equal coordinates
/// give UNDEFINED.
/// </summary>
public static Direction GetDirection(GameBlock block_prev, GameBlock block_next) {
int x_diff = Mathf.Abs(block_prev.grid_x - block_next.grid_x);
int y_diff = Mathf.Abs(block_prev.grid_y - block_next.grid_y);

if (x_diff >= 1) {
return Direction.LEFT_RIGHT;
} else if (y_diff >= 1) {
return Direction.TOP_BOTTOM;
} else {
return Direction.UNDEFINED;
}
}

/// <summary>
/// Each run starts with the block before the direction change, so neighbouring runs share their
/// corner. For example, (0,0),(1,0),(2,0),(2,1) gives [(0,0),(1,0),(2,0)] and [(2,0),(2,1)]. A path
/// of zero or one block yields an empty list.
/// </summary>
public static List<List<GameBlock>> SplitToStraigthLines(List<GameBlock> path) {
List<List<GameBlock>> stragihtLines = new List<List<GameBlock>>();
List<GameBlock> current_board = null;
Direction dir = Direction.UNDEFINED;

GameBlock prev = null;
foreach (GameBlock cur in path) {
if (prev != null) {
Direction dir2 = GetDirection(prev, cur);
if (dir == Direction.UNDEFINED || dir != dir2) {
current_board = new List<GameBlock>();
current_board.Add(prev);
dir = dir2;

stragihtLines.Add(current_board);
}

current_board.Add(cur);
}

prev = cur;
}

return stragihtLines;
}
}
}
