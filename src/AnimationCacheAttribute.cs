/*
 * Memberless Unity PropertyAttribute, applied as a marker to string fields in the data assets.
 */
using UnityEngine;

public class AnimationCacheAttribute : PropertyAttribute
{
}
