/*
 * Recycles copies of one template GameObject. Take hands out a returned instance if there is one
 * and otherwise clones the template. Return deactivates an instance and queues it for reuse.
 * Subclasses override Instantiate to attach per-instance data when a clone is first made. Clones
 * are parented under a scene object named "_Game".
 */
using System.Collections.Generic;
using UnityEngine;
public class ObjectPool
{
    protected readonly GameObject go;
    protected readonly Vector3 _defaultPos;
    protected readonly Quaternion _defaultRo;
    private Transform _parent;

    /// <summary>
    /// Finds "_Game" by name on first use and caches its transform. If it is absent, it logs an
    /// error and returns null, so clones stay at the scene root, and the search repeats on each
    /// call.
    /// </summary>
    protected Transform Parent
    {
        get
        {
            if (_parent == null)
            {
                GameObject game = GameObject.Find("_Game");
                if (game == null)
                {
                    Debug.LogError("No gameobject called _Game found! will cause errors with pooled objects");
                }
                else
                {
                    _parent = game.transform;
                }
            }


            return _parent;
        }
    }

    List<GameObject> pool = new List<GameObject>();

    /// <summary>
    /// The template's position and rotation when the pool is built become the defaults for Take
    /// calls that leave them out.
    /// </summary>
    public ObjectPool(GameObject g)
    {
        go = g;
        _defaultPos = go.transform.position;
        _defaultRo = go.transform.rotation;
    }

    public GameObject Take()
    {
        return Take(_defaultPos, _defaultRo);
    }

    public GameObject Take(Vector3 pos)
    {
        return Take(pos, _defaultRo);
    }

    /// <summary>
    /// Reuses the oldest returned instance first. Entries that Unity has destroyed compare equal to
    /// null and are dropped by the recursive call until a live one is found or a clone is made.
    /// Reused instances are moved; new clones are created at the given pose.
    /// </summary>
    public GameObject Take(Vector3 pos, Quaternion ro)
    {
        GameObject g;

        if (pool.Count == 0)
        {
            g = Instantiate(pos, ro);
        }
        else
        {
            g = pool[0];

            pool.RemoveAt(0);

            if (g == null)
            {
                return Take(pos, ro);
            }

            g.transform.position = pos;
            g.transform.rotation = ro;
        }

        g.SetActive(true);
        return g;
    }

    protected virtual GameObject Instantiate(Vector3 pos, Quaternion ro)
    {
        GameObject g = GameObject.Instantiate<GameObject>(go, pos, ro);

        g.transform.parent = Parent;

        return g;
    }


    /// <summary>
    /// Accepts any GameObject. Deactivation fires the object's OnDisable, and the next Take
    /// re-enables it, which fires OnEnable.
    /// </summary>
    public void Return(GameObject g)
    {
        pool.Add(g);
        g.SetActive(false);

    }
}
