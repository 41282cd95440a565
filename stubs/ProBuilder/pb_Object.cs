// Stand-in for ProBuilder.Core.pb_Object (ProBuilder 3 mesh component): keeps vertices, uvs and colours; ToMesh/Refresh copy them into the MeshFilter's mesh.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProBuilder.Core
{
    public class pb_Object : MonoBehaviour
    {
        [SerializeField] private Vector3[] _vertices = new Vector3[0];
        [SerializeField] private Vector2[] _uv;
        [SerializeField] private List<Vector4> _uv3;
        [SerializeField] private Color[] _colors;

        public int vertexCount { get { return _vertices == null ? 0 : _vertices.Length; } }

        public bool hasUv3 { get { return _uv3 != null && _uv3.Count > 0; } }

        public List<Vector4> uv3 { get { return _uv3; } }

        /// <summary>Channel 0 is uv (x, y kept), channel 2 is uv3; channel 1 is the lightmap channel and is refused, as are others.</summary>
        public void SetUVs(int channel, List<Vector4> uvs)
        {
            if (channel == 0)
            {
                _uv = uvs == null ? null : uvs.ConvertAll(v => new Vector2(v.x, v.y)).ToArray();
            }
            else if (channel == 2)
            {
                _uv3 = uvs == null ? null : new List<Vector4>(uvs);
            }
            else
            {
                throw new ArgumentOutOfRangeException("channel", "the stand-in keeps uv channels 0 and 2");
            }
        }

        /// <summary>Writes the positions into the MeshFilter's shared mesh (a new mesh when it has none).</summary>
        public void ToMesh()
        {
            Mesh mesh = TargetMesh();
            if (mesh != null) mesh.vertices = _vertices;
        }

        /// <summary>Writes uv, uv3 and colours into the MeshFilter's shared mesh where their count matches the vertices.</summary>
        public void Refresh()
        {
            Mesh mesh = TargetMesh();
            if (mesh == null) return;
            int n = vertexCount;
            if (_uv != null && _uv.Length == n) mesh.uv = _uv;
            if (_uv3 != null && _uv3.Count == n) mesh.uv3 = _uv3.ConvertAll(v => new Vector2(v.x, v.y)).ToArray();
            if (_colors != null && _colors.Length == n) mesh.colors = _colors;
        }

        Mesh TargetMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null) return null;
            if (filter.sharedMesh == null) filter.sharedMesh = new Mesh { name = "pb_Mesh" + GetInstanceID() };
            return filter.sharedMesh;
        }
    }
}
