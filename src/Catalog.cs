/*
 * At startup, feeds the asset's item tree into the top CatalogItem and numbers it 0.
 */
using UnityEngine;

public class Catalog : MonoBehaviour {

    public CatalogInfoObject catalogInfo;

    public CatalogItem highestItemContainer;

    private void Awake () {
        if (catalogInfo != null && highestItemContainer != null) {
            highestItemContainer.SetInfo (catalogInfo.GetCatalogInfo (), 0);
        }
    }
}
