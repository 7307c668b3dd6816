/*
 * Plain serializable record of one powerup's settings, with no behavior of its own.
 */
using UnityEngine;
using System;

/// <summary>
/// Lets Unity serialize and edit these fields when the class is used in a component.
/// </summary>
[Serializable]
public class BasePowerup
{
	public float duration;
	public float stat1;
	public string name;	
	public string modelName;
	public string pickupName;
	public GameObject effectModel;
	public float frequency;
	public float lastSpawnTime;
}
