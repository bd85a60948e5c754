/*
 * Text effect that clones another Text's content, font, overflow, best-fit and layout settings
 * onto its own Text before playing through the VFX base.
 */
using UnityEngine.UI;
using UnityEngine;

public class TextVFX : VFX, IReusable {

    [Header("Text VFX")]
    public Text text;

    private void Reset() {
        text = GetComponentInChildren<Text>();
    }

    public void CopyFromAndPlay(Text otherText) {
        CopyFrom(otherText);
        Play();
    }

    public void CopyFrom(Text otherText) {
        AquireQualitiesFromText(otherText);
    }

    public void CopyFrom(Text otherText, Vector3 pos) {
        AquireQualitiesFromText(otherText);

        // Set after copying, because the copy also takes the source's world position and would
        // overwrite this one.
        transform.position = pos;
    }

    /// <summary>
    /// Changes only the string; all other settings stay as last copied.
    /// </summary>
    public void SetText(string otherText) {
        text.text = otherText;
    }

    void AquireQualitiesFromText(Text otherText) {
        text.alignment = otherText.alignment;
        text.text = otherText.text;
        text.horizontalOverflow = otherText.horizontalOverflow;
        text.resizeTextForBestFit = otherText.resizeTextForBestFit;
        text.resizeTextMaxSize = otherText.resizeTextMaxSize;
        text.resizeTextMinSize = otherText.resizeTextMinSize;
        text.font = otherText.font;
        text.fontSize = otherText.fontSize;
        text.fontStyle = otherText.fontStyle;
        text.supportRichText = otherText.supportRichText;
        text.verticalOverflow = otherText.verticalOverflow;

        text.rectTransform.pivot = otherText.rectTransform.pivot;

        text.rectTransform.localScale = otherText.rectTransform.localScale;
        text.rectTransform.rotation = otherText.rectTransform.rotation;

        // Anchors are set before anchoredPosition, which is measured from them.
        text.rectTransform.anchorMax = otherText.rectTransform.anchorMax;
        text.rectTransform.anchorMin = otherText.rectTransform.anchorMin;
        text.rectTransform.anchoredPosition = otherText.rectTransform.anchoredPosition;
        // World position is copied last, so the text sits exactly over the source even under a
        // different parent.
        text.rectTransform.position = otherText.rectTransform.position;
    }
}
