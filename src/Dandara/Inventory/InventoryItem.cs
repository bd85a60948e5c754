/*
 * Abstract inventory item whose count, maximum and level live in one ItemState, loaded from
 * SaveManager under "InventoryItem" plus the character's story event, or taken from startingState.
 * Every change writes the state back through StateUpdated and then invokes OnStateUpdated. UseItem
 * checks IsCurrentlyAbleToBeUsed, runs the subclass's ItemEffect, and spends one item only when
 * the effect reports success.
 */
using UnityEngine;
using UnityEngine.Events;

using DialogueSystem;
using System;

namespace Dandara.Inventory
{
    public abstract class InventoryItem : MonoBehaviour
    {
        public DialogueCharacter itemCharacter;
        public ItemState startingState;
        [SerializeField]
        private float useCoolDownDuration;

        [ReadOnly]
        public UnityEvent OnStateUpdated;

        [ReadOnly]
        [SerializeField]
        private ItemState _state;

        [Serializable]
        public struct ItemState
        {
            public int itemMax;
            public int itemCount;
            public int level;
        }

        /// <summary>
        /// Requires itemCharacter to be set, since its storyEvent forms the save key.
        /// </summary>
        private string GetSaveID()
        {
            return "InventoryItem" + itemCharacter.storyEvent.ToString();
        }

        /// <summary>
        /// Loads and then writes the state straight back, so the save holds an entry even on first
        /// run.
        /// </summary>
        private void Awake()
        {
            GetState();
            StateUpdated();
        }

        protected void StateUpdated()
        {
            if (PersistentSingleton<SaveManager>.instance != null)
                PersistentSingleton<SaveManager>.instance.Set(GetSaveID(), _state, false);
        }

        private void GetState()
        {
            if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(GetSaveID()))
            {
                // The cast assumes the saved object under this key is an ItemState.
                _state = (ItemState)PersistentSingleton<SaveManager>.instance.Get(GetSaveID());
            }
            else
            {
                _state = startingState;
            }
        }

        public float GetCoolDownDuration()
        {
            return useCoolDownDuration;
        }

        /// <summary>
        /// Raises only the maximum; the count is left as is and is not clamped.
        /// </summary>
        public void IncreaseItemMax(int ammount = 1)
        {
            _state.itemMax += ammount;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public void IncreaseItemLevel()
        {
            _state.level++;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public void RefillItem(int ammount = 1)
        {
            // Clamped to the maximum, e.g. max 3, count 2, amount 5 gives min(3, 7) = 3.
            _state.itemCount = Mathf.Min(_state.itemMax, _state.itemCount + ammount);
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public void RefillItemToMax()
        {
            _state.itemCount = _state.itemMax;
            StateUpdated();
            OnStateUpdated.Invoke();
        }

        public bool HasItem()
        {
            return _state.itemCount > 0;
        }

        public bool CanCarryMore()
        {
            return _state.itemCount < _state.itemMax;
        }

        public int ItemCount()
        {
            return _state.itemCount;
        }

        public int ItemMax()
        {
            return _state.itemMax;
        }

        public int ItemLevel()
        {
            return _state.level;
        }

        /// <summary>
        /// Returns false and keeps the count when the item cannot be used or ItemEffect fails.
        /// </summary>
        public bool UseItem()
        {
            if (!IsCurrentlyAbleToBeUsed())
                return false;

            if (ItemEffect())
            {
                // Mathf.Max keeps the count from dropping below zero.
                _state.itemCount = Mathf.Max(0, _state.itemCount - 1);
                StateUpdated();
                OnStateUpdated.Invoke();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclasses add conditions on top of having at least one item.
        /// </summary>
        public virtual bool IsCurrentlyAbleToBeUsed()
        {
            return HasItem();
        }

        protected abstract bool ItemEffect();
    }
}
