/*
 * A property attribute that stores the enum type passed to its constructor.
 */
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute(Type aType)
    {
        propType = aType;
    }
}
