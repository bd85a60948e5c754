/*
 * Sets the sibling HUDScore to startScore and then counts it up to scoreToSet, on Start, on each
 * enable, or both, as the flags choose. Both methods fetch the component because OnEnable runs
 * before Start.
 */
using UnityEngine;

[RequireComponent(typeof(HUDScore))]
public class HUDScoreStarter : MonoBehaviour
{
    public int startScore;
    public bool doOnEnable;
    private HUDScore _hudScore;

    public int scoreToSet = 100;
    public bool doOnStart = true;

	// Use this for initialization
	void Start ()
    {
        if(_hudScore == null)
        {
            _hudScore = GetComponent<HUDScore>();
        }
        if(doOnStart)
        {
            _hudScore.UpdateScoreImmediate(startScore);
            _hudScore.UpdateScore(scoreToSet);
        }
	}
	
    void OnEnable()
    {
        if (_hudScore == null)
        {
            _hudScore = GetComponent<HUDScore>();
        }
        if (doOnEnable)
        {
            _hudScore.UpdateScoreImmediate(startScore);
            _hudScore.UpdateScore(scoreToSet);
        }
    }

}
