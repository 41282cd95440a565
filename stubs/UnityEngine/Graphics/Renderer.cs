// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer (engine components): keep materials, shadow mode, property block, bones; bounds come from the mesh and transform; draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Arrays and the block are replaced, never changed in place, so a copied component shares nothing mutable.
        Material[] m_Materials = new Material[0];
        MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>Like the engine: the first read replaces the shared material with a copy named "... (Instance)" owned by this renderer.</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>World-space box around the mesh (or line) bounds; an empty box at the position when there is none.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds b;
                return TryGetWorldBounds(out b) ? b : new Bounds(transform.position, Vector3.zero);
            }
        }

        /// <summary>Copies the block's values onto this renderer (null clears them).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = new MaterialPropertyBlock();
            m_Block.CopyFrom(properties);
        }

        /// <summary>Mesh-space bounds; false when there is nothing to bound.</summary>
        internal virtual bool TryGetLocalBounds(out Bounds b)
        {
            b = default(Bounds);
            return false;
        }

        internal virtual bool TryGetWorldBounds(out Bounds b)
        {
            Bounds local;
            b = default(Bounds);
            if (!TryGetLocalBounds(out local)) return false;
            Vector3 c = local.center, e = local.size * 0.5f;
            var points = new Vector3[8];
            for (int i = 0; i < 8; i++)
                points[i] = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
            b = Enclose(points);
            return true;
        }

        internal static Bounds Enclose(Vector3[] points)
        {
            Vector3 min = points[0], max = points[0];
            foreach (var p in points)
            {
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        void SetFirst(Material m)
        {
            var a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
            a[0] = m;
            m_Materials = a;
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m == null || ReferenceEquals(m.m_InstanceOwner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.m_InstanceOwner = this;
            var a = (Material[])m_Materials.Clone();
            a[i] = copy;
            m_Materials = a;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }

        internal override bool TryGetLocalBounds(out Bounds b)
        {
            var filter = GetComponent<MeshFilter>();
            b = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : default(Bounds);
            return filter != null && filter.sharedMesh != null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] m_Bones = new Transform[0];

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; }

        internal override bool TryGetLocalBounds(out Bounds b)
        {
            b = sharedMesh != null ? sharedMesh.bounds : default(Bounds);
            return sharedMesh != null;
        }
    }
}
