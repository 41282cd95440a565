using UnityEngine;

public class CycleAlpha : MonoBehaviour
{
    public float CycleLength = 1;
    public CanvasRenderer target;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // timeValue goes 0 to CycleLength and back; SmoothStep clamps to 0..1, so a CycleLength
        // above 1 holds full alpha for part of each cycle.
        var timeValue = Mathf.PingPong(Time.time, CycleLength);
         
        target.SetAlpha(Mathf.SmoothStep(0, 1, timeValue));
    }
}
