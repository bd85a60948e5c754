using UnityEngine;

/// <summary>
/// Flies along its Direction at its speed and hurts what it touches through the HealthChanger on the same object.
/// After lifeTime seconds (when above zero) it ends like a HealthChanger contact does.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float speed = 10f;
    public float lifeTime = 5f;
    /// <summary>
    /// Turns the object so that its up points along the direction.
    /// </summary>
    public bool faceDirection = true;

    private Vector2 _direction;
    private float _age;
    private Rigidbody2D _body;
    private HealthChanger _healthChanger;

    /// <summary>
    /// The unit direction of flight.
    /// </summary>
    public Vector2 Direction
    {
        get { return _direction; }
        set
        {
            _direction = value.normalized;
            if (faceDirection && _direction != Vector2.zero)
            {
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(_direction.y, _direction.x) * Mathf.Rad2Deg - 90f);
            }
        }
    }

    private void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
        _healthChanger = GetComponent<HealthChanger>();
    }

    private void OnEnable()
    {
        _age = 0f;
    }

    private void FixedUpdate()
    {
        Vector2 velocity = _direction * speed;
        if (_body != null)
        {
            _body.velocity = velocity;
        }
        else
        {
            transform.position += (Vector3)(velocity * Time.deltaTime);
        }
    }

    private void Update()
    {
        if (lifeTime <= 0f)
        {
            return;
        }
        _age += Time.deltaTime;
        if (_age >= lifeTime)
        {
            if (_healthChanger != null)
            {
                _healthChanger.DestroyObjectAndInstantiate();
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
