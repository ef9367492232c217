/*
 * Serializable reorderable array of Speech entries for the inspector.
 */
using Malee;

[System.Serializable]
public class SpeechList : ReorderableArray<Speech>
{
}
