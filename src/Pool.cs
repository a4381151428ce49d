/*
 * A reusable pool of copies of one GameObject. The constructor creates poolSize inactive copies
 * under parent, each given a PoolObject that points back to this pool. Get pops an available copy,
 * growing the pool if mutable and otherwise recycling the oldest copy in use. It then resets the
 * copy's transform to the original's, clears any Rigidbody motion, activates it and sends PoolGet.
 * Free sends PoolFree, deactivates the object and pushes it back. The all list holds every copy
 * and used holds those handed out; the PoolInit, PoolGet and PoolFree messages need no receiver.
 */
using UnityEngine;
using System.Collections;

public class Pool
{
    public Stack available; // Stack of available gameObjects.
    /// <summary>
    /// Every object this pool created; Free ignores objects not in it.
    /// </summary>
    public ArrayList all;
    /// <summary>
    /// Objects handed out by Get and not yet freed, oldest first.
    /// </summary>
    public ArrayList used;

    public int poolSize;

    public GameObject original;
    public Transform parent;
	/// <summary>
	/// When true, an empty pool grows; when false, Get recycles the oldest object still in use.
	/// </summary>
	public bool mutable = true;

    public Pool(GameObject _original, Transform _parent,int _poolSize)
    {
        poolSize = _poolSize;
        original = _original;
        parent = _parent;

        available = new Stack(poolSize);
        all = new ArrayList(poolSize);
        used = new ArrayList(poolSize);

        GameObject obj = null;
        for (int i = 0; i < poolSize; i++)
        {
            obj = Object.Instantiate(original);
            obj.transform.parent = parent;
            PoolObject poolObject = obj.AddComponent<PoolObject>();
            poolObject.pool = this;


            // The object is active only while PoolInit is sent, then stored inactive until Get.
            obj.SetActive(true);
            obj.SendMessage(("PoolInit"), poolObject, SendMessageOptions.DontRequireReceiver);
            obj.SetActive(false);

            available.Push(obj); // Put them on Stack.
            all.Add(obj);
        }
    }
    public GameObject Get()
    {
        // If the Stack is empty, instantiate an other GameObject.
        // Add it to the pool of objects so it can be reused later.
		if(available.Count == 0)
		{
			if(mutable)
			{
				GameObject obj = GameObject.Instantiate(original);
				obj.transform.parent = parent;
				PoolObject poolObject = obj.AddComponent<PoolObject>();
				poolObject.pool = this;
				obj.SetActive(true);
				obj.SendMessage(("PoolInit"), poolObject, SendMessageOptions.DontRequireReceiver);
				obj.SetActive(false);
				
				available.Push(obj);
				all.Add(obj);              
			}
			else
			{
				 // Frees used[0], the longest-held object, so the Pop below reuses it.
				 Free((GameObject)used[0]);
			}
        }
        // Stack order means the most recently freed object is reused first.
        GameObject objFree = available.Pop() as GameObject;
        Rigidbody objF_rididbody = objFree.GetComponent<Rigidbody>();

        used.Add(objFree);
        // Reset the GameObject transform values to the original values.
        objFree.transform.position = original.transform.position;
        objFree.transform.rotation = original.transform.rotation;
        objFree.transform.localScale = original.transform.localScale;

        // Clears leftover motion from the object's previous use.
        if (objF_rididbody)
        {
            objF_rididbody.isKinematic = false;
            objF_rididbody.velocity = Vector3.zero;
            objF_rididbody.angularVelocity = Vector3.zero;
        }

        objFree.SetActive(true);
        objFree.SendMessage(("PoolGet"), null, SendMessageOptions.DontRequireReceiver);
        return objFree;
    } 
    /**
     * Free up a GameObject and reuse it later.
     */
    public void Free(GameObject obj)
    {
        // Freeing an object twice, or one from another pool, does nothing.
        if (!available.Contains(obj) && all.Contains(obj))
        {
            obj.SendMessage(("PoolFree"), null, SendMessageOptions.DontRequireReceiver);
            obj.SetActive(false);
            available.Push(obj);
            used.Remove(obj);
        }
    }

    public void FreeAll()
    {
        for (int i = 0; i < all.Count; i++)
        {
            // Only objects active in the hierarchy are freed; inactive ones are skipped.
            if ((all[i] as GameObject).activeInHierarchy)
            {
                Free(all[i] as GameObject);
            }
        }
    }

}
