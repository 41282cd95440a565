/*
 * Wraps the base pool so each instance it creates gets its own MaterialPropertyBlock, attached to
 * its MeshRenderer and kept by GameObject so callers can fetch it later and change it.
 */
using System.Collections.Generic;
using UnityEngine;
public class InstancedObjectPool : ObjectPool
{
    private Dictionary<GameObject, MaterialPropertyBlock> _blocks = new Dictionary<GameObject, MaterialPropertyBlock>();

    public InstancedObjectPool(GameObject g) : base(g)
    {

    }

    protected override GameObject Instantiate(Vector3 pos, Quaternion ro)
    {
        GameObject g = base.Instantiate(pos, ro);

        MaterialPropertyBlock block = new MaterialPropertyBlock();

        // The prefab must carry a MeshRenderer, or GetComponent returns null and this line throws.
        g.GetComponent<MeshRenderer>().SetPropertyBlock(block);

        _blocks.Add(g, block);

        return g;
    }

    public MaterialPropertyBlock GetPropertyBlock(GameObject g)
    {

        return _blocks[g];

    }
}
