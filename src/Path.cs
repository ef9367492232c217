/*
 * Treats each child of this object as one waypoint, in hierarchy order, rebuilding the list on
 * enable or from the context menu. Callers read the waypoints' world positions, and the editor
 * draws lines joining consecutive waypoints.
 */
using UnityEngine;

public class Path : MonoBehaviour {

    public Transform[] tPoints;
    int pointsLength;

    [Header("Debug")]
    public bool showGizmos;
    public float circleRadius;
    public Color gizmosColor;

    void OnEnable() {
        InitPath();
    }

    [ContextMenu("Init Path")]
    void InitPath() {
        pointsLength = transform.childCount;
        tPoints = new Transform[pointsLength];
        for (int i = 0; i < pointsLength; i ++) {
            tPoints[i] = transform.GetChild(i);
        }
    }

    /// <summary>
    /// Positions are read when this is called, so waypoints moved since InitPath are reported where
    /// they are now.
    /// </summary>
    public Vector3[] GetPathPoints() {
        Vector3[] ret = new Vector3[pointsLength];
        for (int i = 0; i < pointsLength; i++) {
            ret[i] = tPoints[i].position;
        }
        return ret;
    }

    void OnDrawGizmos() {
        if (!showGizmos || tPoints.Length < 2) {
            return;
        }

        Gizmos.color = gizmosColor;
        for (int i = 0; i < tPoints.Length - 1; i++) {
            Gizmos.DrawLine(tPoints[i].position, tPoints[i + 1].position);
        }



    }

}
