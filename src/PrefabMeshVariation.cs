using UnityEngine;
using UnityEngine.Rendering;

using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Marks a set of mesh objects that share one group value. That value is added into their vertex
/// colour blue channel.
/// </summary>
public class EdgeGroup : MonoBehaviour {
  public static EdgeGroup[] Groups {
    get {
      // This searches the whole scene on every read, so keep it out of per-frame code.
      return FindObjectsOfType<EdgeGroup>();
    }  
  }

  public static int NextEdgeValue {
    get {
      _nextEdge++;
      _nextEdge = MathUtil.Wrap(_nextEdge, 1, 50);
      return _nextEdge;
    }
  }

  static int NextGroupValue {
    get {
      // 100-120 so won't fuck up edge highlighting

      _nextGroupValue++;
      _nextGroupValue = MathUtil.Wrap(_nextGroupValue, 100, 120);
      return _nextGroupValue;
    }
  }

  public int Value {
    get {
      // -1 means the value hasn't been taken yet. Each group takes one once, on first read.
      if (_groupValue == -1) {
        _groupValue = NextGroupValue;
      }

      return _groupValue;
    } 
  }

  [SerializeField] private List<GameObject> _meshes;
  public List<GameObject> Meshes {
    get { return _meshes; }
  }

  // 1-50 so not to fuck up colour values

  static int _nextEdge = 1;
  static int _nextGroupValue = 150;

  int _groupValue = -1;
}

/// <summary>
/// Adds per-object and per-group offsets to the blue vertex colour. Each time it starts from a
/// reference copy, so repeated Set calls don't stack up.
/// </summary>
public class PrefabMeshVariation : GeneratedMeshBase {
  [SerializeField] private Mesh _referenceMesh;
  [SerializeField] private bool _individualiseEdges;

  void Awake() {
    Set();
  }

  [ContextMenu("Set")]
  public void Set() {
    if (_referenceMesh == null) {
      PopulateFields();
    }

    // Example: an edge value of 3 plus one group of 111 gives a delta of 114. A zero delta leaves
    // the mesh as it is.
    float delta = _individualiseEdges ? EdgeGroup.NextEdgeValue : 0;

    foreach (EdgeGroup g in EdgeGroup.Groups) {
      if (g.Meshes.Contains(gameObject)) {
        delta += g.Value;
      }
    }

    if (delta == 0) {
      return;
    }

    // When materials and submeshes don't line up, instanced materials can't be matched to
    // submeshes, so every submesh is shifted.
    if (Renderer.sharedMaterials.Length != mesh.subMeshCount) {
      Debug.LogWarning(name + " doesn't have matching submesh count and materials, just using vertex colors", gameObject);

      for(int i = 0; i < mesh.subMeshCount; i++) {
        SetVerts(delta, i);
      }
      return;
    }

    for(int i = 0; i < mesh.subMeshCount; i++) {
      // Submeshes drawn with an instanced material keep their original colours.
      if (!Renderer.sharedMaterials[i].IsInstancedMaterial()) {
        SetVerts(delta, i);
      }
    }
  }

  void SetVerts(float edgeDelta, int subMeshIndex) {
    // Distinct makes sure a vertex shared by several triangles is shifted only once for this
    // submesh.
    int[] indices = _referenceMesh.GetTriangles(subMeshIndex).ToList().Distinct().ToArray();

    // Reading from the reference mesh means the delta is applied to the original colours, not to
    // an earlier result. A reference without a full set of colours starts from white.
    var evalues = MaskUVEncoder.GetVertexColors(_referenceMesh);
    for (int i = 0; i < indices.Length; i++) {
      evalues[indices[i]].b += edgeDelta;
    }

    mesh.colors = evalues;
  }

  public override void PopulateFields() {
    if (_referenceMesh != null && _referenceMesh == mesh) {
      Debug.LogError(name + "'s reference mesh has been incorrectly assigned!", gameObject);
    }

    bool populateReference = false;

    if (_referenceMesh == null) {
      // The first time through, the filter's current mesh becomes the reference. It is then copied
      // into the generated mesh so the reference stays unchanged.
      _referenceMesh = GetComponent<MeshFilter>().sharedMesh;
      populateReference = true;
    }

    base.PopulateFields();

    if (populateReference) {
      MeshUtil.Copy(_referenceMesh, mesh);
      // Colours are needed for the blue offsets. Without a full set, every vertex starts at white.
      if (!ArrayUtil.IsCorrectLength(mesh.colors, mesh.vertexCount)) {
        Color[] colors = new Color[mesh.vertexCount];
        ArrayUtil.Populate<Color>(colors, Color.white);
        mesh.colors = colors;
      }
    }
  }

  public float _testFloat = 1;

  protected override ShadowCastingMode CastShadows {
    get { return Renderer.shadowCastingMode; }
  }
}
