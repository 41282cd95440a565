/*
 * A pool that adds nothing to ObjectPool; PooledParticle creates one with its own object as
 * template.
 */
using UnityEngine;
public class ParticlePool : ObjectPool
{

    public ParticlePool(GameObject g) : base(g)
    {

    }

}
