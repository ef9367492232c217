// Stand-in for UnityEngine.Collider2D and BoxCollider2D: boxes that follow their transform's
// position, rotation and scale, with exact ray, circle-sweep and overlap tests on the world shape.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal readonly Vector2[] corners = new Vector2[4];
        internal Vector2 min, max;
        internal Rigidbody2D body;
        Transform[] chain = new Transform[0];
        (Vector3 p, Quaternion r, Vector3 s)[] poses;
        int depth = -1;
        public bool isTrigger;
        public Vector2 offset;

        internal Collider2D()
        {
            Physics2D.Register(this);
        }

        internal bool Live
        {
            get { return !destroyed && enabled && owner != null && owner.activeInHierarchy; }
        }

        internal abstract void Refresh();

        private protected bool TransformUnchanged()
        {
            int d = 0;
            for (var t = owner.transform; t != null; t = t.parent, d++)
            {
                if (d >= depth || !ReferenceEquals(chain[d], t)) return false;
                Vector3 p = t.localPosition, s = t.localScale;
                var r = t.localRotation;
                ref var pose = ref poses[d];
                if (p.x != pose.p.x || p.y != pose.p.y || p.z != pose.p.z || r.x != pose.r.x || r.y != pose.r.y || r.z != pose.r.z
                    || r.w != pose.r.w || s.x != pose.s.x || s.y != pose.s.y || s.z != pose.s.z)
                    return false;
            }
            return d == depth;
        }

        private protected void RememberTransform()
        {
            depth = 0;
            for (var t = owner.transform; t != null; t = t.parent) depth++;
            if (chain.Length < depth)
            {
                chain = new Transform[depth];
                poses = new (Vector3 p, Quaternion r, Vector3 s)[depth];
            }
            int d = 0;
            for (var t = owner.transform; t != null; t = t.parent, d++)
            {
                chain[d] = t;
                poses[d] = (t.localPosition, t.localRotation, t.localScale);
            }
        }

        void Edge(int i, out Vector2 a, out Vector2 normal)
        {
            a = corners[i];
            var e = corners[(i + 1) & 3] - a;
            normal = new Vector2(e.y, -e.x).normalized;
        }

        internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            var enterNormal = Vector2.zero;
            for (int i = 0; i < 4; i++)
            {
                Edge(i, out var a, out var n);
                float side = Vector2.Dot(origin - a, n), along = Vector2.Dot(dir, n);
                if (Math.Abs(along) < 1e-9f)
                {
                    if (side > 0) exit = float.NegativeInfinity;
                    continue;
                }
                float t = -side / along;
                if (along > 0) exit = Math.Min(exit, t);
                else if (t > enter)
                {
                    enter = t;
                    enterNormal = n;
                }
            }
            distance = Math.Max(enter, 0);
            normal = enter >= 0 ? enterNormal : -dir;
            return enter <= exit && exit > 0 && enter <= maxDistance;
        }

        Vector2 ClosestPoint(Vector2 p, out bool inside)
        {
            inside = true;
            var best = p;
            float bestSqr = float.PositiveInfinity;
            for (int i = 0; i < 4; i++)
            {
                Edge(i, out var a, out var n);
                if (Vector2.Dot(p - a, n) <= 0) continue;
                inside = false;
                var e = corners[(i + 1) & 3] - a;
                float u = Mathf.Clamp01(Vector2.Dot(p - a, e) / Math.Max(e.sqrMagnitude, 1e-12f));
                var q = a + e * u;
                if ((q - p).sqrMagnitude < bestSqr)
                {
                    bestSqr = (q - p).sqrMagnitude;
                    best = q;
                }
            }
            return best;
        }

        internal bool CircleCast(Vector2 origin, float radius, Vector2 dir, float maxDistance, out float distance, out Vector2 normal, out Vector2 point)
        {
            distance = 0;
            normal = -dir;
            point = ClosestPoint(origin, out bool inside);
            if (inside || (point - origin).sqrMagnitude <= radius * radius) return true;
            bool found = false;
            distance = maxDistance;
            for (int i = 0; i < 4; i++)
            {
                Edge(i, out var a, out var n);
                float along = Vector2.Dot(dir, n);
                if (along < 0)
                {
                    float t = Vector2.Dot(a + n * radius - origin, n) / along;
                    var e = corners[(i + 1) & 3] - a;
                    var center = origin + dir * t;
                    float u = Vector2.Dot(center - a, e) / Math.Max(e.sqrMagnitude, 1e-12f);
                    if (t >= 0 && t <= distance && u >= 0 && u <= 1)
                    {
                        found = true;
                        distance = t;
                        normal = n;
                        point = center - n * radius;
                    }
                }
                var f = origin - a;
                float b = Vector2.Dot(f, dir), disc = b * b - (f.sqrMagnitude - radius * radius);
                if (disc < 0) continue;
                float h = -b - (float)Math.Sqrt(disc);
                if (h >= 0 && h <= distance)
                {
                    found = true;
                    distance = h;
                    normal = (origin + dir * h - a) / radius;
                    point = a;
                }
            }
            return found;
        }

        internal float Separation(Collider2D other)
        {
            float best = float.NegativeInfinity;
            Project(this, other, ref best);
            Project(other, this, ref best);
            return best;
        }

        static void Project(Collider2D from, Collider2D to, ref float best)
        {
            for (int i = 0; i < 4; i++)
            {
                from.Edge(i, out var a, out var n);
                float lowest = float.PositiveInfinity;
                foreach (var c in to.corners) lowest = Math.Min(lowest, Vector2.Dot(c - a, n));
                best = Math.Max(best, lowest);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        Vector2 builtSize, builtOffset;

        internal override void Refresh()
        {
            if (size.x == builtSize.x && size.y == builtSize.y && offset.x == builtOffset.x && offset.y == builtOffset.y && TransformUnchanged()) return;
            builtSize = size;
            builtOffset = offset;
            RememberTransform();
            var m = transform.localToWorldMatrix;
            Vector2 c = m.MultiplyPoint3x4(offset);
            Vector2 ax = m.MultiplyVector(new Vector3(size.x * 0.5f, 0, 0));
            Vector2 ay = m.MultiplyVector(new Vector3(0, size.y * 0.5f, 0));
            if (ax.x * ay.y - ax.y * ay.x < 0) ay = -ay;
            corners[0] = c - ax - ay;
            corners[1] = c + ax - ay;
            corners[2] = c + ax + ay;
            corners[3] = c - ax + ay;
            min = max = corners[0];
            foreach (var p in corners)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }
    }
}
