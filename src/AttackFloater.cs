/*
 * Shows a floating text label above a world target that drifts up the screen and then removes
 * itself. Spawn creates it from a prefab, InitializeValues fills it in and starts the drift, and
 * FloaterBase keeps it placed over its target each frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AttackFloater : FloaterBase
{
    [SerializeField]
	private TextMeshProUGUI m_MainText;

    public void InitializeValues(string value)
    {
        m_MainText.text = value;

        m_WorldOffset = new Vector3(0, 1.7f, 0);

        StartCoroutine(Float());
    }

    IEnumerator Float()
    {
        yield return null;

        float duration = 3.0f;
        float timer = 0.0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;

            // The offset rises 15 pixels per second, so over the 3-second lifetime the label
            // climbs about 45 pixels before the object is destroyed.
            m_ScreenOffset += new Vector3(0, 15f, 0f) * Time.deltaTime;

            yield return null;
        }


        Destroy(gameObject);
    }

    public static AttackFloater Spawn()
    {
        return Instantiate(Resources.Load("Actor/Prefabs/AttackFloater", typeof(GameObject)) as GameObject).GetComponent<AttackFloater>();
    }

}
