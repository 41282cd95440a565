/*
 * Declares a MonoBehaviour with no members, so it adds no behavior.
 */
using UnityEngine;
using Rewired;

public class UnlockManager : MonoBehaviour
{
}
