using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a list of registered objects and finds them by the registered name instead of by
/// GameObject.Find.
/// </summary>
public class GOMDManager
{
	//List containing all managed objects so that one single object can handle their
	//activation/deactivation and provide them to script classes for reference use as well
	private List<GameObjectMetaData> managedData;

	//The default constructor
	public GOMDManager()
	{
		//Instantiate our list of GameObject Metadata
		managedData = new List<GameObjectMetaData>();
	}

	/// <summary>
	/// The basic AddGameObject function to be used in external calls, adds an 
	/// existing instance of a gameObject to the list for registration
	/// </summary>
	/// <param name="_goToAdd">Name of the object to add</param>
	public void AddGameObject(GameObject _goToAdd)
	{
		// Registration activates the object straight away.
		GameObjectMetaData gomdNew = new GameObjectMetaData(_goToAdd);
		//Add the object to our list of managed data
		managedData.Add(gomdNew);
	}

	/// <summary>
	/// The AddGameObject function to be used ExSPECIFICALLY when we want to 
	/// instantiate a new instance of a gameObject, i.e. we called Instantiate()
	/// and now this needs to be added to the list
	/// </summary>
	/// <param name="_goToAdd"></param>
	public void AddGameObject(GameObject _goToAdd, string _nameToAdd)
	{
		GameObjectMetaData gomdNew = new GameObjectMetaData(_goToAdd, _nameToAdd);
		//Add the object to our list of managed data
		managedData.Add(gomdNew);
	}

	/// <summary>
	/// The basic AddGameObject function to be used in external calls, adds an 
	/// existing instance of a gameObject to the list for registration and then
	/// immediately activates or deactivates it based on the parameter _boolToAdd
	/// </summary>
	/// <param name="_goToAdd">Name of the object to add</param>
	public void AddGameObject(GameObject _goToAdd, bool _boolToAdd)
	{
		// The object is shown or hidden on registration to match _boolToAdd.
		GameObjectMetaData gomdNew = new GameObjectMetaData(_goToAdd, _boolToAdd);
		//Add the object to our list of managed data
		managedData.Add(gomdNew);
	}

	/// <summary>
	/// The AddGameObject function to be used ExSPECIFICALLY when we want to 
	/// instantiate a new instance of a gameObject and apply the active status,
	/// i.e. we called Instantiate() and now this needs to be added to the list
	/// </summary>
	/// <param name="_goToAdd"></param>
	public void AddGameObject(GameObject _goToAdd, bool _boolToAdd, string _nameToAdd)
	{
		GameObjectMetaData gomdNew = new GameObjectMetaData(_goToAdd, _boolToAdd, _nameToAdd);
		//Add the object to our list of managed data
		managedData.Add(gomdNew);
	}

	/// <summary>
	/// To be used strictly to acquire data on the object by looking it up using the custom name assigned
	/// This is the GOMDManager equivalent of doing GameObject.Find
	/// </summary>
	/// <param name="_nameOfObj"></param> The string that was used to register the item previously
	/// <returns></returns> The gameObjectMetaData object associated with the object registered to the list
	public GameObjectMetaData GetGameObjectMetaDataByName(string _nameOfObj)
	{
		// Duplicate names are allowed; the earliest registration is returned. Returns null when
		// none matches.
		foreach(GameObjectMetaData goMetaData in managedData)
		{
			if(goMetaData.GetObjectName() == _nameOfObj)
			{
				return goMetaData;
			}
		}

		//else if we get here without returning, return null
		return null;
	}

	/// <summary>
	/// To be used strictly to acquire data on the object by looking it up using the custom name assigned
	/// This is the GOMDManager equivalent of doing GameObject.Find
	/// </summary>
	/// <param name="_nameOfObj"></param> The string that was used to register the item previously
	/// <returns></returns> The gameObject itself
	public GameObject GetGameObjectByName(string _nameOfObj)
	{
		// Same first-match rule; returns null when no name matches, and entries are never removed.
		foreach(GameObjectMetaData goMetaData in managedData)
		{
			if(goMetaData.GetObjectName() == _nameOfObj)
			{
				return goMetaData.GetGameObject();
			}
		}

		//else if we get here without returning, return null
		return null;
	}
}
