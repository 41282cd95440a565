using UnityEngine;

/// <summary>
/// Base for effects the timeline steps by hand so they can be paused, replayed and saved.
/// </summary>
public class EffectObject : MonoBehaviour
{
    //do not rely on time being the same delta_time every frame
    //use delta_time for movement and time logic
    public virtual void Step(float delta_time) { }

    public virtual SaveEffectObject GetSaveEffectObject()
    {
        return new SaveEffectObject();
    }

    public virtual void DestroyEffect() { }
}
