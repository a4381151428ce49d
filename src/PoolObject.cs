using UnityEngine;

public class PoolObject : MonoBehaviour 
{
	public Pool pool;

	/**
	 * Call the parent pool (Pool) to free this gameObject for being reused.
	 */
	public void Free()
	{
		pool.Free(gameObject);
	}
}
