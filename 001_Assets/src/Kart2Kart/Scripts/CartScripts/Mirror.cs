using UnityEngine;

public class Mirror : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		RenderTexture texture = new RenderTexture(160, 90, 24);
		this.GetComponentInChildren<Camera>().targetTexture = texture;
		Material material = new Material(this.GetComponentInChildren<MeshRenderer>().material);
		material.mainTexture = texture;
		this.GetComponentInChildren<MeshRenderer>().material = material;
	}
}
