/*
 * ScriptableObject asset, created from the Dialogue/Dialogue asset menu, bundling a string ID with
 * reorderable speech and decision lists.
 */
using Malee;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Dialogue", menuName = "Dialogue/Dialogue", order = 2)]
public class Dialogue : ScriptableObject
{
    public string dialogueID;

    [Reorderable]
    public SpeechList speeches;

    [Reorderable]
    public DecisionList decisions;

}
