// Stand-in for the project's layer settings (the engine's tag manager): the names of layers 0 to 31,
// and the 2D layer collision matrix, given as the pairs of layers that do not collide.
namespace UnityEngine
{
    internal static class LayerSettings
    {
        internal static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground", "Player", "Enemy", "Interactive"
        };

        internal static readonly string[,] ignoredCollisions =
        {
            { "Player", "Player" }, { "Enemy", "Enemy" }, { "Enemy", "Interactive" },
            { "Ignore Raycast", "Player" }, { "Ignore Raycast", "Enemy" }
        };

        static int[] collisionMasks;

        internal static bool Collide(int a, int b)
        {
            if (collisionMasks == null)
            {
                var masks = new int[32];
                for (int i = 0; i < 32; i++) masks[i] = ~0;
                for (int i = 0; i < ignoredCollisions.GetLength(0); i++)
                {
                    int x = LayerMask.NameToLayer(ignoredCollisions[i, 0]), y = LayerMask.NameToLayer(ignoredCollisions[i, 1]);
                    masks[x] &= ~(1 << y);
                    masks[y] &= ~(1 << x);
                }
                collisionMasks = masks;
            }
            return (collisionMasks[a] & (1 << b)) != 0;
        }
    }
}
