/*
 * Restarts its ParticleSystem every time its GameObject is enabled, which happens on each
 * ObjectPool.Take. It also lazily creates a ParticlePool that uses this GameObject as its
 * template.
 */
using UnityEngine;
public class PooledParticle : MonoBehaviour
{
    ParticleSystem _particle;

    TimelineHandler _timeline;

    ParticlePool _pool;

    public ParticlePool Pool
    {
        get
        {
            if (_pool == null)
            {
                _pool = new ParticlePool(gameObject);
            }
            return _pool;
        }
    }


    void OnEnable()
    {
        if (_particle == null)
        {
            _particle = GetComponent<ParticleSystem>();
        }

        _particle.Play();
    }

    void OnDisable()
    {

     }

    void Update()
    {

    }
}
