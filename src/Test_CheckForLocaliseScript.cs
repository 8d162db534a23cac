/*
 * Declares an empty class with no members or base type.
 */
using UnityEngine;

public class Test_CheckForLocaliseScript
{
	
}
