/*
 * Leaves a trail of fading copies of a sprite. While the component is active and enabled,
 * StartGhost reschedules itself every timeBetweenEachCreation seconds through a DOTween delayed
 * call, and each call stamps one ghost with the sprite's current position, sprite, rotation and
 * scale. Each ghost's colour is tweened from colorPure to colorTransparent over
 * timeEachCopyExists, eased by colorOverTime, and its renderer is disabled when the tween ends.
 * Disabled ghosts are reused before new GameObjects are made, so with the defaults (0.1 / 0.0125)
 * about eight ghosts are in use at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GhostingEffect : MonoBehaviour {

	/// <summary>
	/// Timings and colours shared by every ghost; they are read afresh at each creation, so edits
	/// apply from the next ghost on.
	/// </summary>
	public GhostingEffectParameters parameters;
	/// <summary>
	/// Source whose sprite, transform and scale each ghost copies when it is made or reused.
	/// </summary>
	public SpriteRenderer spriteToCopy;

	/// <summary>
	/// time counter
	/// </summary>
	float count;
	/// <summary>
	/// keep track of how many ghost have been done
	/// </summary>
	int ghostCounter;
	/// <summary>
	/// the pending call that makes the next ghost
	/// </summary>
	Tween nextCreation;

	/// <summary>
	/// all the ghost in a stack. When it's finished, go back to beggining
	/// </summary>
	List<Ghost> ghosts = new List<Ghost>(50);
	/// <summary>
	/// use for when destroyed
	/// </summary>
	LinkedList<Ghost> toRemove = new LinkedList<Ghost>();

	[ReadOnly]
	[SerializeField]
	int invalidCounter;

	public enum Kind {
		Normal,
		Creation,
		Super
	}

	[System.Serializable]
	public class GhostingEffectParameters {
        public float timeEachCopyExists = 0.1f;
		public float timeBetweenEachCreation = 0.0125f;

		public Color colorPure = Color.black;
		public Color colorTransparent = Color.white;

		public AnimationCurve colorOverTime = AnimationCurve.EaseInOut(0, 0, 1, 1);
	}

	public void Reset() {
		spriteToCopy = GetComponentInChildren<SpriteRenderer>();
	}

	void OnEnable() {
		// A call still pending from before a disable is dropped, so only one creation loop runs.
		nextCreation.Kill();
		StartGhost();
	}

    Ghost CreateNewGhost() {
        GameObject obj = new GameObject(name + "_ghost" + ghostCounter);
        ghostCounter++;
        SpriteRenderer renderer = obj.AddComponent<SpriteRenderer>();
        return new Ghost(renderer, spriteToCopy);
    }

	private Color GetGhostColor(float timeRatio) {
		return Color.Lerp(parameters.colorPure, parameters.colorTransparent, parameters.colorOverTime.Evaluate(timeRatio));
	}

	/// <summary>
	/// Stops the loop once the component is disabled or inactive; otherwise the delayed call at the
	/// end keeps it going.
	/// </summary>
	void StartGhost() {
		if (!CanStartNewGhost()) return;

		Ghost ghost = GetNextGhost();
		ghost.SetColor(parameters.colorPure);
		var t = ghost.TweenColor(parameters.colorTransparent, parameters.timeEachCopyExists);
		t.SetEase(parameters.colorOverTime);

		nextCreation = DOVirtual.DelayedCall(parameters.timeBetweenEachCreation, StartGhost);
	}

    /// <summary>
    /// Returns the first ghost whose renderer is disabled, re-stamped from spriteToCopy. Destroyed
    /// ghosts met on the way are queued, and they are purged only when no reusable ghost is found
    /// and a new one is appended.
    /// </summary>
    Ghost GetNextGhost() {
        // find a good ghost which is unvalid
        foreach (var ghost in ghosts) {
            if (ghost.IsDestroyed) {
                toRemove.AddFirst(ghost);
                continue;
            }

            if (!ghost.IsValid) {
                ghost.Revalidate(spriteToCopy);
                return ghost;
            }
        }

        // remove destroyed
        foreach (var destroyed in toRemove)
            ghosts.Remove(destroyed);
        toRemove.Clear();

        Ghost newG = CreateNewGhost();
        ghosts.Add(newG);

        return newG;
    }

    private bool CanStartNewGhost() {
		return isActiveAndEnabled;
	}

    /// <summary>
    /// One pooled copy: a renderer on its own root GameObject, so it stays where it was stamped
    /// while the source moves.
    /// </summary>
    class Ghost
    {
        SpriteRenderer sprite;
        Vector3 initialPosition;
        Tweener tween;

        public Ghost(SpriteRenderer newSprite, SpriteRenderer original) {
            sprite = newSprite;
            Revalidate(original);
        }

        public Tweener TweenColor(Color finalColor, float time) {
            return sprite.DOColor(finalColor, time).OnComplete(Unvalid);
        }

        public void SetPosition(Transform original, float ratio) {
            sprite.transform.position = Vector3.Lerp(initialPosition, original.position, ratio);
        }

        public void SetColor(Color color) {
            sprite.color = color;
        }

        public void Unvalid() {
            sprite.enabled = false;
        }

        public void Revalidate(SpriteRenderer original) {
            initialPosition = original.transform.position;
            sprite.sprite = original.sprite;
            sprite.transform.position = initialPosition;
            sprite.transform.rotation = original.transform.rotation;
            // The ghost has no parent, so its local scale equals its world scale; the source's
            // lossyScale is copied to match.
            sprite.transform.localScale = original.transform.lossyScale;
            sprite.enabled = true;
        }

        public string name {
            get {
                return (sprite != null) ? sprite.name : "NULL";
            }
        }

        public bool IsValid {
            get {
                return sprite.enabled;
            }
        }

        /// <summary>
        /// True once the renderer object has been destroyed; GetNextGhost drops such ghosts from
        /// the pool.
        /// </summary>
        public bool IsDestroyed {
            get {
                return sprite == null;
            }
        }
    }
}
