/*
 * Runs a ram cycle for a kinematic body. While idle, a countdown runs; once it ends with a target
 * in the CheckBounds, StartRamming picks a direction and shows its pre-ram Enablers. When
 * delayAfterDecideRam has elapsed, a second call starts movement at speed along that direction and
 * raises events. The ram lasts until EndRamming restarts the countdown with timeBetweenRams. The
 * direction is chosen by comparing the target's offset with the corners of the body's collider
 * box, both measured from the bounds center.
 */
using UnityEngine;

public class AIK_RamTarget : AI_Kinematic
{
	private struct AngleCorners
	{
		public Vector2 topLeft;
		public Vector2 topRight;
		public Vector2 bottomLeft;
		public Vector2 bottomRight;

		/// <summary>
		/// Returns the corners of the leading face for a move in dir, named as seen when facing
		/// that way; e.g. moving Right, left is topRight and right is bottomRight.
		/// </summary>
		public void GetGoals(Direction dir, out Vector2 left, out Vector2 right)
		{
			switch (dir)
			{
				case Direction.Right:
					left = topRight;
					right = bottomRight;
					break;
				case Direction.Left:
					left = bottomLeft;
					right = topLeft;
					break;
				case Direction.Up:
					left = topLeft;
					right = topRight;
					break;
				case Direction.Down:
					left = bottomRight;
					right = bottomLeft;
					break;
				default:
					left = Vector2.zero;
					right = Vector2.zero;
					break;
			}
		}
	}

	[System.Serializable]
	public class RamInformation
	{
		public Vector2 direction;

		public Direction directionPositive;
		public Direction directionNegative;

		[Header("Ramming")] 
		public Enabler whenRamPositive;
		public Enabler whenRamNegative;

		[Header("Before Ramming")]
		public Enabler whenRamPositivePre;
		public Enabler whenRamNegativePre;

		public void SetNotRamming()
		{
			whenRamPositive.SetActive(false);
			whenRamNegative.SetActive(false);
			whenRamPositivePre.SetActive(false);
			whenRamNegativePre.SetActive(false);
		}

		public void SetRamming(Vector2 rammingDirection, bool isPre = false)
		{
			// rammingDirection is this entry's direction or its negative, and the sum's length
			// tells them apart: (1,0)+(1,0) gives 4 > 1, while (−1,0)+(1,0) gives 0.
			if ((rammingDirection + direction).sqrMagnitude > rammingDirection.sqrMagnitude)
			{
				if (isPre)
				{
					whenRamPositivePre.SetActive(true);
				}
				else
				{
					whenRamPositive.SetActive(true);
				}
			}
			else
			{
				if (isPre)
				{
					whenRamNegativePre.SetActive(true);
				}
				else
				{
					whenRamNegative.SetActive(true);
				}
			}
		}
	}
	
	[System.Serializable]
	public class Events
	{
		public UnityEngine.Events.UnityEvent OnBeforeBeginRam;
		public UnityEngine.Events.UnityEvent OnEndRam;
	}

	public delegate void DelAIKRamTargetEvent(Vector2 direction);

	public event DelAIKRamTargetEvent OnRam;
	public event DelAIKRamTargetEvent OnEndRam;
	public event DelAIKRamTargetEvent OnDecidedRam;

	public CheckBounds bounds;
	public float speed;

	public float delayAfterDecideRam = 1f;
	public float timeBetweenRams = 1f;

	public enum Direction
	{
		Right,
		Left,
		Up,
		Down
	}

	[SerializeField]
	private RamInformation[] possibleRamDirections;
	
	private AngleCorners corners;

	public bool IsRamming { get; private set; }
	public bool IsDecided { get; private set; }

	private float count;
	private RamInformation currentRam;
	private RamInformation nextRam;

	private Vector2 	rammingDirection = Vector2.zero;

	public Events events;

	protected override void Awake()
	{
		base.Awake();

		GetBoxCorners();

		foreach (var info in possibleRamDirections)
		{
			info.SetNotRamming();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		ResetState();
	}

	private void GetBoxCorners()
	{
		// Grows a box, starting at the object's position, to cover every collider attached to the
		// body.
		Collider2D[] colls = new Collider2D[affectedBody.attachedColliderCount];
		int collCount = affectedBody.GetAttachedColliders(colls);

		Bounds realBounds = new Bounds(transform.position, Vector3.zero);

		for (int i = 0; i < collCount; i++)
		{
			realBounds.Encapsulate(colls[i].bounds);
		}

		// Corners are stored relative to the bounds center so they can be compared with the target
		// offset taken from the same center.
		Vector2 boundingCenter = bounds.GetCenter();

		corners = new AngleCorners()
		          {
					  bottomLeft = (Vector2)realBounds.min - boundingCenter,
					  bottomRight = new Vector2(realBounds.max.x, realBounds.min.y) - boundingCenter,
					  topLeft = new Vector2(realBounds.min.x, realBounds.max.y) - boundingCenter,
					  topRight = (Vector2)realBounds.max - boundingCenter
		          };
	}

	private void ResetState()
	{
		count = 0;

		IsRamming = false;
		IsDecided = false;

		currentRam = null;
		nextRam = null;
		rammingDirection = Vector2.zero;
	}

	private void FixedUpdate()
	{
		if (bounds == null)
		{
			return;
		}

		if (IsRamming)
		{
			RamFixedUpdate();
		}
		else
		{
			count -= Time.fixedDeltaTime;

			// A decided ram goes ahead when the delay ends, even if the target has left the
			// bounds.
			if (count <= 0f && (IsDecided || bounds.InBounds))
			{
				StartRamming();
			}
		}
	}

	public void StartRamming()
	{
		if (!IsDecided)
		{
			// Deciding needs a target in the bounds (FixedUpdate waits for one); GetCorrectDirection
			// reads TargetHealth without a null check.
			rammingDirection = GetCorrectDirection(out nextRam);
			IsDecided = true;

			// The countdown now measures the wind-up until the second call starts movement.
			count = delayAfterDecideRam;

			if (currentRam != null)
			{
				currentRam.SetNotRamming();
			}
			
			if (nextRam != null)
			{
				nextRam.SetRamming(rammingDirection, true);
			}
		}
		else if (!IsRamming)
		{
			if (events.OnBeforeBeginRam != null)
			{
				events.OnBeforeBeginRam.Invoke();
			}

			if (nextRam != null)
			{
				nextRam.SetRamming(rammingDirection);
			}	
			
			IsRamming = true;
			currentRam = nextRam;

			if (OnRam != null)
			{
				OnRam.Invoke(rammingDirection);
			}
		}
	}

	private Vector2 GetCorrectDirection(out RamInformation info)
	{
		Vector3 distanceToTarget = (Vector3)(bounds.TargetHealth.GetTargetPosition() - bounds.GetCenter());
		Vector2 ramDir = Vector2.zero;

		info = null;

		foreach (var ramInfo in possibleRamDirections)
		{
			// Each entry uses its own direction or the opposite one, whichever points toward the
			// target offset.
			bool towardTarget = Vector2.Dot(distanceToTarget, ramInfo.direction) > 0;

			info = ramInfo;
			ramDir = towardTarget ? ramInfo.direction : -ramInfo.direction;
			
			Direction dir = towardTarget ? ramInfo.directionPositive : ramInfo.directionNegative;

			Vector2 left, right;
			corners.GetGoals(dir, out left, out right);

			// The entry is accepted when the signs for its two leading corners cancel out. If none
			// qualifies, the last entry examined is returned; with an empty array, the result is
			// zero and info is null.
			float cornersSign = Vector2Extensions.SignOfAngle(left, distanceToTarget) + Vector2Extensions.SignOfAngle(right, distanceToTarget);
			
			if (cornersSign == 0)
			{
				return ramDir;
			}
		}

		return ramDir;
	}

	private void RamFixedUpdate()
	{
		// Speed scales the raw direction vector, so a non-unit direction changes the ram speed.
		MoveFixedUpdate(speed*rammingDirection);
	}

	public void EndRamming()
	{
		// Restarts the idle countdown; with IsDecided cleared, FixedUpdate waits for a target in
		// bounds again.
		count = timeBetweenRams;
		IsDecided = false;
		IsRamming = false;

		if (currentRam != null)
		{
			currentRam.SetNotRamming();
		}

		currentRam = null;

		if (OnEndRam != null)
		{
			OnEndRam(rammingDirection);
		}

		if (events != null && events.OnEndRam != null)
		{
			events.OnEndRam.Invoke();
		}
	}
}
