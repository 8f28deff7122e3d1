/*
 * Builds a flat square quad centred on the local origin and assigns it to this object's
 * MeshFilter. The square's side is 8% of the book bounds' width, and it faces -Z.
 */
using UnityEngine;

public class CloseBook : MonoBehaviour
{
  public void InitCloseBook(Bounds inBookBounds)
  {
    float tileSize = inBookBounds.size.x * 0.08f;

    float halfTile = tileSize * 0.5f;

    Vector3[] vertices = new Vector3[4];

    vertices[0] = new Vector3(-halfTile, -halfTile);
    vertices[1] = new Vector3(halfTile, -halfTile);
    vertices[2] = new Vector3(halfTile, halfTile);
    vertices[3] = new Vector3(-halfTile, halfTile);

    // Two triangles share the diagonal between vertices 1 and 3, covering the quad from corner 0
    // to corner 2.
    int[] triangles = new int[] { 0, 3, 1, 1, 3, 2 };
    BookHelper.RevertTriangles(triangles);

    Vector3[] normals = new Vector3[vertices.Length];
    for (int vertexIndex = 0, verticesCount = normals.Length; vertexIndex < verticesCount; ++vertexIndex)
    {
      normals[vertexIndex] = new Vector3(0, 0, -1);
    }

    Vector4[] tangents = new Vector4[vertices.Length];
    for (int tangentIndex = 0, tangentCount = tangents.Length; tangentIndex < tangentCount; ++tangentIndex)
    {
      // Every vertex gets the same tangent along +X with handedness -1, matching the single flat
      // normal.
      tangents[tangentIndex] = new Vector4(1, 0, 0, -1);
    }

    Vector2[] uvs = new Vector2[vertices.Length];
    for (int uvIndex = 0, uvCount = uvs.Length; uvIndex < uvCount; ++uvIndex)
    {
      Vector3 vert = vertices[uvIndex];
      Vector2 newUV = uvs[uvIndex];
      // Maps each corner to 0 or 1. For bounds 10 wide, tileSize is 0.8 and halfTile is 0.4, so x
      // = 0.4 gives (0.4 + 0.4) / 0.8 = 1.
      newUV.x = (vert.x + halfTile) / tileSize;
      newUV.y = (vert.y + halfTile) / tileSize;
      uvs[uvIndex] = newUV;
    }

    Mesh newBookMesh = new Mesh();
    newBookMesh.vertices = vertices;
    newBookMesh.triangles = triangles;
    newBookMesh.tangents = tangents;
    newBookMesh.normals = normals;
    newBookMesh.uv = uvs;

    newBookMesh.name = "CloseBook";
    // Runs after the vertices are assigned, so the bounds enclose the new quad.
    newBookMesh.RecalculateBounds();

    MeshFilter meshFilter = GetComponent<MeshFilter>();
    meshFilter.mesh = newBookMesh;
  }
}
