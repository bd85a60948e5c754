/*
 * Keeps the sibling HUDScore showing the player's money. While enabled it follows OnMoneyChange
 * and animates each change, and Start repeats the refresh. On disable it unsubscribes and snaps
 * the score to the current money without animation.
 */
using UnityEngine;


[RequireComponent(typeof(HUDScore))]
public class HUDMoney : MonoBehaviour
{
    private HUDScore score;
    private PlayerController player;

    private void Awake()
    {
        score = GetComponent<HUDScore>();
    }

    private void OnEnable()
    {
        player = PersistentSingleton<GameManager>.instance.GetPlayer();
        if(player != null)
        {
            player.OnMoneyChange += MoneyChange;
            score.UpdateScore(player.GetCurrentMoney());
        }
    }

    private void Start()
    {
        if(player != null)
        {
            score.UpdateScore(player.GetCurrentMoney());
        }
    }

    private void MoneyChange(int money)
    {
        score.UpdateScore(money);
    }

    private void OnDisable()
    {
        if(player != null)
        {
            player.OnMoneyChange -= MoneyChange;
            score.UpdateScoreImmediate(player.GetCurrentMoney());
        }
    }
    
}
