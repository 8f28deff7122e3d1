/*
 * On Awake, this component clones the SkinnedMeshRenderer's shared mesh and appends the geometry
 * of each attached SkinnedMeshRenderer to that clone. Each attachment's bone weights are remapped,
 * by bone name, onto this renderer's bone list. Optional per-vertex channels are padded so that
 * every channel stays aligned with the vertex list. The result is a single submesh that this one
 * renderer draws.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

[AddComponentMenu("Utils/MeshCombiner")]
public class MeshCombiner : MonoBehaviour 
{
    public Attachement[] m_Attachements = null;

    void Awake() 
    {
        Attach();
    }

    void Attach() 
    {
        var mainMesh = GetComponent<SkinnedMeshRenderer>();
        // m_Attachements must not be null, because its Length is read here. Instantiate makes a
        // copy so the edits don't change the mesh asset that other renderers share.
        if (mainMesh && mainMesh.sharedMesh && m_Attachements.Length > 0)
        {
            mainMesh.sharedMesh = (Mesh)Object.Instantiate(mainMesh.sharedMesh);
            AttachMeshes(mainMesh.sharedMesh, m_Attachements);
        }
    }

    /// <summary>
    /// Searches this renderer's bones in order and returns the first one whose name matches.
    /// Returns -1 when there is no renderer or no match.
    /// </summary>
    int FindBoneIndex(string boneId)
    {
        var mainMesh = GetComponent<SkinnedMeshRenderer>();
        if (mainMesh != null)
        {
            for (int i = 0; i < mainMesh.bones.Length; ++i)
            {
                if (mainMesh.bones[i].name == boneId)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Copies every channel of the base mesh into lists, then appends each attachment's channels.
    /// Triangle indices are shifted by the vertex count before that attachment. Example: if the
    /// base has 100 vertices, attachment index 5 becomes 105.
    /// </summary>
    void AttachMeshes(Mesh mesh, Attachement[] attachements) 
    {
        var vertices = mesh.vertices;
        var normals = mesh.normals;
        var boneWeights = mesh.boneWeights;
        var colors = mesh.colors32;
        var tangents = mesh.tangents;
        var uvs = mesh.uv;
        var uvs1 = mesh.uv2;
        var indices = mesh.triangles;

        var v = new List<Vector3>(vertices);
        var n = new List<Vector3>(normals);
        var bw = new List<BoneWeight>(boneWeights);
        var c = new List<Color32>(colors);
        var t = new List<Vector4>(tangents);
        var u = new List<Vector2>(uvs);
        var u1 = new List<Vector2>(uvs1);
        var i = new List<int>(indices);

        for (int idx = 0; idx < attachements.Length; ++idx) 
        {
            var attachement = attachements[idx];
            var skin = attachement.m_Mesh;
            if (skin != null)
            {
                var mesh1 = attachement.m_Mesh.sharedMesh;
                var vertices1 = mesh1.vertices;
                var normals1 = mesh1.normals;
                var boneWeights1 = mesh1.boneWeights;
                var colors1 = mesh1.colors32;
                var tangents1 = mesh1.tangents;
                var uvs2 = mesh1.uv;
                var uvs3 = mesh1.uv2;
                var indices1 = mesh1.triangles;
                int vertexBase = v.Count;

                // translate bone indices to parent skeleton space
                var localBoneMapping = new int[skin.bones.Length];
                int bw_idx, localIdx;
                for (bw_idx = 0; bw_idx < localBoneMapping.Length; ++bw_idx)
                {
                    localBoneMapping[bw_idx] = localIdx = FindBoneIndex(skin.bones[bw_idx].name);
                    if (localIdx < 0)
                    {
                        Debug.LogError("Bone " + skin.bones[bw_idx].name + " not found in parent mesh");
                    }
                }

                for (bw_idx = 0; bw_idx < boneWeights1.Length; ++bw_idx)
                {
                    // A weight that points to an unmatched bone is moved to bone 0 with weight 0.
                    // This drops that influence instead of leaving an index of -1.
                    localIdx = localBoneMapping[boneWeights1[bw_idx].boneIndex0];
                    boneWeights1[bw_idx].boneIndex0 = localIdx;
                    if (localIdx < 0)
                    {
                        boneWeights1[bw_idx].boneIndex0 = 0;
                        boneWeights1[bw_idx].weight0 = 0;
                    }
                    localIdx = localBoneMapping[boneWeights1[bw_idx].boneIndex1];
                    boneWeights1[bw_idx].boneIndex1 = localIdx;
                    if (localIdx < 0)
                    {
                        boneWeights1[bw_idx].boneIndex1 = 0;
                        boneWeights1[bw_idx].weight1 = 0;
                    }
                    localIdx = localBoneMapping[boneWeights1[bw_idx].boneIndex2];
                    boneWeights1[bw_idx].boneIndex2 = localIdx;
                    if (localIdx < 0)
                    {
                        boneWeights1[bw_idx].boneIndex2 = 0;
                        boneWeights1[bw_idx].weight2 = 0;
                    }
                    localIdx = localBoneMapping[boneWeights1[bw_idx].boneIndex3];
                    boneWeights1[bw_idx].boneIndex3 = localIdx;
                    if (localIdx < 0)
                    {
                        boneWeights1[bw_idx].boneIndex3 = 0;
                        boneWeights1[bw_idx].weight3 = 0;
                    }
                }

                v.AddRange(vertices1);
                n.AddRange(normals1);
                bw.AddRange(boneWeights1);
                // Colors, tangents and both UV sets may be missing on either side. The fill values
                // keep each list the same length as v once the channel exists anywhere.
                AppendAttribute(c, colors1, vertexBase, vertices1.Length, new Color32(255, 255, 255, 255));
                AppendAttribute(t, tangents1, vertexBase, vertices1.Length, new Vector4(1, 0, 0, 1));
                AppendAttribute(u, uvs2, vertexBase, vertices1.Length, Vector2.zero);
                AppendAttribute(u1, uvs3, vertexBase, vertices1.Length, Vector2.zero);

                foreach (int i1 in indices1) 
                {
                    i.Add(i1 + vertexBase);
                }
            }
        }
        mesh.vertices = v.ToArray();
        mesh.normals = n.ToArray();
        mesh.boneWeights = bw.ToArray();
        mesh.colors32 = c.ToArray();
        mesh.tangents = t.ToArray();
        mesh.uv = u.ToArray();
        mesh.uv2 = u1.ToArray();
        // mesh.triangles gathered the triangles of every submesh, so all geometry goes into
        // submesh 0. The count is then cut down to one.
        mesh.SetIndices(i.ToArray(), MeshTopology.Triangles, 0);
        mesh.subMeshCount = 1;
    }

    /// <summary>
    /// Appends an optional per-vertex attribute, filling missing ranges so the list stays aligned
    /// with the vertex list. Nothing is added while neither side has the attribute.
    /// </summary>
    private static void AppendAttribute<T>(List<T> list, T[] src, int baseCount, int count, T fill)
    {
        // Example: the base has 100 vertices and no colors, and an attachment has 20 colored
        // vertices. The list gets 100 fills, then the 20 source colors. A source whose length
        // differs from count gets count fills instead.
        if (src.Length == 0 && list.Count == 0)
        {
            return;
        }
        while (list.Count < baseCount)
        {
            list.Add(fill);
        }
        if (src.Length == count)
        {
            list.AddRange(src);
        }
        else
        {
            for (int k = 0; k < count; ++k)
            {
                list.Add(fill);
            }
        }
    }

    /// <summary>
    /// Serializable so that the inspector can fill m_Attachements with the renderers to merge.
    /// </summary>
    [Serializable]
    public class Attachement 
    {
        public SkinnedMeshRenderer m_Mesh = null;
    }
}
