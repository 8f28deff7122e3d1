/*
 * Builds a small square quad centered on the object's origin and sized from the book width, with
 * flat -z normals and UVs spanning 0 to 1. It then assigns the quad to the MeshFilter on the same
 * GameObject.
 */
using UnityEngine;

/// <summary>
/// Corner of pages.
/// </summary>

public class PageCorner : MonoBehaviour
{
    public void InitPageCorner(Bounds inBookBounds)
    {
        // The side is 5 percent of the bounds width; a width of 4 gives a side of 0.2 and a half
        // side of 0.1.
        float sizeInner = inBookBounds.size.x * 0.05f;
        float sizeInnerHalf = sizeInner * 0.5f;

        Vector3[] vertices = new Vector3[] {
            new Vector3(-sizeInnerHalf,-sizeInnerHalf,0),
            new Vector3(sizeInnerHalf,-sizeInnerHalf,0),
            new Vector3(sizeInnerHalf,sizeInnerHalf,0),
            new Vector3(-sizeInnerHalf,sizeInnerHalf,0)
        };


        int[] triangles = new int[]{ 
            0,3,1,
            1,3,2
        };

        BookHelper.RevertTriangles(triangles);

        Vector3[] normals = new Vector3[vertices.Length];
        for(int i = 0, e = normals.Length; i < e; ++i)
        {
            normals[i] =  new Vector3( 0.0f, 0.0f, -1.0f);
        }

        Vector4[] tangents = new Vector4[vertices.Length];
        for (int i = 0, e = tangents.Length; i < e; ++i)
        {
            tangents[i] = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        }

        Vector2[] uv = new Vector2[vertices.Length];
        for(int i = 0, e = uv.Length; i < e; ++i)
        {
            Vector3 vPos = vertices[i];
            Vector2 vUV = uv[i];
            // Shifting by the half side and dividing by the side maps the left and bottom edges to
            // 0 and the right and top edges to 1.
            vUV.x = (vPos.x + sizeInnerHalf)/sizeInner;
            vUV.y = (vPos.y+sizeInnerHalf)/sizeInner;

            uv[i] = vUV; 
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.tangents = tangents;
        mesh.normals = normals;
        mesh.uv = uv;
        mesh.name = "ResizeHelper";
		mesh.RecalculateBounds();
        MeshFilter mf = (MeshFilter)GetComponent(typeof(MeshFilter));
        mf.mesh = mesh;

    }
}
