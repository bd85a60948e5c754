/*
 * Plays the inherited VFXSystem at a random point inside a rectangle or a circle, offset by this
 * transform's position when relativeToTransform is set. Play moves a private child marker to the
 * chosen point and rotates it by the selected style. It then passes the marker to the base Play as
 * the spawn location. The gizmo draws the same region in the editor.
 */
using UnityEngine;

public class VFXSystemRegion : VFXSystem
{
	public enum RotationStyle
	{
		Same,
		Random,
		AwayFromCenter,
		TowardsCenter
	}

	public bool useCircle;

	public Rect regionRect;
	public Circle regionCircle;

	public bool relativeToTransform = true;

	private Transform whereToCreate;

	public RotationStyle rotationStyle = RotationStyle.AwayFromCenter;

	void Awake()
	{
		if(whereToCreate == null)
		{
			var pos = new GameObject("VFX System Position");
			// The marker is parented to this object so it follows it between plays.
			pos.transform.SetParent(transform);
			whereToCreate = pos.transform;
		}
	}

	public void OnDrawGizmosSelected()
	{
		var realCenter = GetCenter();
		Gizmos.color = new Color(.2f, 1, .2f, 0.75f);
		if (useCircle)
		{
			if (regionCircle.radius > 0)
			{
				Gizmos.DrawSphere(realCenter + (Vector3)regionCircle.center, regionCircle.radius);
			}
		}
		else
		{
			if (regionRect.size.sqrMagnitude > 0)
			{
				Gizmos.DrawCube(realCenter + (Vector3)regionRect.center, regionRect.size);
			}
		}

	}

	[Button]
	override public void Play()
	{
		var initPos = GetCenter();
		if (useCircle)
		{
			initPos += (Vector3)regionCircle.center;
			float a = Random.Range(0f, 360f * Mathf.Deg2Rad);
			// Example: an angle of π/2 and a distance of 2 add (0,2,0) to the circle's center.
			Vector3 initPlus = new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * Random.Range(0, regionCircle.radius);
			initPos += initPlus;
		}
		else
		{
			// The rect's min and max already include its position, so regionRect.center is not
			// added separately here.
			initPos.x += Random.Range(regionRect.xMin, regionRect.xMax);
			initPos.y += Random.Range(regionRect.yMin, regionRect.yMax);
		}

		whereToCreate.position = initPos;

		ChangeRotation(whereToCreate);

		base.Play(whereToCreate);
	}
	
	Vector3 GetCenter()
	{
		var center = relativeToTransform ? transform.position : Vector3.zero;
		return center;
	}

	Vector3 GetCompleteCenter()
	{
		return GetCenter() + (Vector3)(useCircle ? regionCircle.center : regionRect.center);
	}

	void ChangeRotation(Transform alreadyChangedPosition)
	{
		switch (rotationStyle)
		{
			case RotationStyle.Same:
				break;
			case RotationStyle.Random:
				alreadyChangedPosition.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360));
				break;
			case RotationStyle.AwayFromCenter:
				// With forward fixed, the marker's up axis points away from the region center;
				// TowardsCenter reverses the vector.
				alreadyChangedPosition.rotation = Quaternion.LookRotation(Vector3.forward, alreadyChangedPosition.position - GetCompleteCenter());
				break;
			case RotationStyle.TowardsCenter:
				alreadyChangedPosition.rotation = Quaternion.LookRotation(Vector3.forward, GetCompleteCenter() - alreadyChangedPosition.position);
				break;
			default:
				break;
		}

	}
}
