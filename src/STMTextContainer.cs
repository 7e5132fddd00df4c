/*
 * Wraps a single string, set by the constructor, in an object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets Unity serialize it inside other serialized objects.
/// </summary>
[Serializable]
public class STMTextContainer 
{
    public String text;

    public STMTextContainer(string text)
    {
        this.text = text;
    }
}
