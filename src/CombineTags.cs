/*
 * On Awake, merges the meshes of every object that has the given tag into one mesh on this object,
 * keeping each object's world placement. It then hides the original objects and hands the merged
 * mesh to any MeshCollider on this object.
 */
using UnityEngine;

[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class CombineTags : MonoBehaviour
{
	[SerializeField] string _tag;
	
	void Awake ()
	{
		GameObject[] objects = GameObject.FindGameObjectsWithTag(_tag);
		if (objects.Length > 0)
		{
			CombineInstance[] combine = new CombineInstance[objects.Length];
			
			int i = 0;
			while (i < objects.Length) {
				// Every tagged object must have a MeshFilter, or this line throws.
				combine[i].mesh = objects[i].GetComponent<MeshFilter>().sharedMesh;
				combine[i].transform = objects[i].transform.localToWorldMatrix;
				objects[i].gameObject.SetActive (false);
				i++;
			}
			
			MeshFilter filter = transform.GetComponent<MeshFilter>();
			filter.mesh = new Mesh();
			
			// Submeshes are merged into one, and each object's world matrix is applied to its
			// vertices.
			filter.mesh.CombineMeshes(combine, true, true);
			
			MeshCollider collider = transform.GetComponent < MeshCollider >();
			if(collider != null) {
				collider.sharedMesh = filter.mesh;
			}
			
			transform.gameObject.SetActive (true);
			Debug.Log (objects.Length + " " + _tag + " object meshes combined");
		}
	}
}
