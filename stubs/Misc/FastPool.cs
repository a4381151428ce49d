// Stand-in for the FastPool plug-in: a pool per prefab that hands out clones made with Object.Instantiate and
// takes them back deactivated (SetActive(false)), reusing them on the next FastInstantiate.
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    private readonly GameObject prefab;
    private readonly List<GameObject> cache = new List<GameObject>();

    internal FastPool(GameObject prefab) { this.prefab = prefab; }

    public GameObject FastInstantiate(Transform parent = null)
    {
        return FastInstantiate(prefab.transform.localPosition, prefab.transform.localRotation, parent);
    }

    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        cache.RemoveAll(c => c == null);     // destroyed with their scene
        GameObject go;
        if (cache.Count > 0) { go = cache[cache.Count - 1]; cache.RemoveAt(cache.Count - 1); }
        else go = Object.Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localRotation = rotation;
        go.SetActive(true);
        return go;
    }

    public void FastDestroy(GameObject go)
    {
        if (go == null || cache.Contains(go)) return;
        go.SetActive(false);
        cache.Add(go);
    }
}

public static class FastPoolManager
{
    private static readonly Dictionary<GameObject, FastPool> pools = new Dictionary<GameObject, FastPool>();

    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        FastPool pool;
        if (!pools.TryGetValue(prefab, out pool) && createIfNotExists) pool = CreatePool(prefab);
        return pool;
    }

    public static FastPool CreatePool(GameObject prefab, bool warmOnLoad = true, int preloadCount = 0, int capacity = 0)
    {
        FastPool pool;
        if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new FastPool(prefab);
        return pool;
    }
}
