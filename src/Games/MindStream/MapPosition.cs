/*
 * Holds one grid cell of a MindStream map: its coordinates plus a type, colour and shape. It
 * offers a short fixed-width text form for display and a compact export code built from numeric
 * colour and shape indices.
 */
using System;
using UnityEngine;

namespace Games.MindStream {
public class MapPosition
{
public int PosX;
public int PosY;
public PositionType Type;
public PositionColor Color;
public PositionShape Shape;

public MapPosition() { }

public MapPosition(int x, int y) {
this.PosX = x;
this.PosY = y;
}

public void SetType(PositionType t, PositionColor c, PositionShape s) {
this.Type = t;
this.Color = c;
this.Shape = s;
}

public override string ToString() {
string txt = string.Empty;
switch (this.Type) {
case PositionType.Blank:
txt = "Blank0";
break;
case PositionType.ColorFill:
txt = " " + this.Color.ToString() + " ";
break;
case PositionType.ColorSource:
txt = "->" + this.Color.ToString();
break;
}

// Cuts the text to six characters: "->Blue" fits, but " Magenta " becomes " Magen". Types not
// listed give an empty string.
if (txt.Length > 6) {
return txt.Substring(0, 6);
}
return txt;
}

public string ToExportString() {
string str = string.Empty;
switch (this.Type) {
// Blank cells export as "_|_" with no colour or shape. Other cells give a prefix, then the colour
// number and shape number; for example, an Orange ColorSource with a Star shape gives ">|3_4".
case PositionType.Blank: return "_|_";
case PositionType.ColorSource:
str = ">|";
break;
case PositionType.ColorFill:
str = "=|";
break;
default: break;
}

return str + GetNumberForColor(this.Color) + "_" + GetNumberForShape(this.Shape);
}

public static int GetNumberForShape(PositionShape shape) {
switch (shape) {
case PositionShape.Circle: return 0;
case PositionShape.Hexagon: return 1;
case PositionShape.Pentagon: return 2;
case PositionShape.Square: return 3;
case PositionShape.Star: return 4;
}

// -1 marks a value outside the five listed, and colours work the same way, so such a fill cell
// exports as "=|-1_-1".
return -1;
}

public static int GetNumberForColor(PositionColor color) {
switch (color) {
case PositionColor.Blue: return 0;
case PositionColor.Green: return 1;
case PositionColor.Magenta: return 2;
case PositionColor.Orange: return 3;
case PositionColor.Purple: return 4;
}

return -1;
}
}
}
