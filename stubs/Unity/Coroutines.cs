// Stand-in for the Unity engine's coroutines and yield instructions: null, WaitForSeconds,
// WaitForEndOfFrame, nested IEnumerators, Coroutine, AsyncOperation,
// CustomYieldInstruction (WWW).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal string methodName;
		internal bool done;
		internal Coroutines.Phase phase;
		internal int frame;
		internal float resumeAt = float.MinValue;
		internal object waitFor;
	}

	static class Coroutines
	{
		internal enum Phase { Update, EndOfFrame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, root = routine, methodName = name };
			c.stack.Push(routine);
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running.ToArray())
				if (ReferenceEquals(c.owner, owner) && which(c)) Finish(c);
		}

		internal static void Clear() { running.Clear(); }

		static void Finish(Coroutine c)
		{
			c.done = true;
			c.stack.Clear();
			running.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { EngineLoop.Report(e); Finish(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				c.phase = Phase.Update;
				c.frame = Time.frameCount;
				c.resumeAt = float.MinValue;
				c.waitFor = null;
				if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) { c.phase = Phase.EndOfFrame; c.frame = Time.inEndOfFrame ? Time.frameCount : Time.frameCount - 1; }
				else if (y is Coroutine || y is AsyncOperation) c.waitFor = y;
				else if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				return;
			}
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			if (c.phase != phase || Time.frameCount <= c.frame) return false;
			if (Time.time < c.resumeAt) return false;
			var other = c.waitFor as Coroutine;
			if (other != null && !other.done) return false;
			var op = c.waitFor as AsyncOperation;
			if (op != null && !op.isDone) return false;
			return true;
		}

		internal static void Resume(Phase phase)
		{
			if (phase == Phase.EndOfFrame) Time.inEndOfFrame = true;
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || !Ready(c, phase)) continue;
				// A coroutine whose owner is destroyed or inactive ends only here, when it is next
				// due. Unity stops such a coroutine as soon as the owner is destroyed or its
				// object is deactivated.
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				Advance(c);
			}
			Time.inEndOfFrame = false;
		}
	}
}
