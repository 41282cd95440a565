using UnityEngine;

/// <summary>
/// Subclasses run in the editor as well, so themed values are applied when the scene is edited.
/// </summary>
[ExecuteInEditMode]
public abstract class DataboundProperty : MonoBehaviour
{
    protected abstract void ApplyData();

	// Use this for initialization
	void Awake()
    {
        this.ApplyData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Public entry point so other code can re-apply the data after changing fields, as the credits
    /// screen does after setting Text.
    /// </summary>
    public void Apply()
    {
        this.ApplyData();
    }
}
