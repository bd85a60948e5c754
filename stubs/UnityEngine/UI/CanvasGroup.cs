// Stand-in for UnityEngine.CanvasGroup (alpha and input settings of a UI subtree), headless.
namespace UnityEngine
{
    // interactable is honoured by Selectable.IsInteractable, blocksRaycasts by EventSystem.Click.
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }
    }
}
