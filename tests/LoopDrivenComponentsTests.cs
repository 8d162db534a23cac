/*
 * Each test builds a small scene by hand, attaches one app component, advances the loop with
 * Seconds or EngineLoop.Deferred, and checks the component's effect on positions, scale, colour,
 * activity or destruction. No scene is loaded except in the coroutine test.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Small components of the app running in the engine stand-in's loop.</summary>
public class LoopDrivenComponentsTests : EngineTest
{
	/// <summary>
	/// Has no behaviour of its own; it only hosts the AnimateHelper coroutines, which need some
	/// MonoBehaviour to run on.
	/// </summary>
	class Runner : MonoBehaviour { }

	static GameObject UIObject(Vector3 position)
	{
		// Each call makes its own Canvas root, so every panel is a UI element with a RectTransform
		// parent.
		var canvas = new GameObject("Canvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		var go = new GameObject("Panel", typeof(RectTransform));
		// With worldPositionStays false, the localPosition set next is relative to the canvas.
		go.transform.SetParent(canvas.transform, false);
		go.transform.localPosition = position;
		return go;
	}

	[Fact]
	public void SmoothStepMovesTheElementToItsTargetInAboutASecondAndScalesIt()
	{
		GameObject panel = UIObject(new Vector3(0, 0, 5));
		var runner = new GameObject("Runner").AddComponent<Runner>();
		runner.StartCoroutine(AnimateHelper.SmoothStepGameObjectPosition(panel, Vector3.zero, new Vector3(100, 50, 0)));
		// Halfway through, x should be near half of 100, and z should still hold its starting 5.
		// After the full move, the whole vector, z included, equals the target.
		Seconds(0.5f);
		Assert.InRange(panel.transform.localPosition.x, 30f, 70f);
		Assert.Equal(5f, panel.transform.localPosition.z);
		Seconds(0.6f);
		Assert.Equal(new Vector3(100, 50, 0), panel.transform.localPosition);

		runner.StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(panel, 1, 0, 2));
		Seconds(0.6f);
		// Vector3.forward is (0, 0, 1): x and y have reached 0 while z keeps its 1.
		Assert.Equal(Vector3.forward, panel.transform.localScale);
	}

	[Fact]
	public void AScrollingRowPutsTheImageThatPassesTheWrapPointBehindTheLastWhicheverWayItMoves()
	{
		// The flag is static, so it is cleared here before either run.
		ScrollTexture.pauseScrolling = false;
		foreach (float dir in new[] { -1f, 1f })
		{
			var scroll = UIObject(Vector3.zero).AddComponent<ScrollTexture>();
			// The second image starts 108 behind the first, against the direction of travel.
			scroll.imagesToScroll = new[] { UIObject(Vector3.zero), UIObject(new Vector3(-dir * 108, 0, 0)) }.Select(go => (RectTransform)go.transform).ToArray();
			foreach (RectTransform image in scroll.imagesToScroll) image.sizeDelta = new Vector2(100, 100);
			scroll.scrollDir = new Vector3(dir, 0, 0);
			scroll.speed = 100;
			scroll.posToWrap = -150;
			Seconds(2f);
			// At speed 100, each image travels about 200 in 2 s. The second image ends near 108 −
			// 200 = −92. The first image passes −150 and reappears about 108 behind it, near 16
			// (both values taken along the direction).
			Assert.InRange(dir * scroll.imagesToScroll[0].localPosition.x, -40f, 0f);
			Assert.InRange(dir * scroll.imagesToScroll[1].localPosition.x, 80f, 100f);
		}
	}

	[Fact]
	public void FadeOutWaitsFadesAndDeactivatesThenStartsOverWhenEnabledAgain()
	{
		GameObject panel = UIObject(Vector3.zero);
		var image = panel.AddComponent<Image>();
		FadeOut fade = panel.AddComponent<FadeOut>();
		fade.startAfterSeconds = 0.5f;
		fade.fadeDuration = 1f;

		Seconds(0.4f);
		Assert.Equal(1f, image.color.a);
		// At 1.0 s the fade is 0.5 s into its 1 s duration, so alpha should be around the middle.
		Seconds(0.6f);
		Assert.InRange(image.color.a, 0.3f, 0.7f);
		Seconds(1f);
		Assert.False(panel.activeSelf);

		// Reactivating resets alpha to 1 at once and starts the wait again, so the panel is still
		// active 0.2 s later.
		panel.SetActive(true);
		Assert.Equal(1f, image.color.a);
		Seconds(0.2f);
		Assert.True(panel.activeSelf);
	}

	[Fact]
	public void MoveObjectStepsEachFixedUpdateAndStopsWhenTimeIsStopped()
	{
		var go = new GameObject("Mover");
		MoveObject mover = go.AddComponent<MoveObject>();
		mover.speed = 2;
		mover.moveDir = Vector3.right;
		Seconds(1f);
		// A step of 2 per fixed update reaching 100 in one second means 50 fixed steps a second.
		Assert.Equal(100f, go.transform.localPosition.x, 0);

		Time.timeScale = 0;
		Seconds(1f);
		Assert.Equal(100f, go.transform.localPosition.x, 0);
	}

	/// <summary>
	/// The count is kept in an array because an iterator cannot take a ref parameter. Its element
	/// is incremented once per frame.
	/// </summary>
	IEnumerator Count(int[] counter)
	{
		while (true)
		{
			counter[0]++;
			yield return null;
		}
	}

	[Fact]
	public void AGlobalCoroutineKeepsRunningAcrossASceneChangeUntilItIsStopped()
	{
		EngineLoop.RegisterScene("Next", () => new GameObject("Thing"));
		var counter = new int[1];
		Coroutine c = CoroutineManager.GetInstance().RunGlobalCoroutine("count", "id1", Count(counter), true);
		Assert.Equal(1, CoroutineManager.GetInstance().GetCoroutineCount());

		SceneManager.LoadScene("Next");
		Seconds(0.5f);
		Assert.Equal("Next", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Coroutine Manager"));
		int ran = counter[0];
		// Half a second is roughly 30 frames, which shows the coroutine kept running through the
		// load.
		Assert.InRange(ran, 25, 35);

		CoroutineManager.GetInstance().StopGlobalCoroutine(c);
		Seconds(0.5f);
		Assert.Equal(ran, counter[0]);
		Assert.Equal(0, CoroutineManager.GetInstance().GetCoroutineCount());
	}

	[Fact]
	public void AParticleBurstIsDestroyedOnlyOnceAllFourSystemsHaveFinished()
	{
		var burst = new GameObject("Burst");
		AutoDestroyParticlePrefab auto = null;
		EngineLoop.Deferred(() =>
		{
			auto = burst.AddComponent<AutoDestroyParticlePrefab>();
			ParticleSystem[] systems = new ParticleSystem[4];
			for (int i = 0; i < 4; i++)
			{
				var child = new GameObject("System" + i);
				child.transform.SetParent(burst.transform);
				systems[i] = child.AddComponent<ParticleSystem>();
				ParticleSystem.MainModule main = systems[i].main;
				main.loop = false;
				// Systems 0–2 end after about 1 s. System 3, at 2 s plus a 0.5 s lifetime, ends
				// after about 2.5 s. So the burst must survive at 1.5 s and be gone by 3 s.
				main.duration = i == 3 ? 2 : 0.5f;
				main.startLifetime = 0.5f;
			}
			auto.posX = systems[0]; auto.negX = systems[1]; auto.posZ = systems[2]; auto.negZ = systems[3];
		});
		Seconds(1.5f);
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(burst != null);
		Seconds(1.5f);
		Assert.True(burst == null);
	}
}
