/*
 * Displays one catalog entry and builds its children recursively. SetInfo writes the number and
 * texts, then calls AddItem for each sub-item. AddItem clones a template, fills the clone through
 * SetInfo and parents it under the container, so one call instantiates a whole tree. Sub-item
 * numbers come from subItemsNextNumber, which grows by one with each added child.
 */
using UnityEngine;
using UnityEngine.UI;



public class CatalogItem : MonoBehaviour {
    [ReadOnly]
    public int itemNumber = 0;
    public Text itemNumberText;
    public Text itemTitle;
    public Text itemSubtitle;
    public Text itemDesc;

    [Space]
    public CatalogItem subItemPrefab;
    public RectTransform subItemsContainer;
    public int subItemsNextNumber = 0;

    public void SetInfo (ItemInfo info, int number) {
        itemNumber = number;

        if (itemNumberText != null) {
            itemNumberText.text = itemNumber + ".";
        }

        // In each text field, a non-empty translation ID wins over plain text. If both are empty,
        // the text object is hidden; for example, an empty ID with the title "Intro" shows Intro.
        if (itemTitle != null) {
            if (info.itemTitleID != string.Empty) {
                itemTitle.text = Translate.Get (info.itemTitleID);
            } else if (info.itemTitle != string.Empty) {
                itemTitle.text = info.itemTitle;
            } else {
                itemTitle.gameObject.SetActive (false);
            }
        }
        if (itemDesc != null) {
            if (info.itemDescID != string.Empty) {
                itemDesc.text = Translate.Get (info.itemDescID);
            } else if (info.itemDesc != string.Empty) {
                itemDesc.text = info.itemDesc;
            } else {
                itemDesc.gameObject.SetActive (false);
            }
        }
        if (itemSubtitle != null) {
            if (info.itemSubtitleID != string.Empty) {
                itemSubtitle.text = Translate.Get (info.itemSubtitleID);
            } else if (info.itemSubtitle != string.Empty) {
                itemSubtitle.text = info.itemSubtitle;
            } else {
                itemSubtitle.gameObject.SetActive (false);
            }
        }

        if (info.subItems != null && info.subItems.Length > 0) {
            foreach (ItemInfo itemSubItem in info.subItems) {
                AddItem (itemSubItem);
            }
        }
    }

    /// <summary>
    /// With no template and no prefab, this item clones itself. The clone copies its current
    /// fields, including subItemsNextNumber, along with the children already under it. The clone is
    /// parented without keeping its world position, so it takes the container's layout.
    /// </summary>
    public void AddItem (ItemInfo info, CatalogItem itemToClone = null) {
        // check if has item to clone else clones this item
        if (itemToClone == null)
            itemToClone = subItemPrefab != null ? subItemPrefab : this;

        CatalogItem clone = Instantiate (itemToClone);
        clone.gameObject.SetActive (true);
        // The number is read before the increment, so with the default start of 0, three sub-items
        // are numbered 0, 1 and 2.
        clone.SetInfo (info, subItemsNextNumber);
        subItemsNextNumber++;

        // check if has a parent to put this item, else place it on this item transform
        clone.transform.SetParent (subItemsContainer != null ? subItemsContainer : transform, false);
    }

    /// <summary>
    /// A plain data node, filled by CatalogInfoObject. Its useTranslationFor flags are not read by
    /// SetInfo.
    /// </summary>
    public class ItemInfo {
        [TranslationID]
        public string itemDescID = string.Empty;
        [TranslationID]
        public string itemTitleID = string.Empty;
        [TranslationID]
        public string itemSubtitleID = string.Empty;
        public string itemDesc = string.Empty;
        public string itemTitle = string.Empty;
        public string itemSubtitle = string.Empty;
        public ItemInfo[] subItems;
        public bool useTranslationForDesc;
        public bool useTranslationForTitle;
        public bool useTranslationForSubtitle;
    }
}
