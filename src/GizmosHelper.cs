/*
 * Draws a circle in the XY plane as quality straight segments; quality 4 gives a step of π/2 and a
 * diamond through (r,0), (0,r), (-r,0), (0,-r), closing back at the start.
 */
using UnityEngine;

public static class GizmosHelper
{
	public static void DrawCircle(Vector3 center, float radius, int quality, Color color)
	{
		Gizmos.color = color;
		float step = Mathf.PI * 2 / quality;
		float angle = 0;
		Vector3 pos0 = center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius;

		for (int i = 1; i < quality + 1; i++)
		{
			angle += step;
			Vector3 pos1 = center + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius;
			Gizmos.DrawLine(pos0, pos1);
			pos0 = pos1;
		}
	}
}
