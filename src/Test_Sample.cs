/*
 * A TestBase subclass holding three force-error flags; it overrides no V-methods.
 */
using UnityEngine;

using UnityEngine.UI;

public class Test_Sample : TestBase
{
	public bool m_ForceErrorOnInit = false;
	public bool m_ForceErrorOnUpdate = false;
	public bool m_ForceErrorOnShutdown = false;
}
