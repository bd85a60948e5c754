using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Input
{
    /// <summary>
    /// A touch area of the screen read like a stick and a button. While a pointer pressed on the
    /// area is held, ButtonValue is true and DragValue is the pointer's offset from where it
    /// pressed, divided by maxDragDistance (length at most 1). For a short while after the pointer
    /// lifts, ReleaseValue is true, and TapValue too when the press was short and barely moved.
    /// </summary>
    public class ScreenInputArea : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [Tooltip("Screen pixels of drag that give a full stick value.")]
        public float maxDragDistance = 100f;
        [Tooltip("Longest press, in seconds, that counts as a tap.")]
        public float tapMaxTime = 0.25f;
        [Tooltip("Farthest drag, in screen pixels, that still counts as a tap.")]
        public float tapMaxDistance = 20f;

        // Release and tap stay readable for the rest of the frame of the release and the whole
        // next frame, so an input update at any point of the frame sees them once.
        private const int ReleaseFrames = 2;

        private bool _pressed;
        private Vector2 _pressPosition;
        private Vector2 _currentPosition;
        private float _heldTime;
        private int _releaseFramesLeft;
        private bool _wasTap;

        public bool ButtonValue { get { return _pressed; } }

        public bool ReleaseValue { get { return _releaseFramesLeft > 0; } }

        public bool TapValue { get { return _releaseFramesLeft > 0 && _wasTap; } }

        public Vector2 DragValue
        {
            get
            {
                if (!_pressed || maxDragDistance <= 0f)
                    return Vector2.zero;
                return Vector2.ClampMagnitude((_currentPosition - _pressPosition) / maxDragDistance, 1f);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pressed = true;
            _pressPosition = eventData.position;
            _currentPosition = eventData.position;
            _heldTime = 0f;
            _releaseFramesLeft = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_pressed)
                _currentPosition = eventData.position;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_pressed)
                return;
            _currentPosition = eventData.position;
            _wasTap = _heldTime <= tapMaxTime && (_currentPosition - _pressPosition).magnitude <= tapMaxDistance;
            _pressed = false;
            _releaseFramesLeft = ReleaseFrames;
        }

        private void Update()
        {
            if (_pressed)
                _heldTime += Time.unscaledDeltaTime;
        }

        private void LateUpdate()
        {
            if (_releaseFramesLeft > 0)
                _releaseFramesLeft--;
        }

        /// <summary>
        /// A hidden area lets go of its pointer.
        /// </summary>
        private void OnDisable()
        {
            _pressed = false;
            _releaseFramesLeft = 0;
        }
    }
}
