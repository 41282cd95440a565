/*
 * Declares a UIScreen subclass that adds no members of its own.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class MetagameUIScreen : UIScreen
{
}
