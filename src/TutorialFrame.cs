/*
 * Component that holds a tutorial name in a public field.
 */
using UnityEngine;

public class TutorialFrame : MonoBehaviour
{
    public string m_TutorialName;
}
