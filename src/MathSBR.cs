/*
 * Gives the squared distance between points, skipping the square root for cheaper comparisons.
 */
using UnityEngine;

internal static class MathSBR
{
	public static float DistanceSquared(Vector3 a, Vector3 b) => (a - b).sqrMagnitude;
}
