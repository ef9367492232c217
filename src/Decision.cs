/*
 * Serializable choice entry: multi-line text plus an onSelected string, edited in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Decision
{
    [TextArea]
    public string text;
    public string onSelected;
}
