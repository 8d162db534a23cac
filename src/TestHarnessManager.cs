/*
 * Declares TestHarnessManager with no members; TestBase's virtual methods take it as a parameter.
 */
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;


public class TestHarnessManager
{
}
