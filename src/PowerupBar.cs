/*
 * Shows a count as a row of image slices. SetSize runs once only: it reuses the first child of
 * slicesParent as slice 0 and clones it for the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupBar : MonoBehaviour
{
    [HideInInspector]
    public int index;
    public Transform slicesParent;
    int size;
    Image[] slices;

    public Sprite spriteEmpty;
    public Sprite spriteFilled;

    public int startAmount;

    bool instantiated;

    public void SetSize(int size)
    {
        if (instantiated) return;
        instantiated = true;
        this.size = size;

        slices = new Image[size];
        Image baseObject = slicesParent.GetChild(0).GetComponent<Image>();
        slices[0] = baseObject;
        for (int i = 1; i < size; ++i)
        {
            slices[i] = Instantiate(baseObject, slicesParent);
        }
    }

    public void UpdateFillAmount(int qty)
    {
        for (int i = 0; i < size; ++i)
        {
            // Example: size 4 with qty 2 gives filled, filled, empty, empty. Any qty at or above
            // size fills every slice.
            slices[i].sprite = i < qty ? spriteFilled : spriteEmpty;
        }
    }
}
