using UnityEngine;

/// <summary>
/// The scene files' part: a builder for each scene that the code loads, creating the scene's objects
/// with the project's own components and wiring the fields and events that the code reads.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
	}
}
