/*
 * Asset whose Set enables or disables every Renderer found by FindObjectsOfType whose
 * sharedMaterial is one of the listed materials.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Garnetra Games/Material/Toggle Materials In Editor")]
public class ToggleMaterialsInEditor : ScriptableObject
{
    [SerializeField] private Material[] m_materials = null;

    public void Set()
    {
        Debug.Log("Trying to set");
        // Enables the matching renderers in play mode and disables them otherwise.
        Set(Application.isPlaying);
    }

    public void Set(bool b)
    {
        Renderer[] renderers = GameObject.FindObjectsOfType<Renderer>();

        foreach (Material material in m_materials)
        {
            foreach (Renderer rend in renderers)
            {
                // Only sharedMaterial, the first slot, is compared.
                if (rend.sharedMaterial == material)
                    rend.enabled = b;
            }
        }
    }
}
