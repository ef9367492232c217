/*
 * Static helpers for the game: DOTween fades for UI, snapping vectors to unit steps, gizmo
 * drawing, sampling a Bezier curve, converting a layer mask to a layer index and clamping a point
 * onto a segment. WeightedRandomizer picks among added items with odds proportional to their
 * weights, recomputing the total on every draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;
public class Utilities : MonoBehaviour {
    #region Tween

    public static Tweener TweenAlphaImage(Image image, float alpha, float time) {
        return image.DOFade(alpha, time);
    }

    public static Tweener TweenAlphaText(TextMeshProUGUI text, float alpha, float time) {
        // The cast makes the text use the Graphic fade overload. The tween is returned so callers
        // can chain or kill it.
        return ((Graphic)text).DOFade(alpha, time);
    }
    #endregion
    #region -------------- VECTOR -------------
    #region OneVector
    /// <summary>
    /// Gives the sign of each component, so (-3, 0) becomes (-1, 0). A zero component stays zero.
    /// </summary>
    public static Vector2 ToOneVector(Vector2 source) {
        Vector2 ret = new Vector2(0, 0);

        if (source.x < 0) {
            ret.x = -1;
        } else if (source.x > 0) {
            ret.x = 1;
        } else {
            ret.x = 0;
        }

        if (source.y < 0) {
            ret.y = -1;
        } else if (source.y > 0) {
            ret.y = 1;
        } else {
            ret.y = 0;
        }

        return ret;
    }

    /// <summary>
    /// Uses a dead zone of ±0.5 per axis, with both ends giving zero: (0.7, -0.3) gives (1, 0), and
    /// 0.5 exactly gives 0.
    /// </summary>
    public Vector2 NormalVector(Vector2 source) {
        Vector2 ret = new Vector2(0, 0);

        if (source.x < -0.5f) {
            ret.x = -1;
        } else if (source.x > 0.5f) {
            ret.x = 1;
        } else {
            ret.x = 0;
        }

        if (source.y < -0.5f) {
            ret.y = -1;
        } else if (source.y > 0.5f) {
            ret.y = 1;
        } else {
            ret.y = 0;
        }

        return ret;
    }
    #endregion

    #endregion

    #region Drawer
    /// <summary>
    /// Draws the top and bottom edges of a box of the given size, reaching length units further
    /// along +x.
    /// </summary>
    public static void DrawBox2D(Vector3 position, Vector2 size, Vector2 dir, float length) {
        //x
        Gizmos.DrawLine(position + new Vector3(-size.x / 2, size.y / 2, 0), position + new Vector3(length + size.x / 2, size.y / 2, 0));
        Gizmos.DrawLine(position + new Vector3(-size.x / 2, -size.y / 2, 0), position + new Vector3(length + size.x / 2, -size.y / 2, 0));
    }
    #endregion

    #region Curve
    /// <summary>
    /// Treats every input point as a control point of one Bezier curve and samples it evenly in t
    /// with De Casteljau's method. An empty array gives an empty result.
    /// </summary>
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness) {
        List<Vector3> points;
        List<Vector3> curvedPoints;
        int pointsLength = 0;
        int curvedLength = 0;

        if (smoothness < 1.0f) {
            smoothness = 1.0f;
        }

        pointsLength = arrayToCurve.Length;

        // Gives points × rounded smoothness samples: 3 points at smoothness 2 give 5 here, so t
        // runs 0, 0.2 … 1 over 6 samples.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(Mathf.Max(curvedLength, 0));

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++) {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // Copied for each sample because the reduction below overwrites the list in place.
            points = new List<Vector3>(arrayToCurve);

            for (int j = pointsLength - 1; j > 0; j--) {
                for (int i = 0; i < j; i++) {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            curvedPoints.Add(points[0]);
        }

        return (curvedPoints.ToArray());
    }

    #endregion

    #region Physics
    /// <summary>
    /// Returns the index of the highest set bit, so a single-layer mask gives that layer. A mask of
    /// zero gives -1.
    /// </summary>
    public static int LayerMaskToLayer(LayerMask layerMask) {
        int layerNumber = 0;
        int layer = layerMask.value;
        while (layer > 0) {
            layer >>= 1;
            layerNumber++;
        }
        return layerNumber - 1;
    }

    /// <summary>
    /// lineVec must be unit length, or the distance is scaled wrongly.
    /// </summary>
    public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point) {

        float distance = Vector3.Dot(point - linePoint, lineVec);

        return linePoint + lineVec * distance;
    }
    /// <summary>
    /// Returns 0 if the point lies within the segment, 2 if beyond linePoint2, and 1 otherwise. A
    /// dot of zero, such as the point equal to linePoint1, gives 1. It assumes the point is already
    /// on the line.
    /// </summary>
    public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point) {
        Vector3 lineVec = linePoint2 - linePoint1;
        Vector3 pointVec = point - linePoint1;

        var dot = Vector3.Dot(pointVec, lineVec);

        //point is on side of linePoint2, compared to linePoint1
        if (dot > 0) {

            //point is on the line segment
            if (pointVec.magnitude <= lineVec.magnitude) {

                return 0;
            }

            //point is not on the line segment and it is on the side of linePoint2
            else {

                return 2;
            }
        }

        //Point is not on side of linePoint2, compared to linePoint1.
        //Point is not on the line segment and it is on the side of linePoint1.
        else {

            return 1;
        }
    }

    /// <summary>
    /// Clamps the point's projection to the segment's ends. A zero-length segment normalizes to
    /// zero, so it returns linePoint1.
    /// </summary>
    public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point) {

        Vector3 vector = linePoint2 - linePoint1;

        Vector3 projectedPoint = ProjectPointOnLine(linePoint1, vector.normalized, point);

        int side = PointOnWhichSideOfLineSegment(linePoint1, linePoint2, projectedPoint);

        //The projected point is on the line segment
        if (side == 0) {

            return projectedPoint;
        }

        if (side == 1) {

            return linePoint1;
        }

        if (side == 2) {

            return linePoint2;
        }

        //output is invalid
        return Vector3.zero;
    }

    #endregion
}



public class WeightedRandomizer<T> {

    public void Add(T member, float weight) {
        members.Add(new RandomMember(member, weight));
    }

    public T Randomize() {

        float totalWeight = 0;

        for (int i = 0; i < members.Count; i++) {
            totalWeight += members[i].weight;
        }

        // Walks the running sum of weights. With weights 1 and 3 the total is 4, and a point of
        // 2.5 first fits at 4, picking the second member. If all weights are zero, the first
        // member is picked.
        float RandomPoint = UnityEngine.Random.Range(0, totalWeight);

        float processedWeight = 0;

        for (int i = 0; i < members.Count; i++) {

            processedWeight += members[i].weight;

            if (RandomPoint <= processedWeight) {
                return members[i].member;
            }
        }

        // Reached only if no running sum reaches the point. With no members, this index is -1 and
        // throws.
        return members[members.Count - 1].member;
    }

    List<RandomMember> members = new List<RandomMember>();

    public struct RandomMember {

        public T member;
        public float weight;

        public RandomMember(T member, float weight) {
            this.member = member;
            this.weight = weight;
        }

    }

}
