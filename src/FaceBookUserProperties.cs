/*
 * Holds a nickname and id taken from a two-element string array.
 */
using System;
using UnityEngine;

[Serializable]
public class FaceBookUserProperties
{
    public string nickname;
    public string Id;

    /// <summary>
    /// value must have at least two elements: index 0 is the nickname, index 1 the id.
    /// </summary>
    public FaceBookUserProperties(string[] value)
    {
        nickname = value[0];
        Id = value[1];
    }
}
