/*
 * Cheat controls driven by four Rewired actions on player 0. CheatMode keeps an on/off flag in
 * PlayerPrefsManager and announces changes. While the flag is off, CheatModeManager checks each
 * press against cheatButtonOrder and turns the flag on once the whole sequence is entered. While
 * it is on, Up and Down give or take buffs one step at a time, and Left and Right open a room
 * picker in ChangeRoomControll, where Up travels to the shown room and Down closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Dandara.Cheat
{
    /// <summary>
    /// The flag is stored as an int under key, and any value above 0 reads as on; nothing is
    /// cached, so every read of IsInCheatMode asks PlayerPrefsManager.
    /// </summary>
    public static class CheatMode
    {
        static string key = "CheatMode";
        public delegate void DelOnCheatModeChange(bool cheatModeIsOn);
        public static event DelOnCheatModeChange OnCheatModeChange;

        public static bool IsInCheatMode
        {
            get
            {
                return PersistentSingleton<PlayerPrefsManager>.instance.GetInt(key, 0) > 0;
            }
            set
            {
                // The event fires only on a real change and before the new value is stored, so a
                // handler that reads IsInCheatMode instead of its argument still sees the old
                // value.
                if (value != IsInCheatMode && OnCheatModeChange != null)
                {
                    OnCheatModeChange(value);
                }
                if (value)
                {
                    PersistentSingleton<PlayerPrefsManager>.instance.SetInt(key, 1);
                }
                else
                {
                    PersistentSingleton<PlayerPrefsManager>.instance.SetInt(key, 0);
                }
            }
        }
    }

    public class CheatModeManager : PersistentSingleton<CheatModeManager>
    {
        public GameObject invincibleFeedback;

        public CheatButton[] cheatButtonOrder;

        /// <summary>
        /// Room picker: whether roomToGoFeedback's GameObject is active is the only record of the
        /// picker being open, and _currentRoom indexes roomsToGo.
        /// </summary>
        [System.Serializable]
        public class ChangeRoomControll
        {
            public Text roomToGoFeedback;
            [SceneInfo]
            public string[] roomsToGo;

            /// <summary>
            /// Starts at 0 and is stepped before it is shown, so the first Right shows index 1 and
            /// the first Left shows the last room; the value is kept between openings.
            /// </summary>
            int _currentRoom;

            public void UpdateControll(CheatButton button)
            {
                // Both managers are needed, one for the label lookup and one for travel; without
                // either, every press is ignored.
                if (PersistentSingleton<MapManager>.instance == null || PersistentSingleton<GameManager>.instance == null)
                {
                    return;
                }

                // Up closes the picker and travels to the selected room; Down only closes it.
                switch (button)
                {
                    case CheatButton.Up:
                        EndControll();
                        ChangeToScene(roomsToGo[_currentRoom]);
                        break;
                    case CheatButton.Down:
                        EndControll();
                        break;
                    // Left and Right open the picker if needed and then step the selection, so the
                    // first press both shows the picker and moves.
                    case CheatButton.Left:
                        if (!IsOnControll())
                        {
                            StartControll();
                        }
                        UpdateCurrentRoom(_currentRoom - 1);
                        break;
                    case CheatButton.Right:
                        if (!IsOnControll())
                        {
                            StartControll();
                        }
                        UpdateCurrentRoom(_currentRoom + 1);
                        break;
                }
            }

            void UpdateCurrentRoom(int val)
            {
                // C# remainder keeps the sign of the dividend, so a negative result is shifted up:
                // with 4 rooms, 0 - 1 gives -1 % 4 = -1, then +4 = 3; from 3, Right gives 4 % 4 =
                // 0.
                _currentRoom = val % roomsToGo.Length;
                if (_currentRoom < 0)
                {
                    _currentRoom += roomsToGo.Length;
                }

                MapRoom relatedMapRoom = PersistentSingleton<MapManager>.instance.map.GetRelatedMapRoom(roomsToGo[_currentRoom]);

                // The label is the area name, then " - " and the room name when the room name
                // differs from the area name and both are non-empty; area "A" with room "B" gives
                // "A - B", both "A" give "A", and an empty area with room "B" gives "B". Without a
                // map room the raw scene name is shown.
                string showText = string.Empty;
                if (relatedMapRoom != null)
                {
                    Debug.Log("'" + relatedMapRoom.GetAreaName() + "' '" + relatedMapRoom.GetRoomName() + "'");
                    showText += relatedMapRoom.GetAreaName();

                    if (showText != relatedMapRoom.GetRoomName())
                    {
                        if (showText != string.Empty && relatedMapRoom.GetRoomName() != string.Empty)
                        {
                            showText += " - ";
                        }
                        showText += relatedMapRoom.GetRoomName();
                    }
                }
                else
                {
                    showText = roomsToGo[_currentRoom];
                }

                roomToGoFeedback.text = showText;
            }

            public void StartControll()
            {
                roomToGoFeedback.gameObject.SetActive(true);
            }

            public void EndControll()
            {
                roomToGoFeedback.gameObject.SetActive(false);
            }

            public bool IsOnControll()
            {
                return roomToGoFeedback.gameObject.activeSelf;
            }

            /// <summary>
            /// This is the four-argument ChangeRoom, arriving at the Camp spawn with the Sleep
            /// transition.
            /// </summary>
            void ChangeToScene(string scene)
            {
                PersistentSingleton<GameManager>.instance.ChangeRoom(scene, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.Sleep, true);
            }
        }

        [Space]
        public ChangeRoomControll changeRoomControll;

        public enum CheatButton
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Looked up once in Start; if there is no GameManager then, BuffUp and BuffDown do
        /// nothing.
        /// </summary>
        Player _rePlayer;
        PlayerController _player;

        int _currentCheatButtonIndex;

        private void Start()
        {
            _rePlayer = ReInput.players.GetPlayer(0);
            // Removal in OnDestroy must use the same ids and delegates.
            _rePlayer.AddInputEventDelegate(UpAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_UP);
            _rePlayer.AddInputEventDelegate(DownAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_DOWN);
            _rePlayer.AddInputEventDelegate(LeftAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_LEFT);
            _rePlayer.AddInputEventDelegate(RightAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_RIGHT);

            if (PersistentSingleton<GameManager>.instance != null)
            {
                _player = PersistentSingleton<GameManager>.instance.GetPlayer();
            }

            // The picker starts hidden so Up and Down act as buffs until Left or Right is pressed.
            changeRoomControll.EndControll();
        }

        private void OnDestroy()
        {
            if (_rePlayer != null)
            {
                _rePlayer.RemoveInputEventDelegate(UpAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_UP);
                _rePlayer.RemoveInputEventDelegate(DownAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_DOWN);
                _rePlayer.RemoveInputEventDelegate(LeftAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_LEFT);
                _rePlayer.RemoveInputEventDelegate(RightAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CHEAT_RIGHT);
            }
        }

        /// <summary>
        /// Up and Down check the picker first because while it is open they mean travel and close;
        /// otherwise they buff and unbuff. Left and Right always go to the picker in cheat mode.
        /// </summary>
        void UpAction(InputActionEventData data)
        {
            if (CheatMode.IsInCheatMode)
            {
                if (changeRoomControll.IsOnControll())
                {
                    changeRoomControll.UpdateControll(CheatButton.Up);
                }
                else
                {
                    BuffUp();
                }
            }
            else
            {
                TestUnlockCheatMode(CheatButton.Up);
            }
        }

        void DownAction(InputActionEventData data)
        {
            if (CheatMode.IsInCheatMode)
            {
                if (changeRoomControll.IsOnControll())
                {
                    changeRoomControll.UpdateControll(CheatButton.Down);
                }
                else
                {
                    BuffDown();
                }
            }
            else
            {
                TestUnlockCheatMode(CheatButton.Down);
            }
        }

        void LeftAction(InputActionEventData data)
        {
            if (CheatMode.IsInCheatMode)
            {
                changeRoomControll.UpdateControll(CheatButton.Left);
            }
            else
            {
                TestUnlockCheatMode(CheatButton.Left);
            }
        }

        void RightAction(InputActionEventData data)
        {
            if (CheatMode.IsInCheatMode)
            {
                changeRoomControll.UpdateControll(CheatButton.Right);
            }
            else
            {
                TestUnlockCheatMode(CheatButton.Right);
            }
        }

        /// <summary>
        /// Each press applies only the next tier: first permanent invincibility; then the map
        /// powerup and HUD; then every available weapon, the shield and the four stones. A tier in
        /// which any call returns true ends the press there. Once those tiers report nothing new,
        /// every press unlocks the health, ammo and flask powerups and upgrades and restores the
        /// player's status.
        /// </summary>
        void BuffUp()
        {
            PowerupManager powMan = PersistentSingleton<PowerupManager>.instance;
            if (powMan == null || _player == null)
            {
                return;
            }

            if (!_player.Health.IsInvincibleForever())
            {
                _player.Health.SetInvincibleForever(true);
                return;
            }

            bool unlockedSomething = false;

            if (powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_Map)))
            {
                unlockedSomething = true;
            }

            if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.HUD_Unlock))
            {
                unlockedSomething = true;
            }
            if (unlockedSomething)
            {
                return;
            }

            unlockedSomething = false;
            foreach (PlayerWeapons.Weapon weapon in _player.Weapons.availableWeaponSet.weapons)
            {
                // A weapon whose story event unlock returns true is also added to the player's
                // weapons.
                if (PersistentSingleton<StoryManager>.instance.UnlockEvent(weapon.character.storyEvent))
                {
                    unlockedSomething = true;
                    PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.AddNewWeapon(weapon.character.storyEvent);
                }
            }

            if (powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_Shield)))
            {
                unlockedSomething = true;
            }

            if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Creation))
            {
                unlockedSomething = true;
            }
            if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Dreams))
            {
                unlockedSomething = true;
            }
            if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Intention))
            {
                unlockedSomething = true;
            }
            if (PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Remembrance))
            {
                unlockedSomething = true;
            }

            if (unlockedSomething)
            {
                return;
            }

            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_Health));
            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_Ammo));
            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_HealthFlask));
            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_ManaFlask));
            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_HealthFlaskUpgrade));
            powMan.TryUnlockWithoutShow(powMan.GetPowerup(StoryEvent.PU_ManaFlaskUpgrade));

            _player.RestoreStatus();
        }

        /// <summary>
        /// Undoes in steps: a press while invincible only removes permanent invincibility; a press
        /// while not invincible resets the unlock sequence and turns cheat mode off. Unlocked items
        /// are not taken back.
        /// </summary>
        void BuffDown()
        {
            if (_player == null)
            {
                return;
            }

            if (_player.Health.IsInvincibleForever())
            {
                _player.Health.SetInvincibleForever(false);
                return;
            }
            
            _currentCheatButtonIndex = 0;
            CheatMode.IsInCheatMode = false;
        }

        /// <summary>
        /// Advances on a match; on a mismatch it restarts, but a press equal to the first button
        /// counts as step one. E.g. with order Up, Up, Down and presses Up, Up, Up, the third Up
        /// fails against Down and leaves the index at 1. Reaching the full length turns cheat mode
        /// on and resets the index.
        /// </summary>
        void TestUnlockCheatMode(CheatButton button)
        {
            if (cheatButtonOrder[_currentCheatButtonIndex] == button)
            {
                _currentCheatButtonIndex++;
                Debug.Log("Cheat Mode Forward! " + _currentCheatButtonIndex);
            }
            else
            {
                _currentCheatButtonIndex = 0;
                if (cheatButtonOrder[0] == button)
                {
                    _currentCheatButtonIndex++;
                }
                Debug.Log("Cheat Mode Wrong go back to beginning! " + _currentCheatButtonIndex);
            }

            if (_currentCheatButtonIndex >= cheatButtonOrder.Length)
            {
                Debug.Log("Cheat Mode Activated! ");
                _currentCheatButtonIndex = 0;
                CheatMode.IsInCheatMode = true;
            }
        }
    }
}
