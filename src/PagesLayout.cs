/*
 * Shows one page at a time from the PagesLayoutElement children of pagesContainer: Start
 * deactivates every page and shows the first, and Next and Previous hide the current page before
 * showing its neighbour.
 */
using UnityEngine;
using UnityEngine.Events;

public class PagesLayout : MonoBehaviour {

    public Transform pagesContainer;

    private PagesLayoutElement[] _pages;

    [ReadOnly]
    private int _currentPage = -1;

    public UnityEvent onNextLast, onPreviousFist;

    public bool circular = false;

    public void Start() {
        _pages = pagesContainer.GetComponentsInChildren<PagesLayoutElement> ();

        foreach (PagesLayoutElement p in _pages) {
            p.Deactivate ();
        }

        Next ();
    }

    [Button]
    public void Next() {

        if (_currentPage >= 0 && _currentPage < _pages.Length) {
            _pages [_currentPage].Hide ();
        }

        _currentPage++;
        // Going past the end fires onNextLast; circular wraps to page 0, otherwise the index stops
        // at Length so no page shows and a later Previous returns to the last page.
        if (_currentPage >= _pages.Length) {
            onNextLast.Invoke ();
            if (circular) {
                _currentPage = 0;
            } else {
                _currentPage = _pages.Length;
            }
        }

        if (_currentPage >= 0 && _currentPage < _pages.Length) {
            _pages [_currentPage].Show ();
        }
    }

    [Button]
    public void Previous() {

        if (_currentPage >= 0 && _currentPage < _pages.Length) {
            _pages [_currentPage].Hide ();
        }

        _currentPage--;

        // Works like Next in reverse: stopping at -1 means the next Next call shows page 0.
        if (_currentPage < 0) {
            onPreviousFist.Invoke ();
            if (circular) {
                _currentPage = _pages.Length - 1;
            } else {
                _currentPage = -1;
            }
        }

        if (_currentPage >= 0 && _currentPage < _pages.Length) {
            _pages [_currentPage].Show ();
        }
    }

}
