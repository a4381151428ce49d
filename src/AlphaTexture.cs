/*
 * Tints the renderer's material white at half opacity.
 */
using UnityEngine;

public class AlphaTexture : MonoBehaviour
{
	void Start () {
		GetComponent<Renderer>().material.color = new Color(1,1,1,0.5f);
	}
}
