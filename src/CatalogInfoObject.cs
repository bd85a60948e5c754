/*
 * Stores a three-level catalog as an asset: one root, its level-1 entries, and each entry's
 * level-2 entries. It converts this into the ItemInfo tree that CatalogItem displays.
 * GetCatalogInfo walks the levels depth first. It copies each element's texts and translation IDs
 * into a new ItemInfo and attaches the children as arrays. Level-2 items get no subItems, so the
 * tree is at most three levels deep.
 */
using System.Collections.Generic;

using UnityEngine;

public class CatalogInfoObject : ScriptableObject {
    public RootElement rootElement;

    public CatalogItem.ItemInfo GetCatalogInfo () {
        var rootItemInfo = GetItemFromElement (rootElement.element);
        // Lists are sized from the array lengths, and a level with no entries yields an empty
        // subItems array, not null.
        List<CatalogItem.ItemInfo> lvl1List = new List<CatalogItem.ItemInfo> (rootElement.lvl1Elements.Length);

        foreach (var lvl1Element in rootElement.lvl1Elements) {
            var lvl1ItemInfo = GetItemFromElement (lvl1Element.element);
            List<CatalogItem.ItemInfo> lvl2List = new List<CatalogItem.ItemInfo> (lvl1Element.lvl2Elements.Length);

            foreach (LVL2Element lvl2Element in lvl1Element.lvl2Elements) {
                var lvl2ItemInfo = GetItemFromElement (lvl2Element.element);
                lvl2List.Add (lvl2ItemInfo);
            }

            lvl1ItemInfo.subItems = lvl2List.ToArray ();
            lvl1List.Add (lvl1ItemInfo);
        }

        rootItemInfo.subItems = lvl1List.ToArray ();
        return rootItemInfo;
    }

    /// <summary>
    /// Copies only the six text and ID fields, so the useTranslationFor flags stay false on the
    /// resulting ItemInfo.
    /// </summary>
    CatalogItem.ItemInfo GetItemFromElement (Element info) {
        return new CatalogItem.ItemInfo {
            itemSubtitle = info.itemSubtitle,
            itemSubtitleID = info.itemSubtitleID,
            itemTitle = info.itemTitle,
            itemTitleID = info.itemTitleID,
            itemDesc = info.itemDesc,
            itemDescID = info.itemDescID
        };
    }

    /// <summary>
    /// Holds one entry's texts; CatalogItem shows the translated ID whenever it is non-empty and
    /// uses the plain text otherwise.
    /// </summary>
    [System.Serializable]
    public class Element {
        [TranslationID]
        public string itemDescID = string.Empty;
        [TranslationID]
        public string itemTitleID = string.Empty;
        [TranslationID]
        public string itemSubtitleID = string.Empty;
        public string itemDesc = string.Empty;
        public string itemTitle = string.Empty;
        public string itemSubtitle = string.Empty;
        public bool useTranslationForDesc;
        public bool useTranslationForTitle;
        public bool useTranslationForSubtitle;
    }

    [System.Serializable]
    public class LVL2Element {
        public Element element;
    }

    [System.Serializable]
    public class LVL1Element {
        public Element element;
        public LVL2Element[] lvl2Elements;
    }

    [System.Serializable]
    public class RootElement {
        public Element element;
        public LVL1Element[] lvl1Elements;
    }
}
