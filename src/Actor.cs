/*
 * Dialogue speaker asset, created from the asset menu, holding a name and avatars.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Dialogue_Actor", menuName = "Dialogue/Actor", order = 1)]
public class Actor : ScriptableObject
{
    public string actorName;
    public List<Avatar> avatars = new List<Avatar>();
}
