/*
 * Collects every GrapplePoint under this object into a list at Awake; AssignChildren can be called
 * again to refresh the list after children change.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GrappleManager : MonoBehaviour
{
    public List<GrapplePoint> points = new List<GrapplePoint>();

    private void Awake()
    {
        AssignChildren();
    }

    public void AssignChildren()
    {
        points = GetComponentsInChildren<GrapplePoint>().ToList();
    }
}
