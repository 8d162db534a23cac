using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineManager
{
	/// <summary>
	/// Record of one started coroutine. It keeps the id, the enumerator and the Coroutine handle so
	/// that an entry can later be found by any one of them.
	/// </summary>
	private class CoroutineMetaData
	{
		private string coroutineName;
		private string id;

		private IEnumerator enu;
		private Coroutine cou;

		private bool waitForEnd;

		public CoroutineMetaData(string _nameToAdd, string _idToAdd, IEnumerator _enuToAdd, Coroutine _couToAdd, bool _waitToCheck)
		{
			this.coroutineName = _nameToAdd;
			this.id = _idToAdd;
			this.enu = _enuToAdd;
			this.cou = _couToAdd;
			this.waitForEnd = _waitToCheck;
		}

		public string GetName()
		{
			return coroutineName;
		}
		public string GetID()
		{
			return id;
		}
		public IEnumerator GetIEnumeratior()
		{
			return enu;
		}
		public Coroutine GetCoroutine()
		{
			return cou;
		}
		public bool GetWaitForEnd()
		{
			return waitForEnd;
		}
	}

	/// <summary>
	/// Private, so the only way to get an instance is GetInstance.
	/// </summary>
	private CoroutineManager() { }

	/// <summary>
	/// Created on the first RunGlobalCoroutine call; it holds one entry per started coroutine until
	/// a finish or stop call removes it.
	/// </summary>
	private List<CoroutineMetaData> allActiveCoroutines;

	private static CoroutineManager instance = null;
	public static CoroutineManager GetInstance()
	{
		if (instance == null)
		{
			instance = new CoroutineManager();
		}
		return instance;
	}

	/// <summary>
	/// Static host object shared by every call; CheckGameobject creates it when it is missing.
	/// </summary>
	private static GameObject couGameObject = null;

	#region Running coroutine
	/// <summary>
	/// Starts the enumerator on the host's CoroutineHandler first, then records it. Only entries
	/// with waitForEnd set are counted by GetCoroutineCount. Returns the Coroutine handle, or null
	/// when the host could not be obtained.
	/// </summary>
	public Coroutine RunGlobalCoroutine(string name, string thisID, IEnumerator coroutineToRun, bool waitForEnd)
	{
		if (CheckGameobject())
		{
			Coroutine newCoroutine = couGameObject.GetComponent<CoroutineHandler>().StartNewCoroutine(coroutineToRun);
			CoroutineMetaData newCourToAdd = new CoroutineMetaData(name, thisID, coroutineToRun, newCoroutine, waitForEnd);

			if (allActiveCoroutines == null)
			{
				allActiveCoroutines = new List<CoroutineMetaData>();
			}

			allActiveCoroutines.Add(newCourToAdd);

			Debug.Log("[#0001] Coroutine added: " + name + " - Coroutine count: " + allActiveCoroutines.Count);
			AddLineToDebugText(name);

			return newCoroutine;
		}
		else
		{
			Debug.LogError("Could not load Coroutine Handler");
		}
		return null;
	}

	/// <summary>
	/// Stops the coroutine on the handler, then removes every record whose enumerator is this same
	/// reference.
	/// </summary>
	public void StopGlobalCoroutine(IEnumerator coroutineToStop)
	{
		if (CheckGameobject())
		{
			couGameObject.GetComponent<CoroutineHandler>().StopCoroutine(coroutineToStop);
			DeclareGlobalCoroutineFinished(coroutineToStop);
		}
		else
		{
			Debug.LogError("Could not load Coroutine Handler");
		}
	}

	public void StopGlobalCoroutine(Coroutine coroutineToStop)
	{
		if (CheckGameobject())
		{
			couGameObject.GetComponent<CoroutineHandler>().StopCoroutine(coroutineToStop);
			DeclareGlobalCoroutineFinished(coroutineToStop);
		}
		else
		{
			Debug.LogError("Could not load Coroutine Handler");
		}
	}

	/// <summary>
	/// Builds the host with a CoroutineHandler and a DontDestroyOnLoad component on first use.
	/// Unity objects that have been destroyed compare equal to null, so a destroyed host is rebuilt
	/// on the next call.
	/// </summary>
	private bool CheckGameobject()
	{
		if (couGameObject == null)
		{
			couGameObject = new GameObject
			{
				name = "Coroutine Manager"
			};

			couGameObject.AddComponent<CoroutineHandler>();
			couGameObject.AddComponent<DontDestroyOnLoad>();
		}
		return (couGameObject == null) ? false : true;
	}
	#endregion

	#region Finishing coroutine
	public void DeclareGlobalCoroutineFinished(string _id)
	{
		// Walks backwards so removing index i does not shift entries that are still to be checked.
		// Every match is removed, so two records sharing one id both go.
		for(int i = allActiveCoroutines.Count - 1; i >= 0; --i)
		{
			if(allActiveCoroutines[i].GetID() == _id)
			{
				string nameToLog = allActiveCoroutines[i].GetName();

				allActiveCoroutines.Remove(allActiveCoroutines[i]);
				Debug.Log("[#0001] Coroutine removed: " + nameToLog + " - Coroutine count: " + allActiveCoroutines.Count);
				RemoveLineFromDebugText(nameToLog);
			}
		}
	}

	public void DeclareGlobalCoroutineFinished(IEnumerator _cou)
	{
		for (int i = allActiveCoroutines.Count - 1; i >= 0; --i)
		{
			if (allActiveCoroutines[i].GetIEnumeratior() == _cou)
			{
				string nameToLog = allActiveCoroutines[i].GetName();

				allActiveCoroutines.Remove(allActiveCoroutines[i]);
				Debug.Log("[#0001] Coroutine removed: " + nameToLog + " - Coroutine count: " + allActiveCoroutines.Count);
				RemoveLineFromDebugText(nameToLog);
			}
		}
	}

	public void DeclareGlobalCoroutineFinished(Coroutine _cou)
	{
		for (int i = allActiveCoroutines.Count - 1; i >= 0; --i)
		{
			if (allActiveCoroutines[i].GetCoroutine() == _cou)
			{
				string nameToLog = allActiveCoroutines[i].GetName();

				allActiveCoroutines.Remove(allActiveCoroutines[i]);
				Debug.Log("[#0001] Coroutine removed: " + nameToLog + " - Coroutine count: " + allActiveCoroutines.Count);
				RemoveLineFromDebugText(nameToLog);
			}
		}
	}
	#endregion

	#region Returning count of active coroutines
	/// <summary>
	/// Counts only records flagged waitForEnd. For example, three records with two flagged give 2.
	/// </summary>
	public int GetCoroutineCount()
	{
		if(allActiveCoroutines != null)
		{
			int count = 0;
			foreach(CoroutineMetaData co in allActiveCoroutines)
			{
				if(co.GetWaitForEnd())
				{
					count++;
				}
			}
			return count;
		}
		else
		{
			// Reached only when no coroutine has been started yet; the method then returns 0.
			Debug.LogWarning("Coroutine manager has not been accessed at this point");
		}
		return 0;
	}
	#endregion

	#region Debugging
	/// <summary>
	/// Mirror of the active names: a header line followed by one name per running coroutine.
	/// </summary>
	List<string> debugInfo = null;

	private void AddLineToDebugText(string _strToAdd)
	{
		if(debugInfo == null)
			debugInfo = new List<string>();

		// The header is added only when the list is empty, so it always sits at index 0.
		if(debugInfo.Count <= 0)
		{
			debugInfo.Add("Active Global Coroutines: ");
		}

		debugInfo.Add(_strToAdd);
	}

	private void RemoveLineFromDebugText(string _strToRemove)
	{
		if(debugInfo == null)
			debugInfo = new List<string>();

		// List.Remove deletes only the first equal string, so each of two coroutines with the same
		// name keeps its own line until it finishes.
		if (!debugInfo.Remove(_strToRemove))
		{
			Debug.LogError("Unable to remove name from global coroutine list (Name: " + _strToRemove + ")");
		}
		// When only the header is left, the list is cleared so the next add writes the header
		// again. For example, the header plus "A": removing "A" leaves a count of 1, so the list
		// is cleared.
		if (debugInfo.Count <= 1)
		{
			debugInfo.Clear();
		}
	}
	#endregion
}
