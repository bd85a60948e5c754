/*
 * Selection group whose first selectable is the Selectable on the scroll snap's current page, so
 * focus starts on the page that is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GlossaryMenu : SelectableGroup {

    public HorizontalScrollSnap horizontalScrollSnap;

    public override Selectable GetFirstSelectable()
    {
        return horizontalScrollSnap.CurrentPageObject().GetComponent<Selectable>();
    }
}
