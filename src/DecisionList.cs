/*
 * Serializable reorderable array of Decision entries for the inspector.
 */
using Malee;

[System.Serializable]
public class DecisionList : ReorderableArray<Decision>
{
}
