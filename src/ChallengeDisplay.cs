/*
 * Keeps one UI row per running challenge, keyed by challenge id, under this object's transform.
 * ChallengeHandler drives it through OnChallengeStarted, OnChallengeProgress and
 * UpdateChallengeTime. Once progress reaches its target, the row leaves the map at once and is
 * destroyed two seconds later, so later calls for that id do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class ChallengeDisplay : MonoBehaviour
{
    [SerializeField]
    private ChallengeDisplayItem m_ItemPrefab;

    /// <summary>
    /// Keys are Challenge.m_Id values, and a row stays here only while its challenge is unfinished.
    /// </summary>
    private Dictionary<string, ChallengeDisplayItem> m_ItemMap = new Dictionary<string, ChallengeDisplayItem>();

    public void OnChallengeStarted(ChallengeHandler.Challenge _challenge)
    {
        CreateChallengeItem(_challenge);
    }

    public void OnChallengeProgress(ChallengeHandler.Challenge _challenge, int _progress, int _target)
    {
        ChallengeDisplayItem item;
        if (m_ItemMap.TryGetValue(_challenge.m_Id, out item))
        {
            item.UpdateProgress(_progress, _target);

            // The row is unmapped before the delayed destroy starts, so timer or progress updates
            // during the two-second wait cannot touch an object that is about to be destroyed.
            if (_progress >= _target)
            {
                m_ItemMap.Remove(_challenge.m_Id);
                StartCoroutine(DestroyAfterDelay(item));
            }
        }
    }

    public void UpdateChallengeTime(ChallengeHandler.Challenge _challenge, float _time_left)
    {
        ChallengeDisplayItem item;
        if (m_ItemMap.TryGetValue(_challenge.m_Id, out item))
        {
            item.UpdateTimerText(_time_left);
        }
    }

    IEnumerator DestroyAfterDelay(ChallengeDisplayItem _item)
    {
        yield return new WaitForSeconds(2.0f);
        Destroy(_item.gameObject);
    }

    private void CreateChallengeItem(ChallengeHandler.Challenge _challenge)
    {
        // The item is instantiated unparented and then attached with worldPositionStays false, so
        // it takes its layout from this RectTransform instead of keeping a world position.
        ChallengeDisplayItem item = Instantiate(m_ItemPrefab.gameObject).GetComponent<ChallengeDisplayItem>();
        item.Setup(_challenge);
        item.transform.SetParent(transform, false);

        // Rebuild layout of item and parent immediately so that we get the final size below
        LayoutRebuilder.ForceRebuildLayoutImmediate(item.transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.transform as RectTransform);

        // Add throws if the id is already mapped, so each challenge id must start at most once
        // while its row is alive.
        m_ItemMap.Add(_challenge.m_Id, item);
    }
}
