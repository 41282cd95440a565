/*
 * Serializable holder for one list of integers, so Unity can store it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoomLink
{
    [SerializeField]
    public List<int> m_LinkList = new List<int>();
}
