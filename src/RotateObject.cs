/*
 * Each frame turns the object about its z axis, at a rate set by speed and a sign set by
 * direction.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {

	public float speed;

	public string direction;

	private void Update () 
	{
		if (direction == "left" || direction == string.Empty)
		{
			// Rotate takes degrees and deltaTime makes it per second, so speed 1 gives 6 degrees a
			// second, one turn a minute.
			gameObject.transform.Rotate(0, 0, 6 * speed * Time.deltaTime);
		}
		else
		{
			// A null direction matches neither test above, so it lands here and spins the negative
			// way.
			gameObject.transform.Rotate(0, 0, - 6 * speed * Time.deltaTime);
		}
	}
}
