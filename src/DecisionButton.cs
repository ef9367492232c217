/*
 * UI button whose label is set from a decision's text.
 */
using UnityEngine;

using TMPro;

public class DecisionButton : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void Init(string text)
    {
        this.text.text = text;
    }
}
