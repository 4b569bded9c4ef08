/*
 * Builds a one-triangle mesh at startup, one unit wide and tall with its apex at the top, maps UVs
 * to the texture's bottom corners and top centre, and assigns it to the MeshFilter.
 */
using UnityEngine;

public class TriangleMesh : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Mesh mesh = new Mesh ();

		Vector3[] newVertices = {
			new Vector3 (0, 0.5f, 0),
			new Vector3 (-.5f, -.5f, 0f),
			new Vector3 (.5f, -.5f, 0f)
		};

		Vector2[] newUV = {
			new Vector2 (0.5f, 1),
			new Vector2 (0, 0),
			new Vector2 (1, 0)
		};

		// Top, bottom-right, bottom-left is clockwise seen from negative z, the side Unity renders
		// as the front.
		int[] newTriangles = {0, 2, 1};

		mesh.vertices = newVertices;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;

		mesh.RecalculateBounds ();
		mesh.RecalculateNormals ();
		mesh.name = "Triangle";

		GetComponent<MeshFilter>().mesh = mesh;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
