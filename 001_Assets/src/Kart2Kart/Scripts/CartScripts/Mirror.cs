/*
 * Gives a mirror its live image: a child camera renders into a 160 by 90 texture that is shown on
 * a copy of the child mesh's material, and OnDestroy frees both.
 */
using UnityEngine;

public class Mirror : MonoBehaviour
{
	RenderTexture texture;
	Material material;

	// Use this for initialization
	void Start ()
	{
		texture = new RenderTexture(160, 90, 24);
		this.GetComponentInChildren<Camera>().targetTexture = texture;
		material = new Material(this.GetComponentInChildren<MeshRenderer>().sharedMaterial);
		material.mainTexture = texture;
		this.GetComponentInChildren<MeshRenderer>().material = material;
	}

	void OnDestroy ()
	{
		Destroy(texture);
		Destroy(material);
	}
}
