/*
 * A Saver for objects whose destruction was already saved. By default it leaves the object in
 * place and lowers the drop chance, amount and variance of its MoneyDropRandom, so a second kill
 * yields less money.
 */
using UnityEngine;

[RequireComponent(typeof(MoneyDropRandom))]
public class MoneyDroppedSaver : Saver {

    MoneyDropRandom moneyDrop;

    [Header("It saved its destruction. What are the new values?")]
    [Range(0, 1)]
    public float newChanceWhenAlreadyDead = 0.05f;
    public int newAmount = 3;
    public int newRandomAmountVariance = 2;

    [Space(10)]
    public bool overrideWhatToDoWhenDestroy = true;

    protected override void Awake() {
        moneyDrop = GetComponent<MoneyDropRandom>();
        base.Awake();
    }

    public override void AlreadySaved() {
        // With the override off, the base removal action also runs, and the drop values are still
        // changed below.
        if (!overrideWhatToDoWhenDestroy) {
            base.AlreadySaved();
        }
        moneyDrop.amount = newAmount;
        moneyDrop.randomAmountVariance = newRandomAmountVariance;
        moneyDrop.chanceToDrop = newChanceWhenAlreadyDead;
    }

}
