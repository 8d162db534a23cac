/// <summary>
/// A component in a scene root that SceneTransitionManager calls around its transition into the scene.
/// </summary>
public interface ISceneTransitionTrigger
{
	void DoBeforeEnterSceneTransition();
	void DoAfterEnterSceneTransition();
}
