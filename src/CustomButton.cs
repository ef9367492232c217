/*
 * Base button with overridable select and deselect hooks that do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CustomButton : MonoBehaviour
{    
    public virtual void OnSelected()
    {
    }

    public virtual void OnDeselected()
    {
    }
}
