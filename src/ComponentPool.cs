/*
 * Wraps the base pool so each instance it creates is paired with its T component, which is found
 * once at creation and later returned by GameObject without another search.
 */
using System.Collections.Generic;
using UnityEngine;
public class ComponentPool<T> : ObjectPool where T : MonoBehaviour
{
    private Dictionary<GameObject, T> _dictionary = new Dictionary<GameObject, T>();

    public ComponentPool(GameObject g) : base(g)
    {
        
    }

    protected override GameObject Instantiate(Vector3 pos, Quaternion ro)
    {
        GameObject g = base.Instantiate(pos, ro);

        T component = g.GetComponent(typeof(T)) as T;

        _dictionary.Add(g, component);

        return g;
    }

    public T GetComponent(GameObject g)
    {
        // Only objects made by this pool's Instantiate are keys, so any other GameObject makes the
        // dictionary indexer throw KeyNotFoundException.
        return _dictionary[g];
    }
}
