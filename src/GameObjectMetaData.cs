using System;
using UnityEngine;

/// <summary>
/// A class for registering game objects to a general class that holds them
/// It also holds some metadata about the object, such as whether it's being 
/// used, the name it has been registered to the list as (not necessarily its
/// gameobject name) or anything else related to the specifics of the object
/// 
/// Goals: 
/// ~Add object
/// ~Remove object
/// ~Manipulate the object and virtual info
/// 
/// </summary>
public class GameObjectMetaData
{
	/// <summary>
	/// The reference to the actual gameObject itself
	/// </summary>
	private GameObject registeredGameObject;
	/// <summary>
	/// The string name associated with the gameObject itself
	/// This virtual variable is done so we can deliberately register
	/// Items to be named and accessed something else.
	/// An example of this is creating two eggs from the same gameobject,
	/// but they are now named "Egg1" and "Egg2", whereas the gameObject
	/// they are derived from might just be named "Egg"
	/// </summary>
	private string objName;
	//An extra data member to hold whether this is being used/activated
	private bool currentlyInUse;

	/// <summary>
	/// Default constructor that takes in the gameobject, but names and
	/// adds the object to the list with the same name as the gameObject itself,
	/// with the usage turned on by default.
	/// 
	/// Uses the SetActive(false) method to unregister it.
	/// </summary>
	/// <param name="_objToReg">Object to register to the list</param>
	public GameObjectMetaData(GameObject _objToReg)
	{
		// Every constructor calls SetActive at once, so a registration also shows or hides the
		// object.
		registeredGameObject = _objToReg;
		objName = registeredGameObject.name;
		currentlyInUse = true;
		registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Default constructor that takes in the gameobject, but names and
	/// adds the object to the list with the same name as the gameObject itself,
	/// with the usage IS immediately taken in and set here as a bool.
	/// 
	/// Uses the SetActive(false) method to unregister it.
	/// </summary>
	/// <param name="_objToReg">Object to register to the list</param>
	public GameObjectMetaData(GameObject _objToReg, bool _useToSet)
	{
		registeredGameObject = _objToReg;
		objName = registeredGameObject.name;
		currentlyInUse = _useToSet;
		registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Default constructor that takes in the gameobject AND a string to use
	/// as the name of this instance of the object.
	/// 
	/// This is useful if you have one game object but want to spawn in multiple instances
	/// of it, and then rename those spawned-in objects when they are registered.
	/// 
	/// Uses the SetActive(false) method to unregister it.
	/// </summary>
	/// <param name="_objToReg">Object to register to the list</param>
	/// <param name="_custNameToSet">Custom string name to register the object to</param>
	public GameObjectMetaData(GameObject _objToReg, string _custNameToSet)
	{
		registeredGameObject = _objToReg;
		// The custom name is only used for lookups and the GameObject's own name is left
		// unchanged.
		objName = _custNameToSet;
		currentlyInUse = true;
		registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Default constructor that takes in the gameobject AND a string to use
	/// as the name of this instance of the object, but ALSO passes in the 
	/// usage state to also be set
	/// 
	/// This is useful if you have one game object but want to spawn in multiple instances
	/// of it, and then rename those spawned-in objects when they are registered.
	/// 
	/// Uses the SetActive(false) method to unregister it.
	/// </summary>
	/// <param name="_objToReg">Object to register to the list</param>
	/// <param name="_custNameToSet">Custom string name to register the object to</param>
	public GameObjectMetaData(GameObject _objToReg, bool _useToSet, string _custNameToSet)
	{
		registeredGameObject = _objToReg;
		objName = _custNameToSet;
		currentlyInUse = _useToSet;
		registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Default accessor method for the object's name
	/// </summary>
	/// <returns></returns>
	public string GetObjectName()
	{
		// Returns the registered name, which can differ from the GameObject's name.
		return objName;
	}
	/// <summary>
	/// Sets the active status of our object, which means it can or cannot be found using
	/// GameObject.Find, but can still be held onto by the list for access/reference.
	/// This helps with object spawning recycling.
	/// </summary>
	/// <param name="_setActive">true (default) sets the item to being in use, false sets it to dormant</param>
	/// <param name="_applyImmediately">optional to call setactive() on the object itself, default true</param>
	public void SetActiveStatus(bool _setActive, bool _applyImmediately = true)
	{
		//Set our own boolean status
		currentlyInUse = _setActive;
		//Also set our object's active status to this
		if(_applyImmediately)
			registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Function for manually applying the active status
	/// </summary>
	public void ApplyActiveStatus()
	{
		// Applies the stored status, such as after SetActiveStatus was called with
		// _applyImmediately false.
		registeredGameObject.SetActive(currentlyInUse);
	}

	/// <summary>
	/// Default accessor method to the virtual data to see if this object is being used
	/// </summary>
	/// <returns>true means it is being used as registered, false means it is not</returns>
	public bool GetActiveStatus()
	{
		return currentlyInUse;
	}

	public GameObject GetGameObject()
	{
		return registeredGameObject;
	}
}
