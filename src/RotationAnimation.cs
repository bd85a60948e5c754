/*
 * Turns accumulated rotation input into a frame shown across several layered sprite animations.
 * AddRotation queues force, and LateUpdate adds it to a continuous place value. Place divided by
 * forceToSpeed, wrapped by the frame count, picks the frame every layer shows. After enough time
 * without input, an optional idle animation takes over from the visible frame, and OnEnable resets
 * to initialFrame.
 */
using UnityEngine;

public class RotationAnimation : MonoBehaviour
{
    [SerializeField]
    private float forceToSpeed = 1;
    [SerializeField]
    private float minimumForce = 0.0005f;
    [SerializeField]
    private float constantSpeed = 0;

    [System.Serializable]
    public class LayerAnimation
    {
        public Sprite[] animation;
    }

    [SerializeField]
    private LayerAnimation[] animationLayers;

    [SerializeField]
    private SpriteRenderer[] layers;
    [SerializeField]
    private int initialFrame;

    [SerializeField]
    private IdleAnimationProperties ifIdle;

    bool idleAnimating = false;
    
    /// <summary>
    /// Place value of initialFrame; fullRotationLength is the place span of one full cycle of
    /// frames.
    /// </summary>
    private float initialPlace;
    private float fullRotationLength;

    /// <summary>
    /// Force queued since the last LateUpdate, which applies it and clears it.
    /// </summary>
    private float toRotate = 0;
    private float place = 0; 
	private int lastFrame = 0;

    private int amountFrames = 0;
    private float lastSign = 0;

    private float timeIdle = 0;

    [System.Serializable]
    public class IdleAnimationProperties
    {
        public bool hasIdleAnimation = false;

        public float animationDuration = 0.4f;
        public AnimationCurve animation = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public float timeIdleToStart = 0.5f;

        private float currentTime;
        private int currentFrame;

        private bool inSync;

        public bool CanDoIdleAnimation(float timeIdled)
        {
            return hasIdleAnimation && timeIdled >= timeIdleToStart;
        }

        public void SetTime(int currentFrame)
        {
            this.currentFrame = currentFrame;
            inSync = false;
        }
        public int Animate(float deltaTime, int amountOfFrames)
        {
            currentTime += deltaTime;
            if (currentTime > animationDuration)
            {
                // Subtracting rather than zeroing keeps the overshoot, so timing stays continuous
                // across loops.
                currentTime -= animationDuration;
            }

            float placeInAnimation = animation.Evaluate(currentTime / animationDuration);
            // For example, with 8 frames and a curve value of 0.6, round(4.8) gives frame 5. A
            // value of 1 gives 8, which wraps to 0 below.
            int newFrame = Mathf.RoundToInt(amountOfFrames * placeInAnimation);

            if (newFrame >= amountOfFrames)
            {
                newFrame -= amountOfFrames;
            }

            // Once the curve has matched the visible frame, inSync stays true and every later
            // frame follows the curve.
            if(inSync || newFrame == currentFrame)
            {
                inSync = true;
                currentFrame = newFrame;
            }

            return currentFrame;
        }
    }
	
	void Awake () 
    {
        // The frame count is the shortest animation among the layers, so any index is valid for
        // every layer. Layers and animationLayers are paired by index, so animationLayers must be
        // at least as long as layers.
        amountFrames = int.MaxValue;
        for (int i = 0, n = layers.Length; i < n; i++)
        {
            amountFrames = Mathf.Min(animationLayers[i].animation.Length, amountFrames);
        }
    }

    void OnEnable()
    {
        initialPlace = GetPlaceFromFrame(initialFrame);
        fullRotationLength = amountFrames * forceToSpeed;

        timeIdle = 0;
        BackToRestPosition();
    }

	void LateUpdate () 
	{
        // Any queued force resets the idle timer, and frames without input add to it.
        if (toRotate != 0)
        {
            ActuallyRotate(toRotate);
            toRotate = 0;
            timeIdle = 0;
        }
        else
        {
            timeIdle += Time.deltaTime;
        }
        

        if (ifIdle.CanDoIdleAnimation(timeIdle))
        {
            if (!idleAnimating)
            {
                idleAnimating = true;
                // On entering idle, the idle player is given the currently shown frame so it can
                // sync to it.
                ifIdle.SetTime(CalculateIndex(place));
            }

            int frame = ifIdle.Animate(Time.deltaTime, amountFrames);
            SetFrame(frame);
            // Place follows the idle frame, so later rotation resumes from what is visible.
            place = GetPlaceFromFrame(frame);
        }
        else
        {
            idleAnimating = false;
        }
    }

    float GetClosestInitialPlace(float direction)
    {
        float placeTemp = place;
        float diff = (placeTemp - initialPlace) / fullRotationLength;
        if (Mathf.Abs(diff) > 1)
        {
            placeTemp -= fullRotationLength * Mathf.Round(diff);
        }
        
        if(direction > 0)
        {
            if(placeTemp < 0)
            {
                return place + (initialPlace - placeTemp);
            }
            else
            {
                return place + (initialPlace + fullRotationLength - placeTemp);
            }
        }
        else
        {
            if (placeTemp > 0)
            {
                return place + (initialPlace - placeTemp);
            }
            else
            {
                return place + (initialPlace + fullRotationLength - placeTemp);
            }
        }
    }

    public void AddRotation(float force)
    {
        
        // Input is dropped while the component is disabled or when its size is below minimumForce.
        // A minimumForce of 0 accepts everything.
        bool doesntApply = !enabled
            || (minimumForce > 0 && Mathf.Abs(force) < minimumForce);

        if(doesntApply) return;

        toRotate += force;
        
    }

    public void BackToRestPosition()
    {
        place = initialPlace;
        toRotate = 0;
        SetPlace(place);

        
    }

    void ActuallyRotate(float force)
    {
        place += force;
        lastSign = Mathf.Sign(force);
        SetPlace(place);
    }

    int CalculateIndex()
    {
        return CalculateIndex(place);
    }

    int CalculateIndex(float place)
    {
        // A zero forceToSpeed or zero frame count would divide or take a modulo by zero, so frame
        // 0 is used instead.
        if (forceToSpeed == 0 || amountFrames == 0) return 0;

        // C# % keeps the sign, so negatives are lifted by adding amountFrames. For example, place
        // -0.5, forceToSpeed 1 and 8 frames floor to -1, and -1 % 8 is -1, which becomes 7.
        int result = Mathf.FloorToInt(place / forceToSpeed) % amountFrames;
        while (result < 0) result += amountFrames;
        
        return result;
    }

    void SetPlace(float newPlace) {
		lastFrame = CalculateIndex(newPlace); 

        SetFrame(lastFrame);
    }
    float GetPlaceFromFrame(int frame)
    {
        return frame * forceToSpeed;
    }

    void SetFrame(int frame)
    {
        for (int i = 0, n = layers.Length; i < n; i++)
        {
            layers[i].sprite = animationLayers[i].animation[frame];
        }
    }
}
