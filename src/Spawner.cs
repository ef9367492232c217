/*
 * Pools each configured prefab and spawns instances by name. Init must run before Spawn, which
 * reads the lookup Init fills, and a duplicate name makes Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour {
	public List<SpawnObject> objects = new List<SpawnObject>();
	private Dictionary<string, GameObject> rObjects = new Dictionary<string, GameObject>();

	public void Init() {
		for(int i = 0; i < objects.Count; i++) {
			rObjects.Add(objects[i].name, objects[i].prefab);
			objects[i].prefab.CreatePool(objects[i].initPool);
		}
	}

	public GameObject Spawn(string name, Vector2 position) {
		return rObjects[name].Spawn(position);
	}
}
