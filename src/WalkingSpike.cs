/*
 * Leaves spikes behind a moving object from a pool of nSpikes instances made in Start. Every
 * stayDuration seconds, the next spike in turn is moved to this object's position and rotation and
 * turned on. The spike after it in the ring is then turned off, so at most nSpikes - 1 stay on.
 */
using UnityEngine;

public class WalkingSpike : MonoBehaviour {
	
    public Switchable spikePrefab;
    public float stayDuration;

    private float _stayTimer;
    private Switchable[] _spikes;
    private int _offSpike;

    public int nSpikes = 2;

	// Use this for initialization
	public void Start () {
        _spikes = new Switchable[nSpikes];
	    for(int i = 0; i < nSpikes; i++) {
            _spikes[i] = Instantiate(spikePrefab);
            _spikes[i].SetState(false);
        }

        _stayTimer = stayDuration;
        _offSpike = 0;
	}
	
	// Update is called once per frame
	void Update () {
        _stayTimer -= Time.deltaTime;

        // The timer is reset to its full length rather than carried over, so no more than one
        // spike is placed per frame.
        if(_stayTimer < 0) {
            _stayTimer = stayDuration;

            _spikes[_offSpike].transform.position = transform.position;
            _spikes[_offSpike].transform.rotation = transform.rotation;
            _spikes[_offSpike].TurnOn();

            // With 3 spikes, placing spike 2 wraps the index to 0, which is turned off, leaving
            // spikes 1 and 2 on.
            _offSpike = (_offSpike + 1) % _spikes.Length;

            _spikes[_offSpike].TurnOff();
        }
	}
}
