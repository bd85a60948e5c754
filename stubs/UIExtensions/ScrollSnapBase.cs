// Stand-in for UnityEngine.UI.Extensions.ScrollSnapBase (UI Extensions' paged scroll view), headless: keeps the pages and the current page.
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnapBase : MonoBehaviour
    {
        // The object whose children are the pages; the ScrollRect's content when not set.
        public RectTransform _screensContainer;
        public int StartingScreen;
        // The pages, in sibling order, as found when the snap starts.
        public GameObject[] ChildObjects = new GameObject[0];
        // Optional buttons that move to the previous and next page.
        public GameObject PrevButton;
        public GameObject NextButton;

        private int _currentPage;

        public int CurrentPage
        {
            get { return _currentPage; }
        }

        protected virtual void Awake()
        {
            if (_screensContainer == null)
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                if (scrollRect != null)
                {
                    _screensContainer = scrollRect.content;
                }
            }
        }

        protected virtual void Start()
        {
            Transform container = _screensContainer;
            ChildObjects = new GameObject[container != null ? container.childCount : 0];
            for (int i = 0; i < ChildObjects.Length; i++)
            {
                ChildObjects[i] = container.GetChild(i).gameObject;
            }
            GoToScreen(StartingScreen);
            if (PrevButton != null && PrevButton.GetComponent<Button>() != null)
            {
                PrevButton.GetComponent<Button>().onClick.AddListener(PreviousScreen);
            }
            if (NextButton != null && NextButton.GetComponent<Button>() != null)
            {
                NextButton.GetComponent<Button>().onClick.AddListener(NextScreen);
            }
        }

        public void NextScreen()
        {
            GoToScreen(_currentPage + 1);
        }

        public void PreviousScreen()
        {
            GoToScreen(_currentPage - 1);
        }

        public GameObject CurrentPageObject()
        {
            if (_currentPage < 0 || _currentPage >= ChildObjects.Length)
            {
                return null;
            }
            return ChildObjects[_currentPage];
        }

        // Moves to the given page, kept within the pages.
        public void GoToScreen(int screenIndex)
        {
            _currentPage = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, ChildObjects.Length - 1));
        }
    }
}
