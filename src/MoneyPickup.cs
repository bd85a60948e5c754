using UnityEngine;

/// <summary>
/// A pooled coin worth value. The player collects it by touching it: the money is added and the coin
/// stops, which frees it for the pool.
/// </summary>
public class MoneyPickup : MonoBehaviour, IReusable
{
    public int value = 1;

    public event IReusableEvent OnFinish;

    private bool _collected;

    Transform IReusable.transform
    {
        get { return transform; }
    }

    public bool IsPlaying()
    {
        return gameObject.activeSelf;
    }

    public void MakeItReusable()
    {
        _collected = false;
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        if (body != null)
        {
            body.velocity = Vector2.zero;
            body.angularVelocity = 0f;
        }
    }

    public void Play()
    {
        gameObject.SetActive(true);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        Collect(col);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Collect(collision.collider);
    }

    private void Collect(Collider2D col)
    {
        if (_collected)
        {
            return;
        }
        PlayerController player = col.GetComponentInParent<PlayerController>();
        if (player == null)
        {
            return;
        }
        _collected = true;
        player.AddMoney(value);
        Stop();
    }
}
