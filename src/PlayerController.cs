/*
 * A persistent Unity component turns Rewired input into jumping, shooting, shielding, interacting
 * and camera aiming for the player, and keeps a serializable PlayerState in step with the
 * SaveManager. Each frame Update reads both aim sticks, rotated into camera space. It then either
 * cancels all aiming while locked, or moves the camera and drives gun and jump aim. Button presses
 * arrive through Rewired input event delegates subscribed in Awake. Health, ammo, weapon and
 * jumper events funnel into StateUpdated, which copies component values into state and saves them.
 * Locks are string ids held in a set; a death stores position and money so a token can be spawned
 * when that scene loads again.
 */
using Dandara;
using Dandara.Inventory;
using Dandara.Rumble;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Jumper is required because Awake reads it with GetComponent and subscribes to its events at
/// once; HealthContainer is fetched the same way and must also be present.
/// </summary>
[RequireComponent(typeof(Jumper))]
public class PlayerController : MonoBehaviour
{
    public delegate void DelPlayerControllerEvent();
    public delegate void DelPlayerLockedEvent(string lockID);
    public delegate void DelPlayerMoneyEvent(int money);
    /// <summary>
    /// Raised at the end of GetState, which runs inside Awake.
    /// </summary>
    public event DelPlayerControllerEvent OnLoaded;
    /// <summary>
    /// OnLock fires when the lock set goes from empty to one id, and OnUnlock when it becomes empty
    /// again, so listeners see whole locked periods rather than each id.
    /// </summary>
    public event DelPlayerLockedEvent OnLock;
    public event DelPlayerControllerEvent OnUnlock;
    /// <summary>
    /// Receives the new total, not the amount added or removed.
    /// </summary>
    public event DelPlayerMoneyEvent OnMoneyChange;
    public event DelPlayerControllerEvent OnStartExchangingMoney;
    public event DelPlayerControllerEvent OnFinishExchangingMoney;
    public event DelPlayerControllerEvent OnRestoredPlayer;
    /// <summary>
    /// OnAnyMovement is raised when the jumper starts a boost or updates state while aiming.
    /// OnAnyAttack is raised on gun begin, shot or secondary shot. Awake hooks both into
    /// DidAnyMovementOrAttack, so OnAnyMovementOrAttack follows either one.
    /// </summary>
    public event DelPlayerControllerEvent OnAnyMovement;
    public event DelPlayerControllerEvent OnAnyAttack;
    public event DelPlayerControllerEvent OnAnyMovementOrAttack;
    public event DelPlayerDeathPlaceChangedEvent OnDeathPlaceChanged;
    /// <summary>
    /// Add and remove go straight to _interactor's event, so _interactor must be assigned before
    /// anyone subscribes.
    /// </summary>
    public event InteractorController.DelPlayerInteractEvent OnInteract
    {
        add
        {
            _interactor.OnInteract += value;
        }
        remove
        {
            _interactor.OnInteract -= value;
        }
    }
    public event DelPlayerControllerEvent OnInteractableUpdated
    {
        add
        {
            _interactor.OnInteractableUpdated += value;
        }
        remove
        {
            _interactor.OnInteractableUpdated -= value;
        }
    }
    /// <summary>
    /// OnUpdateJumpInput carries the raw stick direction, before any reflection or clamping done in
    /// UpdateJump. OnUpdateNoJumpInput fires when that direction is not usable for a jump.
    /// OnUpdateJumpInputStop fires when aiming is cancelled or a jump is called.
    /// </summary>
    public event DelAimEvent OnUpdateJumpInput;
    public event DelAimEvent OnUpdateNoJumpInput;
    public event DelPlayerControllerEvent OnUpdateJumpInputStop;
    /// <summary>
    /// Key under which the whole PlayerState struct is stored in and read from the SaveManager.
    /// </summary>
    public const string SAVE_ID_PLAYER_STATE = "PlayerController.PlayerState";
    /// <summary>
    /// Rewired action ids passed to GetAxis2D, GetButton and the input event delegates; they must
    /// match the Rewired input configuration.
    /// </summary>
    private const int REWIRED_ACTION_AIM_ATTACK_HORIZONTAL = 19;
    private const int REWIRED_ACTION_AIM_ATTACK_VERTICAL = 20;
    private const int REWIRED_ACTION_AIM_JUMP_VERTICAL = 21;
    private const int REWIRED_ACTION_AIM_JUMP_HORIZONTAL = 22;
    private const int REWIRED_ACTION_SHOOT_JUMP = 23;
    private const int REWIRED_ACTION_SHOOT_ATTACK = 24;
    private const int REWIRED_ACTION_HEAL = 26;
    private const int REWIRED_ACTION_MANA = 27;
    private const int REWIRED_ACTION_SUPER_SHOOT = 28;
    private const int REWIRED_ACTION_INTERACT = 29;
    private const int REWIRED_ACTION_PARRY = 30;
    /// <summary>
    /// Map category that Lock disables and Unlock re-enables through
    /// RewiredCategoryAndLayoutManager.
    /// </summary>
    private const int REWIRED_CATEGORY_BASE = 3;
    /// <summary>
    /// currentMoney, currentLife, maxLives and lastDeath live only here; StateUpdated overwrites
    /// the health, ammo and weapon fields from the components.
    /// </summary>
    public PlayerState state;
    public StoryEvent powerupHealth;
    public StoryEvent powerupAmmo;
    public InventoryManager inventoryManager;
    private int _rewiredPlayerID;
    private Rewired.Player _rewiredPlayer;
    /// <summary>
    /// Seconds after StartJumpBuffer during which CheckJumpBuffer still turns the earlier press
    /// into a jump.
    /// </summary>
    public float jumpBufferTime;
    private float _jumpBufferTimestamp;
    private bool _wasGrounded;
    private bool _wasAimLocked;
    /// <summary>
    /// Cone settings applied to the jumper when the input mode changes: the dragging set for touch
    /// and mouse, the gamepad set otherwise.
    /// </summary>
    public SearchConeData jumperHelperDataIfDragging;
    public SearchConeData jumperHelperDataIfGamepad;
    [SerializeField]
    [Header("Needed components")]
    private AmmoGun _gun;
    [SerializeField]
    private PlayerWeapons _weapons;
    [SerializeField]
    private ChargedShotgunStylePowerupController _mainWeaponPower;
    public StoryEvent eventNeededForShield;
    [SerializeField]
    private ShieldController _shield;
    [SerializeField]
    private FlaskController _flask;
    [SerializeField]
    private InteractorController _interactor;
    [SerializeField]
    [Header("Recharge ammo with money")]
    private float manaGainPerSecond;
    [SerializeField]
    private int moneyCostPerSecond;
    private Coroutine rechargingAmmo;
    [Header("Jumper Control")]
    public float aimingAngle = 89f;
    public float jumpVsInteractAngle = 135f;
    public float jumpCancelAngle = 115f;
    /// <summary>
    /// Speed handed to ExpellFromGround when the player takes damage.
    /// </summary>
    public float fluctuateSpeedOnHit = 10f;
    [Header("Flasks")]
    public float manaFlaskEffectMultiplier = 1f;
    [Header("Lock")]
    public Switchable lockSwitchable;
    [Header("Death")]
    public InstantRumbleData rumbleWhenDie;
    /// <summary>
    /// When set and an object with this tag exists, the death token takes that object's position
    /// and rotation instead of the recorded death point.
    /// </summary>
    public string forcedDeathPositionTag;
    public MoneyDrop moneyRetriavalTokenPrefab;
    /// <summary>
    /// Captured in OnHealthChange before ExpellFromGround launches the player, because by the time
    /// death is handled the jumper is already off the ground.
    /// </summary>
    private bool groundedOnLastDamage;
    /// <summary>
    /// Fraction of current money stored in the death record; tokenDistanceFromGround lifts the
    /// recorded point along transform.up when the last hit landed while grounded.
    /// </summary>
    public float amountOfMoneyMultiplier = 1f;
    public float tokenDistanceFromGround = 1f;
    private bool attachedEvents;
    private Camera mainCamera;
    private Jumper _jumperControl;
    private HealthContainer _healthContainer;
    [Header("Feedback")]
    public DandaraFeedback feedback;
    public SpriteVanish spriteVanish;
    private Door _enteringDoor;
    private Door _leavingDoor;
    /// <summary>
    /// Last seen camera rotation and the LookRotation built from it; CameraCorrectedDirection
    /// rebuilds the second only when the first changes.
    /// </summary>
    private Quaternion cameraRotationOld = Quaternion.identity;
    private Quaternion cameraLookAtOld = Quaternion.identity;
    /// <summary>
    /// Ids of active locks. The set drops duplicates, so locking one id twice needs only one Unlock
    /// of that id.
    /// </summary>
    private HashSet<string> lockers = new HashSet<string>();
    /// <summary>
    /// Fetched from ReInput on first use and cached afterwards.
    /// </summary>
    public Rewired.Player RewiredPlayer
    {
        get
        {
            if (_rewiredPlayer == null)
            {
                _rewiredPlayer = ReInput.players.GetPlayer(_rewiredPlayerID);
            }
            return _rewiredPlayer;
        }
    }
    private Vector2 lastGunDir;
    private Vector2 lastJumpDir;
    [ReadOnly]
    public bool lockedInputByDamage;
    public float inputLockedByDamageTime = 2f;
    /// <summary>
    /// Refreshed at the start of every Update by RewiredGetAxises.
    /// </summary>
    private StickPosition jumpAimStick;
    private StickPosition attackAimStick;
    private float parryCurrentForce;
    public IInteractable GetInteractable()
    {
        return _interactor.GetInteractable();
    }
    public HealthContainer Health
    {
        get
        {
            return _healthContainer;
        }
    }
    public AmmoGun Gun
    {
        get
        {
            return _gun;
        }
    }
    public PlayerWeapons Weapons
    {
        get
        {
            return _weapons;
        }
    }
    #region LIFECYCLE
    /// <summary>
    /// Component fields must be read before AddAllEvents and GetState use them. StateUpdated then
    /// writes the loaded values back into state and saves them. Rewired and scene callbacks are
    /// attached last.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _jumperControl = GetComponent<Jumper>();
        _healthContainer = GetComponent<HealthContainer>();
        AddAllEvents();
        GetState();
        StateUpdated();
        SubscribeRewiredActions();
        SceneManager.sceneLoaded += OnSceneLoaded;
        ScreenTransitionManager.OnTransitionBlackScreen += OnBeforeChangingScene;
    }

    /// <summary>
    /// Detaches the jumper from its current ground as the transition screen turns black, before the
    /// old scene's objects go away.
    /// </summary>
    private void OnBeforeChangingScene(string newSceneName)
    {
        _jumperControl.RemoveFromGround();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Every subscription here has a matching removal in RemoveAllEvents; keep the two lists
    /// identical. The input mode hook is attached only if InputModeManager exists at this moment.
    /// </summary>
    private void AddAllEvents()
    {
        _jumperControl.OnGroundBeingDestroyed += OnGroundBeingDestroyed;
        _jumperControl.OnStateUpdated += OnJumperStateUpdated;
        _jumperControl.OnStartBoost += OnJumperMove;
        _healthContainer.OnDie += OnPlayerDeath;
        _healthContainer.OnHealthChange += OnHealthChange;
        _weapons.OnWeaponChange += OnWeaponChange;
        _gun.OnAmmoChange += OnAmmoChange;
        _gun.OnBegin += OnGunAnyMovement;
        _gun.OnShoot += OnGunAnyMovement;
        _gun.OnSecondaryShot += OnGunAnyMovement;
        if (PersistentSingleton<Dandara.Input.InputModeManager>.instance)
        {
            PersistentSingleton<Dandara.Input.InputModeManager>.instance.OnChangeInputMode += OnChangeInputMode;
        }
        OnAnyAttack += DidAnyMovementOrAttack;
        OnAnyMovement += DidAnyMovementOrAttack;
    }

    private void RemoveAllEvents()
    {
        _jumperControl.OnGroundBeingDestroyed -= OnGroundBeingDestroyed;
        _jumperControl.OnStateUpdated -= OnJumperStateUpdated;
        _jumperControl.OnStartBoost -= OnJumperMove;
        _healthContainer.OnDie -= OnPlayerDeath;
        _healthContainer.OnHealthChange -= OnHealthChange;
        _weapons.OnWeaponChange -= OnWeaponChange;
        _gun.OnAmmoChange -= OnAmmoChange;
        _gun.OnBegin -= OnGunAnyMovement;
        _gun.OnShoot -= OnGunAnyMovement;
        _gun.OnSecondaryShot -= OnGunAnyMovement;
        if (PersistentSingleton<Dandara.Input.InputModeManager>.instance)
        {
            PersistentSingleton<Dandara.Input.InputModeManager>.instance.OnChangeInputMode -= OnChangeInputMode;
        }
        OnAnyAttack -= DidAnyMovementOrAttack;
        OnAnyMovement -= DidAnyMovementOrAttack;
    }
    /// <summary>
    /// Story unlocks are heard only while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (PersistentSingleton<StoryManager>.instance)
        {
            PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnStoryEventAdd;
        }
    }
    private void OnDisable()
    {
        if (PersistentSingleton<StoryManager>.instance)
        {
            PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnStoryEventAdd;
        }
    }
    /// <summary>
    /// SceneManager.sceneLoaded and ScreenTransitionManager's event are static, so they would keep
    /// calling this object after destruction unless removed here.
    /// </summary>
    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        UnsubscribeRewiredActions();
        ScreenTransitionManager.OnTransitionBlackScreen -= OnBeforeChangingScene;
        RemoveAllEvents();
    }
    #endregion

    #region STATE
    /// <summary>
    /// Copies health, weapon level, equipped weapon and ammo from the components into state, then
    /// saves. Money, lives and lastDeath are left as they are. Every change handler ends here, so
    /// the save stays current after each change.
    /// </summary>
    public void StateUpdated()
    {
        state.currentHealth = _healthContainer.GetCurrentHealth();
        state.maxHealth = _healthContainer.GetMaxHealth();
        state.currentWeaponLevel = _mainWeaponPower.GetLevel();
        state.currentWeapon = _weapons.CurrentEquippedWeaponStoryEvent;
        state.currentAmmo = _gun.ammo;
        state.maxAmmo = _gun.maxAmmo;
        StateSave();
    }
    private void StateSave()
    {
        if (PersistentSingleton<SaveManager>.instance != null)
        {
            PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_PLAYER_STATE, state, false);
        }
    }
    /// <summary>
    /// With a saved state, health and ammo are restored from the saved current values. Their caps
    /// come from powerup counts when PowerupManager exists, and from the saved maxima otherwise.
    /// Saved maxAmmo is turned into a count of increases, e.g. 25 with ammoPerIncrease 10 floors to
    /// 2. Without a save, the inspector state's ammo is applied and the gun is reset. StoryManager
    /// is read without a null check, so it must exist before the player awakes.
    /// </summary>
    private void GetState()
    {
        if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_PLAYER_STATE))
        {
            state = (PlayerState)PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_PLAYER_STATE);
            if (PersistentSingleton<PowerupManager>.instance != null)
            {
                _healthContainer.SetInitialState(state.currentHealth, PersistentSingleton<PowerupManager>.instance.GetPowerupAmount(powerupHealth));
                _gun.SetInitialState(state.currentAmmo, PersistentSingleton<PowerupManager>.instance.GetPowerupAmount(powerupAmmo));
            }
            else
            {
                _healthContainer.SetInitialState(state.currentHealth, state.maxHealth);
                _gun.SetInitialState(state.currentAmmo, Mathf.FloorToInt(state.maxAmmo / Gun.ammoPerIncrease));
            }
            _mainWeaponPower.SetLevel(state.currentWeaponLevel);
            _weapons.AddNewWeapon(state.currentWeapon);
        }
        else
        {
            if (PersistentSingleton<PowerupManager>.instance != null)
            {
                _gun.SetInitialState(state.currentAmmo, PersistentSingleton<PowerupManager>.instance.GetPowerupAmount(powerupAmmo));
            }
            _gun.ResetState();
            _mainWeaponPower.SetLevel(0);
        }
        if (PersistentSingleton<StoryManager>.instance.GetEvent(eventNeededForShield))
        {
            _shield.enabled = true;
        }
        else
        {
            _shield.enabled = false;
        }
        if (OnLoaded != null)
        {
            OnLoaded();
        }
    }
    /// <summary>
    /// Records where and with how much money the player died. For example, 250 money with a
    /// multiplier of 0.5 stores 125. Without a GameManager the previous record stays, but listeners
    /// are still told and the state is still saved.
    /// </summary>
    private void SaveCurrentStateForDeath()
    {
        if (PersistentSingleton<GameManager>.instance)
        {
            Vector3 position = transform.position;
            if (groundedOnLastDamage)
            {
                position += transform.up * tokenDistanceFromGround;
            }
            state.lastDeath = new PlayerState.PlayerDeathLocation()
            {
                amountMoney = Mathf.FloorToInt(GetCurrentMoney() * amountOfMoneyMultiplier),
                positionX = position.x,
                positionY = position.y,
                sceneName = PersistentSingleton<GameManager>.instance.GetCurrentScene()
            };
        }
        if (OnDeathPlaceChanged != null)
        {
            OnDeathPlaceChanged(state.lastDeath);
        }
        StateSave();
    }

    /// <summary>
    /// Runs from OnSceneLoaded when the loaded scene matches the death record. The token keeps the
    /// player's current z because the record stores only x and y.
    /// </summary>
    private void SpawnDeathToken()
    {
        if (moneyRetriavalTokenPrefab == null)
        {
            return;
        }
        PlayerState.PlayerDeathLocation lastDeath = state.lastDeath;
        MoneyDrop token = Instantiate<MoneyDrop>(moneyRetriavalTokenPrefab);
        GameObject moneyTokenPosition = null;
        // An empty tag skips the lookup, so the recorded coordinates are used.
        if (forcedDeathPositionTag != string.Empty)
        {
            moneyTokenPosition = GameObject.FindGameObjectWithTag(forcedDeathPositionTag);
        }
        if (moneyTokenPosition != null)
        {
            token.transform.position = moneyTokenPosition.transform.position;
            token.transform.rotation = moneyTokenPosition.transform.rotation;
        }
        else
        {
            token.transform.position = new Vector3(lastDeath.positionX, lastDeath.positionY, transform.position.z);
        }
        token.amount = lastDeath.amountMoney;
    }

    /// <summary>
    /// Clearing lastDeath stops OnSceneLoaded from spawning tokens; listeners receive null.
    /// </summary>
    public void DeleteCurrentStateForDeath()
    {
        state.lastDeath = null;
        if (OnDeathPlaceChanged != null)
        {
            OnDeathPlaceChanged(state.lastDeath);
        }
        StateSave();
    }

    public PlayerState.PlayerDeathLocation GetPlayerDeathPlace()
    {
        return state.lastDeath;
    }

    /// <summary>
    /// Refills lives, health, ammo and inventory, clears temporary save data, then calls
    /// StateUpdated so the reset values reach the save before OnRestoredPlayer fires. SaveManager
    /// must exist here.
    /// </summary>
    [Button]
    public void RestoreStatus()
    {
        state.currentLife = state.maxLives;
        _healthContainer.ResetState();
        _gun.ResetState();
        inventoryManager.RefillAllToMax();
        PersistentSingleton<SaveManager>.instance.ClearTemporary();
        StateUpdated();
        if (OnRestoredPlayer != null)
        {
            OnRestoredPlayer();
        }
    }

    #endregion

    #region MONEY
    /// <summary>
    /// Goes through SetMoney so OnMoneyChange fires and the state is saved.
    /// </summary>
    public void LoseAllMoney()
    {
        SetMoney(0);
    }
    #endregion

    #region LIFE
    public void WakeUp()
    {
        feedback.WakeUp();
    }

    /// <summary>
    /// No lower bound here; OnPlayerDeath compares currentLife with 1 to tell GameManager whether a
    /// life remains.
    /// </summary>
    public void ConsumeLife()
    {
        state.currentLife -= 1;
        StateUpdated();
    }
    #endregion

    #region CONTROL
    /// <summary>
    /// Stops firing, then lets the jumper float off without a launch speed. ExpellFromGround is the
    /// variant that launches with a speed and also releases any parry.
    /// </summary>
    [Button]
    public void Fluctuate()
    {
        if (_gun != null)
        {
            _gun.StopFiring();
        }
        _jumperControl.Fluctuate(false);
    }

    public void StopRigidbody()
    {
        _jumperControl.StopRigidbody();
    }

    public void ExpellFromGround(float speed = 10f)
    {
        if (_gun != null)
        {
            _gun.StopFiring();
        }
        _jumperControl.Fluctuate(true, speed);
        _shield.ReleaseParry();
    }
    #endregion

    #region EQUIPMENT
    /// <summary>
    /// The level is not clamped here; any limit is up to the powerup controller.
    /// </summary>
    [Button]
    public void LevelUpWeapon()
    {
        _mainWeaponPower.SetLevel(_mainWeaponPower.GetLevel() + 1);
        StateUpdated();
    }

    public void LevelDownWeapon()
    {
        _mainWeaponPower.SetLevel(_mainWeaponPower.GetLevel() - 1);
        StateUpdated();
    }
    #endregion

    #region CONTROL OPTIONS
    [Button]
    public void MakeDandaraRich()
    {
        AddMoney(100000);
    }

    public void MakeDandaraInvincible()
    {
        Health.SetInvincibleForever(true);
    }

    /// <summary>
    /// Touch and mouse share the dragging cone set; gamepad and any unlisted mode use the gamepad
    /// set.
    /// </summary>
    private void OnChangeInputMode(Dandara.Input.InputModeManager.InputMode mode)
    {
        switch (mode)
        {
            case Dandara.Input.InputModeManager.InputMode.Gamepad:
                jumperHelperDataIfGamepad.ApplyTo(_jumperControl);
                break;
            case Dandara.Input.InputModeManager.InputMode.Touch:
                jumperHelperDataIfDragging.ApplyTo(_jumperControl);
                break;
            case Dandara.Input.InputModeManager.InputMode.MouseAndKeyboard:
                jumperHelperDataIfDragging.ApplyTo(_jumperControl);
                break;
            default:
                jumperHelperDataIfGamepad.ApplyTo(_jumperControl);
                break;
        }
    }

    /// <summary>
    /// The gun argument is ignored; any begin, shot or secondary shot counts as an attack.
    /// </summary>
    private void OnGunAnyMovement(Gun gun)
    {
        if (OnAnyAttack != null)
        {
            OnAnyAttack();
        }
    }

    private enum BasicMovementType
    {
        Jump,
        Shoot
    }

    /// <summary>
    /// ApplyTo passes the no-aim data first and the has-aim data second, matching
    /// Jumper.SetConeData's order.
    /// </summary>
    [System.Serializable]
    public struct SearchConeData
    {
        public Jumper.RaycastConeData whenHasAimData;
        public Jumper.RaycastConeData whenNoAimData;

        public void ApplyTo(Jumper jumper)
        {
            jumper.SetConeData(whenNoAimData, whenHasAimData);
        }
    }
    #endregion

    #region STORY EVENTS
    /// <summary>
    /// Only ever enables the shield here; GetState is what disables it on load when the event is
    /// missing.
    /// </summary>
    private void OnStoryEventAdd(StoryEvent s)
    {
        if (s == eventNeededForShield)
        {
            _shield.enabled = true;
        }
    }
    #endregion
    #region EVENTS
    /// <summary>
    /// The death place is saved while the player's position and money are still those of the moment
    /// of death. Then all locks are dropped so input works after respawn. GameManager is told
    /// whether a life is left: currentLife 2 passes true, 1 passes false. Lives are not decremented
    /// here.
    /// </summary>
    private void OnPlayerDeath(HealthEffectType type, IHealthContainer fighter)
    {
        rumbleWhenDie.Rumble(transform);
        SaveCurrentStateForDeath();
        UnlockAll();
        _jumperControl.StopBoost();
        if (PersistentSingleton<PlayerStatisticsManager>.instance != null)
        {
            PersistentSingleton<PlayerStatisticsManager>.instance.AddStat(PlayerStatisticsManager.StatisticType.CountDeaths);
        }
        PersistentSingleton<GameManager>.instance.PlayerDied(state.currentLife > 1);
    }

    /// <summary>
    /// Caches Camera.main for CameraCorrectedDirection. A token is spawned only while enabled and
    /// only in the scene named in the death record.
    /// </summary>
    private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        mainCamera = Camera.main;
        _jumperControl.StopBoost();
        if (enabled && state.lastDeath != null && arg0.name == state.lastDeath.sceneName)
        {
            SpawnDeathToken();
        }
    }

    /// <summary>
    /// Value type: assigning state copies its fields, but lastDeath is a class, so null means there
    /// is no pending death token.
    /// </summary>
    [System.Serializable]
    public struct PlayerState
    {
        public int currentLife;
        public int maxLives;
        public int currentWeaponLevel;
        public int currentHealth;
        public int maxHealth;
        public float currentAmmo;
        public float maxAmmo;
        public int currentMoney;
        public PlayerDeathLocation lastDeath;
        public StoryEvent currentWeapon;

        [System.Serializable]
        public class PlayerDeathLocation
        {
            public string sceneName;
            public float positionX;
            public float positionY;
            public int amountMoney;
        }
    }

    private void DidAnyMovementOrAttack()
    {
        if (OnAnyMovementOrAttack != null)
        {
            OnAnyMovementOrAttack();
        }
    }

    public delegate void DelPlayerDeathPlaceChangedEvent(PlayerController.PlayerState.PlayerDeathLocation deathLocationData);

    /// <summary>
    /// Jumper state changes count as movement only while the jumper is aiming.
    /// </summary>
    private void OnJumperStateUpdated()
    {
        if (_jumperControl.IsAiming())
        {
            if (OnAnyMovement != null)
            {
                OnAnyMovement();
            }
        }
    }

    private void OnJumperMove()
    {
        if (OnAnyMovement != null)
        {
            OnAnyMovement();
        }
    }

    /// <summary>
    /// When the ground under the player is destroyed, the player floats instead of staying
    /// attached.
    /// </summary>
    private void OnGroundBeingDestroyed()
    {
        Fluctuate();
    }

    /// <summary>
    /// Damage arrives as a non-negative amount with a damage type. It interrupts any flask, locks
    /// input for a while, records groundedness before launching the player off the ground, then
    /// saves. Other types only save. Each hit starts its own lock coroutine, and the first to
    /// finish clears the flag. With the default 2 s, hits at 0 s and 1.5 s unlock at 2 s.
    /// </summary>
    public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer healthContainer, HealthChanger origin)
    {
        if (amount >= 0f)
        {
            if (type == HealthEffectType.Damage || type == HealthEffectType.DamageExplosion || type == HealthEffectType.UnparriableDamage)
            {
                _flask.InterruptFlaskAnimation();
                StartCoroutine(LockPlayerInputByDamageRoutine(inputLockedByDamageTime));
                groundedOnLastDamage = _jumperControl.IsGrounded();
                ExpellFromGround(fluctuateSpeedOnHit);
            }
        }
        StateUpdated();
    }

    private IEnumerator LockPlayerInputByDamageRoutine(float seconds)
    {
        lockedInputByDamage = true;
        yield return new WaitForSeconds(seconds);
        lockedInputByDamage = false;
    }

    private void OnAmmoChange(AmmoGun gun)
    {
        StateUpdated();
    }

    private void OnWeaponChange(DialogueSystem.DialogueCharacter newStyle)
    {
        StateUpdated();
    }

    #endregion

    #region CAPABILITY TESTS
    /// <summary>
    /// Shooting is blocked while the jumper travels or the shield is up.
    /// </summary>
    public bool CanShoot()
    {
        return !_jumperControl.IsMoving() && !IsShielding();
    }

    public bool CanJump()
    {
        return true;
    }

    public bool CanMoveCamera()
    {
        return true;
    }

    /// <summary>
    /// Needs both an interactable in range and a player standing still on the ground.
    /// </summary>
    public bool CanInteract()
    {
        bool phytically = _interactor.HasInteractableReady();
        bool able = !_jumperControl.IsMoving() && _jumperControl.IsGrounded();
        return able && phytically;
    }

    /// <summary>
    /// IsLocked covers an ongoing flask, so a second flask cannot start mid-animation.
    /// </summary>
    public bool CanUseFlask()
    {
        return !IsLocked() && _flask != null && _flask.enabled && !IsShielding();
    }

    public bool CanRechargeAmmo()
    {
        return GetCurrentMoney() > 0 && !_gun.HasFullAmmo();
    }
    #endregion

    #region INPUT CONTEXT EVALUATION
    /// <summary>
    /// On gamepad, holding shoot cancels jump aim in Update and skips the jump step for that frame.
    /// </summary>
    public bool ShouldShootingAndJumpingBeMutuallyExclusive()
    {
        return PersistentSingleton<Dandara.Input.InputModeManager>.instance.Mode == Dandara.Input.InputModeManager.InputMode.Gamepad;
    }


    /// <summary>
    /// While the jumper travels the camera is told to stop aiming; otherwise, with no stick input,
    /// it is only released.
    /// </summary>
    public bool ShouldReturnCameraToZero()
    {
        return _jumperControl.IsMoving();
    }

    /// <summary>
    /// On touch, a drag into the surface while grounded, with nothing to interact with, is mirrored
    /// about the player's up. For example, up (0,1) and dir (0.3,-0.8) become (0.3,0.8).
    /// </summary>
    public bool ShouldReflectAiming(Vector2 dir)
    {
        return PersistentSingleton<Dandara.Input.InputModeManager>.instance.Mode == Dandara.Input.InputModeManager.InputMode.Touch
                && _jumperControl.IsGrounded()
                && Vector2.Angle(transform.up, dir) > aimingAngle
                && !CanInteract();
    }

    /// <summary>
    /// Outside touch, a grounded direction past aimingAngle but not past jumpCancelAngle is clamped
    /// to a sideways jump by UpdateJump.
    /// </summary>
    public bool ShouldKeepMaxAngle(Vector2 dir, float force)
    {
        float measuredAngle = Vector2.Angle(transform.up, dir);
        return PersistentSingleton<Dandara.Input.InputModeManager>.instance.Mode != Dandara.Input.InputModeManager.InputMode.Touch
                && _jumperControl.IsGrounded()
                && measuredAngle > aimingAngle
                && measuredAngle <= jumpCancelAngle;
    }

    /// <summary>
    /// Outside gamepad mode there is no separate parry button path, so pulling the jump stick far
    /// enough raises the shield.
    /// </summary>
    public bool ShouldShieldWithJumpInput()
    {
        return !(PersistentSingleton<Dandara.Input.InputModeManager>.instance.Mode == Dandara.Input.InputModeManager.InputMode.Gamepad);
    }

    /// <summary>
    /// A zero vector never aims. In the air any direction aims; on the ground only directions
    /// within aimingAngle of up do.
    /// </summary>
    public bool ShouldTryAimingJump(Vector2 dir)
    {
        return dir != Vector2.zero
                && (!_jumperControl.IsGrounded()
                    || Vector2.Angle(transform.up, dir) <= aimingAngle);
    }

    public bool IsOnAimingAngle(Vector2 dir)
    {
        return IsOnAimingAngle(Vector2.Angle(transform.up, dir));
    }

    public bool IsOnAimingAngle(float angle)
    {
        return angle > aimingAngle;
    }

    /// <summary>
    /// Unity's Vector2.Angle returns 0 for a zero vector, so a centred stick counts as the interact
    /// angle only when includeZero is set.
    /// </summary>
    public bool IsOnInteractAngle(Vector2 dir, bool includeZero = false)
    {
        bool isZero = includeZero ? (dir.x == 0 && dir.y == 0) : false;
        return isZero || IsOnInteractAngle(Vector2.Angle(transform.up, dir));
    }

    public bool IsOnInteractAngle(float angle)
    {
        return angle > jumpVsInteractAngle;
    }
    #endregion

    #region INTERACT
    /// <summary>
    /// Gun and jump aim are cancelled first, without firing, so the interaction is not mixed with a
    /// pending shot or jump.
    /// </summary>
    public void Interact()
    {
        if (CanInteract())
        {
            CancelGun(false);
            CancelJump();
            _interactor.Interact(this);
        }
    }

    public void InteractAnimationCallback()
    {
        _interactor.InteractAnimationEnded();
    }
    #endregion
    #region CAMERA MOVEMENT
    /// <summary>
    /// Rotates stick input by the camera's orientation, so pushing up follows the screen when the
    /// camera rolls. Before a camera is cached, the identity rotation leaves input unchanged.
    /// </summary>
    private Vector2 CameraCorrectedDirection(Vector2 vec)
    {
        if (mainCamera != null && cameraRotationOld != mainCamera.transform.rotation)
        {
            cameraRotationOld = mainCamera.transform.rotation;
            cameraLookAtOld = Quaternion.LookRotation(mainCamera.transform.forward, mainCamera.transform.up);
        }
        return cameraLookAtOld * vec;
    }

    /// <summary>
    /// The camera target is the player position plus dir scaled by force, e.g. position (10,5), dir
    /// (1,0), force 0.5 gives (10.5,5).
    /// </summary>
    public void AimCamera(Vector2 dir, float force)
    {

        if (IsLocked())
        {
            return;
        }
        CameraMovement cm = CameraMovement.instance;
        if (cm != null)
        {
            cm.SetAim((Vector2)transform.position + dir * force);
        }
    }

    public void ReleaseCamera()
    {
        CameraMovement cm = CameraMovement.instance;
        if (cm != null)
        {
            cm.StopAim(false);
        }
    }

    public void StopAimingCamera()
    {
        CameraMovement cm = CameraMovement.instance;
        if (cm != null)
        {
            cm.StopAim();
        }
    }
    #endregion

    #region LOCKING
    /// <summary>
    /// Input is locked by any of four sources: a flask animation, a parry lock, a named lock id, or
    /// a recent hit.
    /// </summary>
    public bool IsLocked()
    {
        return IsFlasking() || _shield.IsParryLocked() || lockers.Count > 0 || lockedInputByDamage;
    }

    [Button]
    public void LockDebug()
    {
        Lock("Debug", true, true);
    }

    [Button]
    public void UnlockDebug()
    {
        Unlock("Debug");
    }

    /// <summary>
    /// Invulnerability is expressed as health parry, so passing false sets parry on.
    /// </summary>
    private void SetHealthVulnerable(bool isIt)
    {
        _healthContainer.SetParry(!isIt);
    }

    private void SetLockedSwitchable(bool activated)
    {
        if (activated)
        {
            lockSwitchable.TurnOn();
        }
        else
        {
            lockSwitchable.TurnOff();
        }
    }

    /// <summary>
    /// Input is cancelled on every call. The HUD, input maps and OnLock change only when the set
    /// holds one id. That test looks at Count rather than at the result of Add, so re-adding the
    /// only present id repeats them. With changeSwitchable false the switchable is not turned on,
    /// although Unlock still turns it off.
    /// </summary>
    public void Lock(string lockID, bool changeSwitchable = true, bool removeInteractable = true)
    {
        CancelGun(false);
        CancelJump();
        StopAimingCamera();
        if (changeSwitchable)
        {
            SetLockedSwitchable(true);
        }
        if (removeInteractable)
        {
            _interactor.RemoveInteractable();
        }
        lockers.Add(lockID);
        if (lockers.Count == 1)
        {
            if (PersistentSingleton<HUDManager>.instance)
            {
                PersistentSingleton<HUDManager>.instance.Hide();
            }
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, REWIRED_CATEGORY_BASE);
            if (OnLock != null)
            {
                OnLock(lockID);
            }
        }
    }

    /// <summary>
    /// Unknown ids do nothing. Only removing the last id restores the switchable, HUD and input
    /// maps and raises OnUnlock.
    /// </summary>
    public void Unlock(string lockID)
    {
        if (lockers.Remove(lockID))
        {
            if (lockers.Count == 0)
            {
                SetLockedSwitchable(false);
                if (PersistentSingleton<HUDManager>.instance)
                {
                    PersistentSingleton<HUDManager>.instance.Show();
                }
                PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, REWIRED_CATEGORY_BASE);
                if (OnUnlock != null)
                {
                    OnUnlock();
                }
            }
        }
    }

    /// <summary>
    /// Drops every lock at once, as on death; does nothing if no lock is held.
    /// </summary>
    public void UnlockAll()
    {
        if (lockers.Count > 0)
        {
            lockers.Clear();
            SetLockedSwitchable(false);
            if (PersistentSingleton<HUDManager>.instance)
            {
                PersistentSingleton<HUDManager>.instance.Show();
            }
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, REWIRED_CATEGORY_BASE);
            if (OnUnlock != null)
            {
                OnUnlock();
            }
        }
    }
    #endregion

    #region INPUT
    #region DEVICE INDEPENDENT
    public bool IsJumpPosValid()
    {
        return jumpAimStick.IsValid();
    }

    public bool IsAttackPositionValid()
    {
        return attackAimStick.IsValid();
    }

    /// <summary>
    /// Last valid values survive after the stick is released, which is what shooting and the jump
    /// buffer aim with.
    /// </summary>
    public Vector2 GetRecentJumpAim()
    {
        return jumpAimStick.LastValidPos;
    }

    public Vector2 GetRecentAttackAim()
    {
        return attackAimStick.LastValidPos;
    }

    /// <summary>
    /// Axes are read before anything else, so every later step sees this frame's sticks. When both
    /// sticks are active the camera uses their average. For example, jump (1,0) with force 1 and
    /// attack (0,1) with force 0.5 give dir (0.5,0.5) and force 0.75. Holding shoot keeps the gun
    /// aimed at the last valid attack direction. Jump aim updates only while the jumper is not
    /// travelling; otherwise it is cancelled.
    /// </summary>
    private void Update()
    {
        RewiredGetAxises();

        if (IsLocked())
        {
            CancelJump();
            CancelGun(false);
            return;
        }
        if (CanMoveCamera())
        {
            if (jumpAimStick.IsValid() && attackAimStick.IsValid())
            {
                AimCamera((jumpAimStick.Pos + attackAimStick.Pos) * 0.5f, (jumpAimStick.Force + attackAimStick.Force) * 0.5f);
            }
            else if (jumpAimStick.IsValid())
            {
                AimCamera(jumpAimStick.Pos, jumpAimStick.Force);
            }
            else if (attackAimStick.IsValid())
            {
                AimCamera(attackAimStick.Pos, attackAimStick.Force);
            }
            else if (ShouldReturnCameraToZero())
            {
                StopAimingCamera();
            }
            else
            {
                ReleaseCamera();
            }
        }
        if (RewiredPlayer.GetButton(REWIRED_ACTION_SHOOT_ATTACK))
        {
            UpdateGunController(attackAimStick.LastValidPos, attackAimStick.LastValidForce);
            if (ShouldShootingAndJumpingBeMutuallyExclusive())
            {
                CancelJump();
                return;
            }
        }
        if (CanUpdateJumpAim() && jumpAimStick.IsValid())
        {
            UpdateJump(jumpAimStick.Pos, jumpAimStick.Force);
        }
        else
        {
            CancelJump();
        }
    }
    #region REWIRED
    /// <summary>
    /// Kept as a mutable struct field, so Set changes the stored copy in place. Any non-zero
    /// deflection is valid here; dead zones are left to Rewired.
    /// </summary>
    private struct StickPosition
    {
        public Vector2 Pos
        {
            get;
            private set;
        }
        public Vector2 LastValidPos
        {
            get;
            private set;
        }
        public float Force
        {
            get;
            private set;
        }
        public float LastValidForce
        {
            get;
            private set;
        }
        public bool IsValid()
        {
            return IsValidPosition(Pos, Force);
        }
        public void Set(Vector2 axisPos)
        {
            Pos = axisPos;
            Force = axisPos.magnitude;
            if (IsValidPosition(Pos, Force))
            {
                LastValidPos = Pos;
                LastValidForce = Force;
            }

        }
        private bool IsValidPosition(Vector2 pos, float force)
        {
            return force > 0;
        }
    }

    /// <summary>
    /// Rewired calls these during Update on the frame a button goes down or up. Every entry here
    /// has a matching removal in UnsubscribeRewiredActions.
    /// </summary>
    private void SubscribeRewiredActions()
    {
        RewiredPlayer.AddInputEventDelegate(OnInteractButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_INTERACT);
        RewiredPlayer.AddInputEventDelegate(OnJumpButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SHOOT_JUMP);
        RewiredPlayer.AddInputEventDelegate(OnShootButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SHOOT_ATTACK);
        RewiredPlayer.AddInputEventDelegate(OnShootButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_SHOOT_ATTACK);
        RewiredPlayer.AddInputEventDelegate(OnSecondaryShootButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SUPER_SHOOT);
        RewiredPlayer.AddInputEventDelegate(OnSecondaryShootButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_SUPER_SHOOT);
        RewiredPlayer.AddInputEventDelegate(OnParryButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_PARRY);
        RewiredPlayer.AddInputEventDelegate(OnParryButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_PARRY);
        RewiredPlayer.AddInputEventDelegate(OnHealPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_HEAL);
        RewiredPlayer.AddInputEventDelegate(OnManaPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_MANA);
    }

    private void UnsubscribeRewiredActions()
    {
        RewiredPlayer.RemoveInputEventDelegate(OnInteractButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_INTERACT);
        RewiredPlayer.RemoveInputEventDelegate(OnJumpButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SHOOT_JUMP);
        RewiredPlayer.RemoveInputEventDelegate(OnShootButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SHOOT_ATTACK);
        RewiredPlayer.RemoveInputEventDelegate(OnShootButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_SHOOT_ATTACK);
        RewiredPlayer.RemoveInputEventDelegate(OnSecondaryShootButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_SUPER_SHOOT);
        RewiredPlayer.RemoveInputEventDelegate(OnSecondaryShootButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_SUPER_SHOOT);
        RewiredPlayer.RemoveInputEventDelegate(OnParryButtonPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_PARRY);
        RewiredPlayer.RemoveInputEventDelegate(OnParryButtonRelease, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, REWIRED_ACTION_PARRY);
        RewiredPlayer.RemoveInputEventDelegate(OnHealPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_HEAL);
        RewiredPlayer.RemoveInputEventDelegate(OnManaPress, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, REWIRED_ACTION_MANA);
    }

    /// <summary>
    /// GetAxis2D takes the horizontal action first, then the vertical one.
    /// </summary>
    private void RewiredGetAxises()
    {
        jumpAimStick.Set(CameraCorrectedDirection(RewiredPlayer.GetAxis2D(REWIRED_ACTION_AIM_JUMP_HORIZONTAL, REWIRED_ACTION_AIM_JUMP_VERTICAL)));
        attackAimStick.Set(CameraCorrectedDirection(RewiredPlayer.GetAxis2D(REWIRED_ACTION_AIM_ATTACK_HORIZONTAL, REWIRED_ACTION_AIM_ATTACK_VERTICAL)));
    }

    /// <summary>
    /// A press takes precedence over a release in the same frame. The hold overload calls onHold
    /// without checking it, so it must not be null.
    /// </summary>
    private void ButtonTest(int id, DelButtonEvent onDown, DelButtonEvent onUp)
    {
        if (onDown != null && RewiredPlayer.GetButtonDown(id))
        {
            onDown();
        }
        else if (onUp != null && RewiredPlayer.GetButtonUp(id))
        {
            onUp();
        }
    }

    private void ButtonTest(int id, DelButtonEvent onDown, DelButtonEvent onUp, DelButtonEvent onHold)
    {
        ButtonTest(id, onDown, onUp);
        if (RewiredPlayer.GetButton(id))
        {
            onHold();
        }
    }
    #endregion
    /// <summary>
    /// Direction and force are ignored; when unlocked this only cancels jump aim.
    /// </summary>
    public void ControllerStop(Vector2 dir, float force)
    {
        if (IsLocked())
        {
            return;
        }
        CancelJump();
    }

    #region INPUT ACTIONS
    /// <summary>
    /// Order of precedence: outside gamepad mode the parry is released first. Then the player
    /// interacts if an interactable is ready, the jump stick points into the interact range or is
    /// centred, and the gun is not shooting. Failing that, it jumps if the jumper already has a
    /// target. Otherwise the press time is stored for the jump buffer.
    /// </summary>
    public void OnJumpButtonPress(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        if (ShouldShieldWithJumpInput())
        {
            _shield.ReleaseParry();
        }
        if (CanInteract() && IsOnInteractAngle(jumpAimStick.Pos, true) && !_gun.IsShooting)
        {
            Interact();
        }
        else if (CanJump() && _jumperControl.IsJumpTargeted())
        {
            CallJump(_jumperControl.AimDirection, 1f);
        }
        else
        {
            StartJumpBuffer();
        }
    }

    /// <summary>
    /// Outside gamepad mode, with a shield present, a press does nothing here; Update still drives
    /// the gun while the button is held. On gamepad the parry is released first. If jump is held at
    /// the same time, jump aim is cancelled before the gun starts.
    /// </summary>
    public void OnShootButtonPress(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        if (_shield)
        {
            if (ShouldShieldWithJumpInput())
            {
                return;
            }
            else
            {
                _shield.ReleaseParry();
            }
        }
        if (RewiredPlayer.GetButton(REWIRED_ACTION_SHOOT_JUMP))
        {
            CancelJump();
        }

        UpdateGunController(attackAimStick.LastValidPos, attackAimStick.LastValidForce);
    }

    /// <summary>
    /// Passing true lets the gun release its aimed shot as it stops.
    /// </summary>
    public void OnShootButtonRelease(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        CancelGun(true);
    }

    /// <summary>
    /// The parry button path: the gun is cancelled without firing before the shield is held.
    /// </summary>
    private void OnParryButtonPress(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        if (CanShield())
        {
            CancelGun(false);
            _shield.HoldParry();
        }
    }

    private void OnParryButtonRelease(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        if (_shield)
        {
            _shield.ReleaseParry();
        }
    }

    /// <summary>
    /// Works only while the gun is already shooting; a current non-zero attack stick re-aims the
    /// gun before the secondary shot.
    /// </summary>
    public void OnSecondaryShootButtonPress(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        if (_gun != null && _gun.IsShooting)
        {
            if (attackAimStick.IsValid())
            {
                _gun.SetAim(attackAimStick.Pos, attackAimStick.Force);
            }
            _gun.ShootSecondaryShot();
        }
    }

    public void OnSecondaryShootButtonRelease(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }

    }

    public void OnInteractButtonPress(Rewired.InputActionEventData inputData)
    {
        if (IsLocked())
        {
            return;
        }
        Interact();
    }

    /// <summary>
    /// The flask item is looked up by its story event on every press.
    /// </summary>
    public void OnHealPress(Rewired.InputActionEventData inputData)
    {
        inventoryManager.GetItem(StoryEvent.PU_HealthFlask).UseItem();
    }

    public void OnManaPress(Rewired.InputActionEventData inputData)
    {
        inventoryManager.GetItem(StoryEvent.PU_ManaFlask).UseItem();
    }
    #endregion
    #endregion

    #region CONTROL BEHAVIOR
    /// <summary>
    /// On touch, a direction into the surface is mirrored. In other modes a grounded direction
    /// between aimingAngle and jumpCancelAngle becomes a sideways one. The cross product picks the
    /// side: with up (0,1) and dir (0.2,-0.5), cross is -0.2, so the side is right and the local
    /// vector is (1,0.01), rotated into world space. Outside gamepad, a wide enough angle raises
    /// the shield and returns before any jump aim. Listeners get the raw dir, not the adjusted one.
    /// </summary>
    private void UpdateJump(Vector2 dir, float force)
    {
        Vector2 finalDir = dir;
        if (ShouldReflectAiming(dir))
        {
            finalDir = Vector3.Reflect(dir, _jumperControl.transform.up);
        }
        else if (ShouldKeepMaxAngle(dir, force))
        {
            Vector2 playerUp = transform.up;

            float cross = playerUp.x * dir.y - dir.x * playerUp.y;
            bool toRight = cross < 0;
            finalDir.y = 0.01f;
            if (toRight)
            {
                finalDir.x = 1;
            }
            else
            {
                finalDir.x = -1;
            }
            finalDir = transform.rotation * finalDir;
        }

        if (ShouldShieldWithJumpInput())
        {
            if (CanShield())
            {
                if (ShouldShieldWithAngle(finalDir, force))
                {
                    CancelGun(false);
                    _shield.SetDirectionalForce(finalDir, force);
                    return;
                }
                else
                {
                    _shield.ReleaseParry();
                }
            }
            else if (IsShielding())
            {
                _shield.ReleaseParry();
            }
        }

        if (ShouldTryAimingJump(finalDir))
        {

            // StartAim runs only on the first aiming frame; UpdateAim runs every frame with a unit
            // direction.
            if (!_jumperControl.IsAiming())
            {
                _jumperControl.StartAim(finalDir, force);
            }
            _jumperControl.UpdateAim(finalDir.normalized, force);
            if (OnUpdateJumpInput != null)
            {
                OnUpdateJumpInput(dir, force);
            }
        }
        else
        {
            CancelJump();
            if (OnUpdateNoJumpInput != null)
            {
                OnUpdateNoJumpInput(dir, force);
            }
        }
    }

    /// <summary>
    /// Aim is frozen while the jumper is travelling.
    /// </summary>
    private bool CanUpdateJumpAim()
    {
        return !_jumperControl.IsMoving();
    }

    private void StartJumpBuffer()
    {
        _jumpBufferTimestamp = Time.time;
    }

    /// <summary>
    /// For example, with jumpBufferTime 0.2, a press at 10.0 s and a check at 10.15 s give a delta
    /// of 0.15, so the player jumps toward the last valid jump aim with force 1.
    /// </summary>
    private void CheckJumpBuffer()
    {
        float delta = Time.time - _jumpBufferTimestamp;
        if (delta <= jumpBufferTime)
        {
            CallJump(jumpAimStick.LastValidPos, 1f);
        }
    }
    #endregion
    #region GUN
    /// <summary>
    /// Aiming and firing start once, when shooting is allowed and the gun is idle; the aim itself
    /// is refreshed on every call.
    /// </summary>
    private void UpdateGunController(Vector2 dir, float force)
    {
        if (_gun != null)
        {
            if (CanShoot() && !_gun.IsActive())
            {
                _gun.StartAiming();
                _gun.StartFiring();
            }
            _gun.SetAim(dir, force);
        }
    }
    #endregion
    #region JUMP INPUT
    /// <summary>
    /// The stop event fires only if the jumper was aiming, so listeners are not told to stop twice.
    /// </summary>
    private void CancelJump()
    {
        if (_jumperControl.IsAiming() && OnUpdateJumpInputStop != null)
        {
            OnUpdateJumpInputStop();
        }
        if (_jumperControl != null)
        {
            _jumperControl.StopAim();
        }
    }
    #endregion

    #region GUN INPUT
    /// <summary>
    /// The shoot flag goes to StopAiming and decides whether the aimed shot is released. Firing
    /// stops and the aim is zeroed either way.
    /// </summary>
    private void CancelGun(bool shoot)
    {
        if (_gun != null)
        {
            _gun.StopAiming(shoot);
            _gun.StopFiring();
            _gun.SetAim(Vector2.zero, 0f);
            lastGunDir = Vector2.zero;
        }
    }
    #endregion
    #endregion
    #region CALL ACTIONS
    /// <summary>
    /// Parry and gun aim are dropped before the attempt. The jump is counted only if the jumper
    /// accepts it. The stop event and StopFiring happen whether or not the jump succeeds.
    /// </summary>
    public void CallJump(Vector2 dir, float force)
    {
        _shield.ReleaseParry();
        _gun.StopAiming(false);
        if (_jumperControl.JumpAttempt(dir, force))
        {
            if (PersistentSingleton<PlayerStatisticsManager>.instance != null)
            {
                PersistentSingleton<PlayerStatisticsManager>.instance.AddStat(PlayerStatisticsManager.StatisticType.CountJumps);
            }
        }
        if (OnUpdateJumpInputStop != null)
        {
            OnUpdateJumpInputStop();
        }
        if (_gun != null)
        {
            _gun.StopFiring();
        }
    }
    #endregion

    #region CONTROL ACTION
    #region SHIELD
    /// <summary>
    /// The vector overload has no force check; a zero vector measures 0° and so never shields. The
    /// float overload returns false outright for zero force.
    /// </summary>
    public bool ShouldShieldWithAngle(Vector2 dir, float force)
    {
        return IsOnInteractAngle(dir) && !CanInteract();
    }

    public bool ShouldShieldWithAngle(float angle, float force)
    {
        if (force == 0)
        {
            return false;
        }
        return IsOnInteractAngle(angle) && !CanInteract();
    }

    /// <summary>
    /// Shielding needs an enabled shield and a player standing still on the ground.
    /// </summary>
    public bool CanShield()
    {
        return _shield != null & _shield.enabled && _jumperControl.IsGrounded() && !_jumperControl.IsMoving();
    }

    public bool IsShielding()
    {
        return _shield != null && _shield.enabled && _shield.IsDefending;
    }
    #endregion
    #region FLASK
    /// <summary>
    /// Set by UseFlask and cleared only by the EndedFlaskAnimation callback; while true, IsLocked
    /// holds and gated input is ignored.
    /// </summary>
    public bool IsFlasking()
    {
        return _isFlasking;
    }

    private bool _isFlasking;
    /// <summary>
    /// Returns false without side effects when locked, when there is no enabled flask, or when
    /// shielding; otherwise the animation starts and its callbacks apply the effect.
    /// </summary>
    public bool UseFlask(FlaskController.FlaskType type)
    {
        if (!CanUseFlask())
        {
            return false;
        }
        _isFlasking = true;
        _flask.StartFlaskAnimation(type);
        return true;
    }

    /// <summary>
    /// Health heals by the item's level. Mana refills level times the multiplier, e.g. level 3 with
    /// multiplier 1.5 gives 4.5.
    /// </summary>
    public void FlaskEffect(FlaskController.FlaskType type)
    {
        switch (type)
        {
            case FlaskController.FlaskType.HealthFlask:
                Health.Change(inventoryManager.GetItem(StoryEvent.PU_HealthFlask).ItemLevel(), HealthEffectType.Heal);
                break;
            case FlaskController.FlaskType.ManaFlask:
                Gun.RefillAmmo(inventoryManager.GetItem(StoryEvent.PU_ManaFlask).ItemLevel() * manaFlaskEffectMultiplier);
                break;
            default:
                break;
        }
    }
    public void EndedFlaskAnimation()
    {
        _isFlasking = false;
    }
    #endregion

    #region MANA
    public void RefillAmmo(float amount)
    {
        _gun.RefillAmmo(amount);
    }
    public void TakeAmmo(float amount)
    {
        _gun.TakeAmmo(amount);
    }

    /// <summary>
    /// Both checks need the gun to have at least one special shot before ammo is even considered.
    /// </summary>
    public bool HasAmmo(float cost)
    {
        return _gun.HasAnySpecialShot() && _gun.HasAmmo(cost);
    }
    public bool HasAmmo()
    {
        return _gun.HasAnySpecialShot() && _gun.HasAmmo();
    }
    public bool HasFullAmmo()
    {
        return _gun.HasFullAmmo();
    }
    #endregion
    #region MONEY
    /// <summary>
    /// Negative amounts subtract, which is how SpendMoney charges; no floor is applied here. The
    /// event fires before the save, and the pickup effect plays only for gains. Returns the new
    /// total.
    /// </summary>
    public int AddMoney(int money)
    {
        state.currentMoney += money;
        if (OnMoneyChange != null)
        {
            OnMoneyChange(state.currentMoney);
        }
        StateUpdated();
        if (money > 0)
        {
            PersistentSingleton<VFXManager>.instance.Play(_healthContainer.GetTargetPosition(), VFXManager.VFXType.GetMoney);
        }
        return state.currentMoney;
    }

    /// <summary>
    /// Unlike AddMoney, no visual effect is played.
    /// </summary>
    public void SetMoney(int totalMoney)
    {
        state.currentMoney = totalMoney;
        if (OnMoneyChange != null)
        {
            OnMoneyChange(totalMoney);
        }
        StateUpdated();
    }
    public int GetCurrentMoney()
    {
        return state.currentMoney;
    }
    /// <summary>
    /// Succeeds only if the amount does not exceed the balance: with 100 money, spending 30 leaves
    /// 70 and returns true; spending 120 returns false and changes nothing. Zero always succeeds.
    /// </summary>
    public bool SpendMoney(int ammount)
    {
        if (ammount <= GetCurrentMoney())
        {
            AddMoney(-ammount);
            PersistentSingleton<PlayerStatisticsManager>.instance.AddStat(PlayerStatisticsManager.StatisticType.AmmountSaltSpent, ammount);
            return true;
        }
        return false;
    }
    #endregion

    #region ROOM MOVEMENT
    /// <summary>
    /// Entering runs StartDoorEnter, EnterDoorIsOpen, then EnteredDoor. Leaving runs
    /// StartLeaveDoor, LeaveDoorIsOpen, LeftDoor, then LeaveDoorIsClosed. Both start calls use the
    /// same "usingDoor" id, and LeaveDoorIsClosed is the step that releases it and restores
    /// vulnerability.
    /// </summary>
    public void StartDoorEnter(Door door)
    {
        _enteringDoor = door;
        feedback.DoorEnterPrepare();
        Lock("usingDoor");
        SetHealthVulnerable(false);
    }

    public void EnterDoorIsOpen()
    {
        feedback.DoorEnter();
    }

    /// <summary>
    /// Needs StartDoorEnter first so _enteringDoor is set.
    /// </summary>
    public void EnteredDoor()
    {
        _jumperControl.RemoveFromGround();
        _enteringDoor.PlayerEntered();
    }

    public void StartLeaveDoor(Door door)
    {
        _leavingDoor = door;
        feedback.DoorLeavePrepare();
        Lock("usingDoor");
        SetHealthVulnerable(false);
    }

    public void LeaveDoorIsOpen()
    {
        feedback.DoorLeave();
    }

    public void LeftDoor()
    {
        _leavingDoor.PlayerLeft();
    }

    /// <summary>
    /// Ends the door sequence: the shared door lock is removed and damage can land again.
    /// </summary>
    public void LeaveDoorIsClosed()
    {
        feedback.DoorLeaveStep();
        Unlock("usingDoor");
        SetHealthVulnerable(true);
    }
    #endregion
    #endregion
}
