/*
 * Forwards the relative velocity of each collision with a layer-9 object to m_Actor's
 * RagdollImpact.
 */
using UnityEngine;

public class RagdollCollisionDetector : MonoBehaviour {

    public Actor m_Actor;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer == 9)
        {
            m_Actor.RagdollImpact(collision.relativeVelocity);
        }
    }
	
}
