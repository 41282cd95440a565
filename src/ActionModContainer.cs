/*
 * Serializable record linking an action definition name to its valid modifiers and to combined
 * description, health, focus, stun and hit text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActionModContainer
{
	[SerializeField] public string m_ActionDefName;
	[SerializeField] public List<ActionModifier> m_ValidModifiers;
	[SerializeField] public string m_CombinedDescriptions;
	[SerializeField] public string m_CombinedHealthStrings;
	[SerializeField] public string m_CombinedFocusStrings;
	[SerializeField] public string m_CombinedStunStrings;
	[SerializeField] public string m_CombinedHitStrings;
}
