/*
 * Shows an integer score that counts toward each new value with DOTween, plus an optional adder
 * text that flashes the signed change and then fades. _targetScore keeps the last value asked for,
 * so adder differences are measured from it and not from the number mid-count. Changes that arrive
 * while the adder is still playing add up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDScore : MonoBehaviour
{
    public Text score;
    public Text adder;
    public bool waitForAdderToAppear;

    [Space(10)]
    public int debugScore;

    [Space(10)]
    public Color colorHighlight = Color.white;

    public Color colorScore = Color.white;
    public Color colorAdder = Color.white;
    public Color colorTransparent = Color.white;

    [Space(10)]
    public float timeShowingAdderIn = 0.25f;

    public float timeShowingAdderOut = 3.0f;
    public float scoreVelocityPerSecond = 100;
    public float maxShowDuration = 5.0f;

    private Tweener scoreTweener;
    private Sequence adderTweener;

    private int _scoreNow;
    private int _targetScore;
    private int _differenceBefore;

    public int Score
    {
        get
        {
            return _scoreNow;
        }

        set
        {
            _scoreNow = value;
            score.text = _scoreNow.ToString();
        }
    }

   
	// Use this for initialization
	void Awake ()
    {
        score.color = colorScore;
        if(adder != null)
        {
            adder.color = colorTransparent;
        }
	}

    public void UpdateScoreImmediate(int value)
    {
        if(adderTweener != null && adderTweener.IsPlaying())
        {
            adderTweener.Kill();
        }
        Score = value;
        _targetScore = value;
    }

    public void UpdateScore(int value)
    {
        // The speed sets the duration, capped at maxShowDuration: going from 20 to 270 at 100 per
        // second takes 2.5 s, while a jump of 1000 is cut to 5 s.
        float duration = Mathf.Min((float)Mathf.Abs(value - Score) / scoreVelocityPerSecond, maxShowDuration);
        
        if(!waitForAdderToAppear)
        {
            // The new count starts from the number shown now and replaces any count in progress.
            if(scoreTweener != null)
            {
                scoreTweener.Kill();
            }
            scoreTweener = TweenScore(value, duration, Ease.OutCubic);
        }

        if (this.adder != null)
        {
            int diff = value - _targetScore;
            if (adderTweener != null && adderTweener.IsPlaying())
            {
                adderTweener.Kill();
                // A change that arrives while the adder plays adds to the previous one, so +30
                // then +20 shows +50.
                diff += _differenceBefore;
            }
            if (diff > 0)
            {
                adder.text = "+" + diff;
            }
            else if (diff < 0)
            {
                adder.text = "-" + Mathf.Abs(diff);
            }
            else if (diff == 0)
            {
                // A net change of zero shows no adder.
                _differenceBefore = 0;
                return;
            }

            adderTweener = DOTween.Sequence();
            adderTweener.Append(adder.DOColor(colorHighlight,timeShowingAdderIn).SetEase(Ease.OutSine));

            if(waitForAdderToAppear)
            {
                // When waiting, the count starts after the fade-in and runs alongside the fade-out
                // inserted at that moment; without an adder text in this mode the count never
                // starts.
                adderTweener.Append(TweenScore(value, duration, Ease.OutCubic));
                adderTweener.Insert(timeShowingAdderIn, adder.DOColor(colorTransparent,timeShowingAdderOut).SetEase(Ease.InSine));
            }
            else
            {
                adderTweener.Append(adder.DOColor(colorTransparent, timeShowingAdderOut).SetEase(Ease.InSine));
            }
            // The running total clears once the adder has faded.
            adderTweener.OnComplete(ResetAdder);
            adderTweener.Play();

            _differenceBefore = diff;
        }
        _targetScore = value;
    }

    private Tweener TweenScore(int value, float duration, Ease ease = Ease.OutCubic)
    {
        // The setter goes through Score, so the text updates on every step.
        return DOTween.To(() => _scoreNow, (x) => { Score = x;}, value, duration).SetEase(ease);
    }

    private void ResetAdder()
    {
        _differenceBefore = 0;
    }

    [Button]
    public void UpdateScoreDebug()
    {
        UpdateScore(debugScore);
    }

}
