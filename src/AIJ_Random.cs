/*
 * Aims each jump in a random direction between the current range's minimum and maximum angles.
 */
using UnityEngine;

[RequireComponent(typeof(JumperEnemy))]
public class AIJ_Random : AIJ_Base
{
	protected override Vector2 GetNextAimDir(float minAngle, float maxAngle)
	{
		float angle = Random.Range(minAngle, maxAngle);

		return AngleToDir(angle);
	}
}
