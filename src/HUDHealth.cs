/*
 * Mirrors the player's health as a row of child icons, with one Switchable child per point of
 * maximum health and the first current-health ones turned on. The HealthContainer is found through
 * GameManager in Awake. Its OnHealthChange event is followed only while this object is enabled,
 * and Start draws the first state.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDHealth : MonoBehaviour
{
    public Switchable healthImgPrefab;

    private List<Switchable> _childrenList;
    private HealthContainer playerHealth;


    void Awake()
    {
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        playerHealth = player.GetComponent<HealthContainer>();
    }

    public void OnEnable()
    {
        SubscribeFighter(playerHealth);
    }

    void OnDisable()
    {
        UnsubscribeFighter(playerHealth);
    }

    void Start()
    {
        UpdateHealthShow(HealthEffectType.Heal, playerHealth.GetCurrentHealth(), playerHealth);
    }

    public void SubscribeFighter(HealthContainer healthHolder)
    {
        if (healthHolder != null)
        {
            healthHolder.OnHealthChange += UpdateHealthShow;
        }
    }

    public void UnsubscribeFighter(HealthContainer healthHolder)
    {
        if (healthHolder != null)
        {
            healthHolder.OnHealthChange -= UpdateHealthShow;
        }
    }


    void UpdateHealthShow(HealthEffectType type, float amount, IHealthContainer healthHolder, HealthChanger origin = null)
    {
        if (_childrenList == null)
            _childrenList = new List<Switchable>(transform.childCount);

        // Refills the list with the active Switchable components here and below, so the counts
        // start from what already exists.
        GetComponentsInChildren<Switchable>(_childrenList);

        // Icons are destroyed or added until there is one per point of maximum health.
        while(_childrenList.Count > healthHolder.GetMaxHealth())
        {
            GameObject toRuin = _childrenList.Pop().gameObject;
            GameObject.Destroy(toRuin);
        }

        while(_childrenList.Count < healthHolder.GetMaxHealth())
        {
            Switchable newImg = GameObject.Instantiate(healthImgPrefab);
            newImg.transform.SetParent(transform, true);
            newImg.transform.localScale = Vector3.one;
            _childrenList.Add(newImg);
        }

        int index = 0;

        // With max health 5 and current 3, the first three icons turn on and the last two turn
        // off; this object's own Switchable, if it has one, is skipped.
        foreach(Switchable img in _childrenList)
        {
            if (img.gameObject != gameObject)
            {
                if (index < healthHolder.GetCurrentHealth())
                {
                    img.TurnOn();
                    index++;
                }
                else
                    img.TurnOff();
            }
        }
    }
}
