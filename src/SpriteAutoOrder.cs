/*
 * Runs in edit mode too, setting the sprite's sorting order from its z position each frame while
 * activate is set.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SpriteAutoOrder : MonoBehaviour {
    public bool activate;
    SpriteRenderer sr;

    void OnEnable() {
        sr = GetComponent<SpriteRenderer>();
    }
    // Update is called once per frame
    void Update() {
        if (activate) {
            UpdateLayer();
        }
    }


    public void UpdateLayer() {

        // Rounds z to tenths, then negates it scaled by ten: z 2.47 gives 24.7, rounded to 25,
        // then 2.5, giving order -25.
        double roundedZ = System.Math.Round(transform.position.z * 10, System.MidpointRounding.AwayFromZero) / 10;
        sr.sortingOrder = -(int)(roundedZ * 10);
    }
}
