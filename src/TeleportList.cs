/*
 * Builds a vertical scroll snap with one TeleportPage per available teleport point, and from Sleep
 * sends the player to the room on the current page. UpdateTeleportContent runs in Start and on
 * each later enable, rebuilding from a fresh scroll snap prefab only when the count of available
 * points differs from the number of pages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class TeleportList : MonoBehaviour
{
    private VerticalScrollSnap currentVerticalScrollSnap;

    public VerticalScrollSnap verticalScrollPrefab;
    public TeleportPage teleportPagePrefab;
    public Transform container;
    public Transform verticalScrollSnapParent;
    private bool alreadyStarted;

    void Start()
    {
        UpdateTeleportContent();
        alreadyStarted = true;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on the first activation, so this flag keeps the content from
        // being built twice.
        if (alreadyStarted)
        {
            UpdateTeleportContent();
        }
    }

    public void UpdateTeleportContent()
    {
        if (currentVerticalScrollSnap != null)
        {
            //destroy existing one if needed
            if (PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints().Count == currentVerticalScrollSnap.ChildObjects.Length)
            {
                return;
            }
            Destroy(currentVerticalScrollSnap.gameObject);
        }
        currentVerticalScrollSnap = Instantiate(verticalScrollPrefab, verticalScrollSnapParent);
        currentVerticalScrollSnap.gameObject.SetActive(true);
        currentVerticalScrollSnap.transform.localScale = new Vector3(1,1,1);
        currentVerticalScrollSnap.transform.localPosition = new Vector3(0, 16.5f, 0);

       
        IList<string> list = PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints();
        // Opens on the last page.
        currentVerticalScrollSnap.StartingScreen = list.Count - 1;

        
        IList<string> listCopy = new List<string>(list);
        System.Linq.Enumerable.Reverse(listCopy);
       foreach (var teleportScene in listCopy)
        {
            TeleportPage page = Instantiate(teleportPagePrefab);
            page.transform.SetParent(currentVerticalScrollSnap._screensContainer.transform);
            // Read after SetParent, so each page's number is its index among the pages already
            // added: 0, 1, 2 and so on.
            page.SetPageNumber(page.transform.GetSiblingIndex());
            page.gameObject.SetActive(true);
            page.transform.localScale = new Vector3(1, 1, 1);
            page.SetPage(teleportScene);
        }
        currentVerticalScrollSnap.enabled = true;
    }

    public void Sleep()
    {
        // Uses the page under the current screen, so UpdateTeleportContent must already have built
        // the scroll snap.
        var teleportPage = currentVerticalScrollSnap.ChildObjects[currentVerticalScrollSnap.CurrentPage].GetComponent<TeleportPage>();
        PersistentSingleton<GameManager>.instance.ChangeRoom(teleportPage.sceneId, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.Sleep, true);
        PersistentSingleton<CampMenuManager>.instance.TurnOff();
    }
}
