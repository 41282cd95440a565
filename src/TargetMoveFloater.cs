using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A floater that uses only FloaterBase's tracking.
/// </summary>
public class TargetMoveFloater : FloaterBase
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
