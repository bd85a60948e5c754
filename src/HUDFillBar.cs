/*
 * Shows a 0–1 rate as an Image fill, stored inverted when `inverted` is set, and sizes a border, a
 * cost marker and a row of division bars in proportion to an ammo amount. Awake snaps the fill to
 * startRate, and later SetRate calls animate it with DOTween. All sizes share _ammoToPixelRate,
 * which is computed once from the border's starting length over a fixed maximum of 100, in Start
 * or in the first SetBorderUnits call, whichever runs first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDFillBar : MonoBehaviour {
    public Color fillColor = Color.red;
    public Color highlightColor = Color.white;

	[Header("Required")]
	public Image fillImg;

    [Header("Fill Rate setup")]
    public bool inverted = true;

    public Ease easing = Ease.InOutCubic;
    public float changeDownDuration = 0.2f;
    public float changeUpDuration = 1f;
    public float startRate;
    public float highlightDuration = 0.1f;

    [Header("Border setup")]
    public RectTransform.Axis borderAxisGrowth = RectTransform.Axis.Vertical;

    public RectTransform borderArea;
    /// <summary>
    /// Pixels per ammo unit along borderAxisGrowth; a border 200 px tall at start gives 200 / 100 =
    /// 2.
    /// </summary>
    [ReadOnly]
    [SerializeField]
    private float _ammoToPixelRate;
    private float _maxPossibleSize;
    private const float DEFAULT_MAX_AMMO = 100f;

    [Header("Subdivisions setup")]
    public LayoutElement divisionBarTemplate;

    public RectTransform divisionsContainer;
    public float ammoPerDivision;
    public int numberOfDivisionsOffset;
    private List<LayoutElement> divisions = new List<LayoutElement>(9);

    [Header("Cost Show Setup")]
    public RectTransform costObject;

    public float minumumCostToAppear = 2.0f;
    private Tween _fillTween;

    private bool _initialized;
    

	void Awake() {
        SetRate(startRate, false);
	}
	void Start () {
        InitializeRates();
    }

    private void InitializeRates()
    {
        // The guard ties the rate to the border's first size, because SetBorderUnits later resizes
        // that same border and measuring it again would skew every size.
        if(_initialized)
        {
            return;
        }
        _initialized = true;
        _maxPossibleSize = GetInitialMaxSize();
        _ammoToPixelRate = _maxPossibleSize / GetMaxAmmo();

    }

    private float GetInitialMaxSize()
    {
        switch(borderAxisGrowth)
        {
            case RectTransform.Axis.Horizontal:
                return borderArea.rect.width;
            case RectTransform.Axis.Vertical:
                return borderArea.rect.height;
            default:
                return borderArea.rect.size.magnitude;
        }
    }

    private float GetMaxAmmo()
    {
        return DEFAULT_MAX_AMMO;
    }

    public float GetCurrentShownRate()
    {
        // Undoes the inversion that SetRate applies, so inverted with fillAmount 0.7 reads as 0.3.
        return inverted ? 1.0f - fillImg.fillAmount : fillImg.fillAmount;
    }

    public void SetRate(float value, bool tweens = true)
    {
        // Finishing a running tween first makes the direction, and the next tween, start from the
        // last target value rather than a midway value.
        if(_fillTween != null && _fillTween.IsPlaying())
        {
            _fillTween.Complete();
        }

        // A target equal to the shown rate counts as decreasing and uses changeDownDuration.
        bool decreasing = GetCurrentShownRate() >= value;

        float duration = (decreasing)? changeDownDuration : changeUpDuration;

        // With tweens off or a zero duration the fill is set at once, with no highlight flash.
        if(tweens && duration > 0)
        {
            if(highlightColor != fillColor)
            {
                fillImg.color = highlightColor;
                fillImg.DOColor(fillColor, highlightDuration);
            }
            // Only the fill tween is stored, so the Complete call above does not touch the colour
            // fade.
            _fillTween = fillImg.DOFillAmount(inverted ? (1.0f - value) : value, duration).SetEase(easing);
        }
        else
        {
            fillImg.fillAmount = inverted ? (1.0f - value) : value;
        }
    }

    public void SetCostShow(float cost)
    {
        if (costObject == null)
            return;

        costObject.gameObject.SetActive(cost > minumumCostToAppear);
        // At 2 px per unit, a cost of 15 gives 30 px.
        costObject.SetSizeWithCurrentAnchors(borderAxisGrowth, _ammoToPixelRate * cost);
    }

    public void SetBorderUnits(float currentMaxAmmo)
    {
        if (borderArea == null)
            return;

        // Makes sure the rate exists even when this runs before Start.
        InitializeRates();

        borderArea.SetSizeWithCurrentAnchors(borderAxisGrowth, _ammoToPixelRate * currentMaxAmmo);
        if (divisionsContainer != null && divisionBarTemplate != null)
        {
            // For example, 250 ammo at 100 per division floors to 2, and an offset of 1 makes 3
            // bars.
            int totalDivisions = numberOfDivisionsOffset + Mathf.FloorToInt(currentMaxAmmo / ammoPerDivision);
            // Surplus bars come off the list and are destroyed, while kept bars keep the size they
            // were created with.
            while (divisions.Count > totalDivisions)
            {
                Destroy(divisions.Pop().gameObject);
            }
            while (divisions.Count < totalDivisions)
            {
                LayoutElement newDivision = Instantiate(divisionBarTemplate);
                newDivision.transform.SetParent(divisionsContainer);
                // Reset after parenting so the copy is not scaled by the container's transform.
                newDivision.transform.localScale = Vector3.one;
              
                switch (borderAxisGrowth)
                {
                    case RectTransform.Axis.Horizontal:
                        // Each bar spans ammoPerDivision units, so 100 units at 2 px per unit
                        // gives 200 px.
                        newDivision.preferredWidth = _ammoToPixelRate * ammoPerDivision;
                        break;

                    case RectTransform.Axis.Vertical:
                        newDivision.preferredHeight = _ammoToPixelRate * ammoPerDivision;
                        break;

                    default:
                        break;
                }

                // Activated explicitly, so the template can stay inactive.
                newDivision.gameObject.SetActive(true);
                divisions.Add(newDivision);
            }
        }
    }
}
