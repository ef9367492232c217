/*
 * From the context menu, gives every SpriteRenderer under this object, inactive ones included, the
 * assigned material and any non-empty sorting layer name.
 */
using UnityEngine;

public class SpriteHelper : MonoBehaviour {

    public Material newMaterial;
    [SerializeField]
    public string newLayer;

    [ContextMenu("Update")]
    public void UpdateRenderer() {
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>(true)) {
            if (newMaterial) {
                sprite.sharedMaterial = newMaterial;
            }
            if (newLayer != "") {
                sprite.sortingLayerName = newLayer;
            }
        }
    }
}
