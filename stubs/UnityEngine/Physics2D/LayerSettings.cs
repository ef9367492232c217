// Stand-in for the engine's layer settings (the tag manager and the 2D layer collision matrix): the
// host gives the project's names of layers 0 to 31 and the pairs of layers that do not collide.
using System.Linq;

namespace UnityEngine
{
    public static class LayerSettings
    {
        internal static string[] names = new string[0];
        static readonly int[] collisionMasks = Enumerable.Repeat(~0, 32).ToArray();

        public static void Set(string[] layerNames, params (string, string)[] ignoredCollisions)
        {
            names = layerNames;
            for (int i = 0; i < 32; i++) collisionMasks[i] = ~0;
            foreach (var (a, b) in ignoredCollisions)
            {
                int x = LayerMask.NameToLayer(a), y = LayerMask.NameToLayer(b);
                collisionMasks[x] &= ~(1 << y);
                collisionMasks[y] &= ~(1 << x);
            }
        }

        internal static bool Collide(int a, int b)
        {
            return (collisionMasks[a] & (1 << b)) != 0;
        }
    }
}
