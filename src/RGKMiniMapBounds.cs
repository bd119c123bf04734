/*
 * Defines the rectangular world area that the minimap covers from the object's position, rotation
 * and scale, with its BoxCollider forced to unit size. Reading GenerateVertices computes the eight
 * scaled and rotated box corners and, as a side effect, stores two of them in TopLeftPosition and
 * BottomRightPosition, which RGKMiniMap reads each frame. DrawBoxMesh reads it during
 * OnDrawGizmos, which is how the corners are refreshed in the editor. In PhotoMode the box is not
 * drawn, so the corners keep their stored values while two small cubes mark them.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class RGKMiniMapBounds : MonoBehaviour
{
	public bool StaySquare = true;
	public bool PhotoMode = false;
	
	/// <summary>
	/// OnDrawGizmos resets the size to one, so the scale alone sets the extent.
	/// </summary>
	public Vector3 Size
	{
		get { return GetComponent<BoxCollider>().size; }
		set { GetComponent<BoxCollider>().size = value; }
	}

    public Vector3 TopLeftPosition = new Vector3();
    public Vector3 BottomRightPosition = new Vector3();
	
	public Vector3[] GenerateVertices
	{
		get 
		{
			// Size divided by 2 and multiplied by the scale gives the half-extent; with size 1 and
			// x scale 200, x spans 100 either side of the position. p0 to p3 lie on the −z face,
			// and p4 to p7 on the +z face.
			Vector3 p0 = new Vector3(transform.position.x - Size.x / 2.0f * transform.localScale.x, transform.position.y - Size.y / 2.0f* transform.localScale.y, transform.position.z - Size.z / 2.0f* transform.localScale.z);
			Vector3 p1 = new Vector3(transform.position.x - Size.x / 2.0f* transform.localScale.x, transform.position.y + Size.y / 2.0f* transform.localScale.y, transform.position.z - Size.z / 2.0f* transform.localScale.z);
			Vector3 p2 = new Vector3(transform.position.x + Size.x / 2.0f* transform.localScale.x, transform.position.y + Size.y / 2.0f* transform.localScale.y, transform.position.z - Size.z / 2.0f* transform.localScale.z);
			Vector3 p3 = new Vector3(transform.position.x + Size.x / 2.0f* transform.localScale.x, transform.position.y - Size.y / 2.0f* transform.localScale.y, transform.position.z - Size.z / 2.0f* transform.localScale.z);
			
			Vector3 p4 = new Vector3(transform.position.x - Size.x / 2.0f* transform.localScale.x, transform.position.y - Size.y / 2.0f* transform.localScale.y, transform.position.z + Size.z / 2.0f* transform.localScale.z);
			Vector3 p5 = new Vector3(transform.position.x - Size.x / 2.0f* transform.localScale.x, transform.position.y + Size.y / 2.0f* transform.localScale.y, transform.position.z + Size.z / 2.0f* transform.localScale.z);
			Vector3 p6 = new Vector3(transform.position.x + Size.x / 2.0f* transform.localScale.x, transform.position.y + Size.y / 2.0f* transform.localScale.y, transform.position.z + Size.z / 2.0f* transform.localScale.z);
			Vector3 p7 = new Vector3(transform.position.x + Size.x / 2.0f* transform.localScale.x, transform.position.y - Size.y / 2.0f* transform.localScale.y, transform.position.z + Size.z / 2.0f* transform.localScale.z);
			
            // Turns each corner about the centre so the area follows the object's rotation.
            p0 = RotateAroundPoint(p0, transform.position, transform.rotation);
            p1 = RotateAroundPoint(p1, transform.position, transform.rotation);
            p2 = RotateAroundPoint(p2, transform.position, transform.rotation);
            p3 = RotateAroundPoint(p3, transform.position, transform.rotation);
            p4 = RotateAroundPoint(p4, transform.position, transform.rotation);
            p5 = RotateAroundPoint(p5, transform.position, transform.rotation);
            p6 = RotateAroundPoint(p6, transform.position, transform.rotation);
            p7 = RotateAroundPoint(p7, transform.position, transform.rotation);

            // With no rotation, the position at the origin and scale (200, 10, 200), TopLeft
            // becomes (−100, −5, 100) and BottomRight becomes (100, −5, −100).
            this.TopLeftPosition = p4;
            this.BottomRightPosition = p3;

            return new Vector3[]
            { p0, p1, p2, p3, p4, p5, p6, p7};
        }
	}
	
	public Color color = new Color(255f,0f,0f,0.3f);
	
	void OnDrawGizmos()
	{
		
		staySquare();
        
		if(!PhotoMode)
			DrawBoxMesh();
		else
		{
			Gizmos.DrawCube(this.TopLeftPosition, Vector3.one * (transform.localScale.x / 50));
			Gizmos.DrawCube(this.BottomRightPosition, Vector3.one * (transform.localScale.x/50));
		}
	
		// Resetting the size and centre after every gizmo draw keeps the scale the only source of
		// the area's extent.
		GetComponent<BoxCollider>().size = Vector3.one;
		GetComponent<BoxCollider>().center = Vector3.zero;
	}
	
	/// <summary>
	/// Keeps the collider a trigger so it never blocks physics.
	/// </summary>
	void Update()
	{
		BoxCollider bc = GetComponent<BoxCollider>();
		
		if(!bc.isTrigger)
			bc.isTrigger = true;
	}
	
	/// <summary>
	/// Runs on every gizmo draw. Z scale is recomputed from x each time, so with x at 200 it stays
	/// 200 or 100 and does not keep shrinking.
	/// </summary>
	void staySquare()
	{
		Vector3 ls = transform.localScale;
		
		if(StaySquare)
			transform.localScale = new Vector3(ls.x, ls.y, ls.x);
		else
			transform.localScale = new Vector3(ls.x, ls.y, ls.x/2);
	}
	
	/// <summary>
	/// Builds a temporary mesh and material on every call, draws them once for each shader pass,
	/// then destroys both.
	/// </summary>
	void DrawBoxMesh()
	{
		Mesh mesh = new Mesh();
		mesh.hideFlags = HideFlags.HideAndDontSave;
		
		Material mat = new Material(Shader.Find("Custom/TranspUnlit"));
		mat.hideFlags = HideFlags.HideAndDontSave;
		mat.color = color;
		
		mesh.vertices = GenerateVertices;
		// Each triangle also appears with reversed winding, so the box shows from inside and
		// outside.
		mesh.triangles = new int[] 
		{
			0, 2, 1, //face front
			1, 2, 0,
			0, 2, 3,
			3, 2, 0,
			4, 6, 5, //face back
			5, 6, 4,
			4, 6, 7,
			7, 6, 4,
			0, 5, 1, //face top
			1, 5, 0,
			0, 5, 4,
			4, 5, 0,
			1, 6, 5, //face right
			5, 6, 1,
			1, 6, 2,
			2, 6, 1,
			0, 7, 4, //face left
			4, 7, 0,
			0, 7, 3,
			3, 7, 0,
			2, 7, 6, //face bottom
			6, 7, 2,
			2, 7, 3,
			3, 7, 2
		};
		
		// The UVs are the vertices' world x/z.
		Vector3[] vertices = mesh.vertices;
		
		Vector2[] uv = new Vector2[vertices.Length];
		for(int i = 0; i < uv.Length; i++)
		{
		  uv[i] = new Vector2(vertices[i].x, vertices[i].z);
		}
		mesh.uv = uv;
 
		mesh.RecalculateNormals();
		
		for(int i = 0; i < mat.passCount; i++)
		{
		  if(mat.SetPass(i))
		  {
		    // The identity matrix is used because the vertices are already in world space.
		    Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
		  }
		}
		
		DestroyImmediate(mat);
		DestroyImmediate(mesh);
	}
	
	/// <summary>
	/// Rotates the offset from the pivot and adds the pivot back.
	/// </summary>
	static Vector3 RotateAroundPoint (Vector3 point, Vector3 pivot, Quaternion rotation)
	{
		return rotation * ( point - pivot) + pivot;
	}	
}
