/*
 * Reuses instances of one prefab through a first-in, first-out queue. Instanciate hands out a
 * parked object or creates a new one, and Recycle deactivates an object and parks it under the
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour {
    private GameObject prefab;
    private Queue<GameObject> pool;
	
    public GameObject Prefab {
        get { return prefab; }
        set { prefab = value; }
    }
	
    public int Count {
        get { return pool.Count; }
    }
	
    public void Awake() {
        pool = new Queue<GameObject>();
    }
	
    public GameObject Instanciate(Vector3 position, Quaternion rotation) {
        GameObject obj;
		
        if(pool.Count < 1) {
            obj = Instantiate(prefab, position, rotation) as GameObject;
        }
        else {
            obj = pool.Dequeue();
            obj.transform.parent = null;
			obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActiveRecursively(true);
			// Unity runs Start only once per component, so reused objects are sent it again by
			// message to reinitialize.
			obj.SendMessage("Start",SendMessageOptions.DontRequireReceiver);
        }
		
        return obj;
    }
	
    public void Recycle(GameObject obj) {
        obj.SetActiveRecursively(false);
        obj.transform.parent = gameObject.transform;
        pool.Enqueue(obj);
    }
}
