/*
 * Runs the main menu: a first-launch sequence, switching between sub menus, and their shortcut
 * buttons. On the first run in a process, MenuAppearance shows the save warning until continue is
 * pressed, then a DOTween sequence fades each logo in and out before StartMainMenu. StartMainMenu
 * schedules music, title image, particles and the title menu with Invoke; opening the title menu
 * sets _started, and before that the input handlers and menu calls do nothing. Only currentMenu is
 * tracked as open, and ChangeMenu turns it off before turning on the next.
 */
using System;
using System.Collections;
using Dandara.Audio;
using Dandara.Save;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuManager : Singleton<MainMenuManager> 
{
	/// <summary>
	/// Static, so it survives scene reloads such as those after a language change; once
	/// StartMainMenu sets it, the warning and logos are skipped.
	/// </summary>
	public static bool HAS_SHOWN_LOGOS = false;

	[Header("Save Warning Setup")]
	public CanvasGroup saveWarning;
	public Switchable nextButtonFeedback;

	[Header("Logos Setup")]
	public LogoSetup[] logos;
	public Ease logoInEase = Ease.InExpo;
	public float logoInTime = 1f;
	public Ease logoOutEase = Ease.InOutSine;
	public float logoOutTime = 3f;
	public Image titleImage;
	public GameObject particlesObject;

	[Header("Menu init setup")]
	public MusicID titleMusic = MusicID.MainTheme;
	public float musicInTime = 0.01f;
	public float imgInTime = 0.05f;
	public float menuInTime = 1.5f;
	public float particlesInTime = 1f;

	[Header("Sub Menus")]
	public Switchable titleMenu;
	public Switchable loadMenu;
	public Switchable creditsMenu;
	public Switchable optionsMenu;
	public Switchable languageMenu;
	public Switchable options2Menu;

	[Header("User")]
	public Text usernameText;
	
	/// <summary>
	/// The one sub menu treated as open; null until the title menu first opens and again after
	/// ShowWarning.
	/// </summary>
	private Switchable currentMenu;
	private Player _player;
	/// <summary>
	/// Set only when the title menu first opens; handlers, TurnOffCurrentMenu and ButtonBack return
	/// early while it is false.
	/// </summary>
	private bool _started = false;

	private Sequence _logosTweenSequence;

	[Serializable]
	public struct LogoSetup
	{
		public Image image;
		public UISoundID inSound;

		public void PlayInSound()
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(inSound);
		}
	}

	/// <summary>
	/// The UI and main menu maps are enabled here and disabled again in OnDisable.
	/// </summary>
	public void Awake()
	{
		// Player 0 is fetched here because OnEnable, which runs right after Awake, registers the
		// input delegates on it.
		_player = ReInput.players.GetPlayer(0);
		
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.DisableAllMaps();
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.UI);
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.MAIN_MENU);

		// making sure every menu is awaken
		titleMenu.gameObject.SetActive( true );
		loadMenu.gameObject.SetActive( true );
		creditsMenu.gameObject.SetActive( true );
		optionsMenu.gameObject.SetActive( true );
		languageMenu.gameObject.SetActive( true );
		options2Menu.gameObject.SetActive( true );
	}

	private void Start()
	{
		// Clears the global audio pause before the menu music is started.
		AudioListener.pause = false;
		StartCoroutine(MenuAppearance());
	}

	public void ShowWarning()
	{
		StartCoroutine(MenuAppearance());

		TurnOffCurrentMenu();
		// Clearing currentMenu lets the title menu reopen later, since ChangeMenu skips a menu
		// that is already current.
		currentMenu = null;
	}
	
	private IEnumerator MenuAppearance()
	{
		FileSystemManager.Init();

		if (HAS_SHOWN_LOGOS)
		{
			StartMainMenu();
			yield break;
		}
		
		// The continue map provides the continue button, which dismisses the warning. StartMainMenu
		// turns it off again.
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.CONTINUE); //to check for continue button
		
		saveWarning.gameObject.SetActive(true);
		saveWarning.DOFade( 1f, 1f );

		yield return new WaitForSeconds(1f);
		
		nextButtonFeedback.gameObject.SetActive( true );
		nextButtonFeedback.TurnOn();
		
		// The coroutine waits here until continue is pressed, with no timeout.
		while (!_player.GetButtonDown(RewiredConsts.Action.CONTINUE))
		{
			yield return null;
		}
		
		saveWarning.DOFade( 0f, 1f );
		nextButtonFeedback.TurnOff();
		PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Button);
		yield return new WaitForSeconds(1f);
		nextButtonFeedback.gameObject.SetActive( false );
		saveWarning.gameObject.SetActive(false);
		
		// With the default times and two logos, the sequence lasts 0.1 + 2 * (1 + 3) = 8.1 seconds
		// before StartMainMenu is called.
		_logosTweenSequence = DOTween.Sequence();

		Color transparent = Color.white;
		transparent.a = 0f;

		_logosTweenSequence.AppendInterval( 0.1f );

		foreach ( LogoSetup logoSetup in logos )
		{
			logoSetup.image.gameObject.SetActive( true );
			// Each logo is reset to transparent white before its fade, replacing any tint set on
			// the image.
			logoSetup.image.color = transparent;

			_logosTweenSequence.AppendCallback( logoSetup.PlayInSound );
			_logosTweenSequence.Append( logoSetup.image.DOFade( 1f, logoInTime ).SetEase( logoInEase ) );		
			_logosTweenSequence.Append( logoSetup.image.DOFade( 0f, logoOutTime ).SetEase( logoOutEase ) );		
		}

		_logosTweenSequence.AppendCallback(StartMainMenu);
	}

	private void DisableAllLogos()
	{
		foreach ( LogoSetup logoSetup in logos )
		{
			logoSetup.image.gameObject.SetActive( false );
		}
	}

	private void StartMainMenu()
	{
		DisableAllLogos();

		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.CONTINUE); //to check for continue button
		HAS_SHOWN_LOGOS = true;
		// These Invoke calls name methods by string, so renaming those methods breaks them; with
		// the default delays music starts at 0.01 s, the title image at 0.05 s, particles at 1 s
		// and the title menu, which sets _started, at 1.5 s.
		Invoke( "MusicIn", musicInTime );
		Invoke( "FirstOnTitleImage", imgInTime );
		Invoke( "TurnOnTitleMenu", menuInTime );
		Invoke( "ParticlesIn", particlesInTime );
	}
	
	private void ParticlesIn()
	{
		particlesObject.SetActive( true );
	}

	private void MusicIn()
	{
		PersistentSingleton<MusicManager>.instance.ChangeMusic( titleMusic );
	}

	private void FirstOnTitleImage()
	{
		titleImage.gameObject.SetActive( true );
	}

	private void TurnOnTitleMenu()
	{
		ChangeMenu( titleMenu );
		_started = true;
	}
	
	private void OnEnable()
	{
		_player.AddInputEventDelegate( OnToggleOptions, UpdateLoopType.Update,  InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MENU_OPTIONS);
		_player.AddInputEventDelegate( OnToggleCredits, UpdateLoopType.Update,  InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MENU_CREDITS);
		_player.AddInputEventDelegate( OnToggleRemoveMode, UpdateLoopType.Update,  InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MENU_DELETE);
		_player.AddInputEventDelegate( OnPressUICancel, UpdateLoopType.Update,  InputActionEventType.ButtonJustPressed, RewiredConsts.Action.UI_CANCEL);
	}

	private void OnDisable()
	{
		_player.RemoveInputEventDelegate( OnToggleOptions );
		_player.RemoveInputEventDelegate( OnToggleCredits );
		_player.RemoveInputEventDelegate( OnToggleRemoveMode );
		_player.RemoveInputEventDelegate( OnPressUICancel );
		
		// The null check lets teardown go on when the layout manager no longer exists.
		if (PersistentSingleton<RewiredCategoryAndLayoutManager>.instance != null)
		{
			PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.MAIN_MENU);
			PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.UI);
		}
	}

	private void OnToggleOptions( InputActionEventData data )
	{
		// Before the menu starts, options skips the logos by completing the sequence and starting
		// the menu directly; during the save warning no sequence exists yet, so the press is
		// ignored.
		if (!_started)
		{
			if (_logosTweenSequence != null)
			{
				_logosTweenSequence.Complete();
				StartMainMenu();
			}
			return;
		}

		// Pressed from the options menu it returns to the title menu; from any other menu it opens
		// options.
		if (currentMenu == optionsMenu)
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Return);
			ChangeMenu(titleMenu);
		}
		else
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Button);
			ChangeMenu(optionsMenu);
		}
	}

	private void OnToggleCredits( InputActionEventData data )
	{
		if (!_started)
		{
			return;
		}
		
		// Same toggle as for options, applied to credits.
		if (currentMenu == creditsMenu)
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Return);
			ChangeMenu(titleMenu);
		}
		else
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Button);
			ChangeMenu(creditsMenu);
		}
	}

	
	
	private void OnToggleRemoveMode( InputActionEventData data )
	{
		if (!_started)
		{
			return;
		}

		// Load flips to Try_Delete; every other behaviour goes to Load, and the sound matches the
		// target.
		GameSaveWidget.GameSaveButtonBehaviour nextBehaviour = (GameSaveWidget.CurrentBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load) ? GameSaveWidget.GameSaveButtonBehaviour.Try_Delete : GameSaveWidget.GameSaveButtonBehaviour.Load;
		if (nextBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load)
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.TrashIcon_Return);
		}
		else if (nextBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Try_Delete)
		{
			PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.TrashIcon);
		}
		
		GameSaveWidget.ChangeCurrentBehaviour( nextBehaviour );
	}

	private void OnPressUICancel( InputActionEventData data )
	{
		if (!_started)
		{
			return;
		}

		Debug.LogWarning("Dandara: On UI CANCEL! " + (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null));
		
		// Cancel acts as Back only when no UI element is selected in the EventSystem.
		if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
		{
			ButtonBack();
		}
	}
	
	public void TurnOffCurrentMenu()
	{
		// Ignored before _started, which also covers the first ChangeMenu call from
		// TurnOnTitleMenu, made before _started is set.
		if (!_started)
		{
			return;
		}
		
		if ( currentMenu != null )
		{
			currentMenu.TurnOff();
		}
	}

	public void ChangeMenu( Switchable menuToOpen )
	{
		// Opening the menu that is already current does nothing, so it is not turned off and on
		// again.
		if ( currentMenu == menuToOpen )
		{
			return;
		}

		TurnOffCurrentMenu();

		currentMenu = menuToOpen;
		menuToOpen.TurnOn();
	}

	public void ButtonBack()
	{
		if (!_started)
		{
			return;
		}
		
		Debug.LogWarning("Dandara: Button Back! " + (EventSystem.current.currentSelectedGameObject == null));

		// Leaves the save widget behaviour at Load, passing through Try_Delete first.
		GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete);
		GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Load);

		PersistentSingleton<SoundFXManager>.instance.PlaySound(UISoundID.Return);
		
		// Language and options2 lead back to options; back from the title menu quits, and from any
		// other menu returns to title.
		if (currentMenu == languageMenu || currentMenu == options2Menu )
		{
			ChangeMenu(optionsMenu);
		}
		else if (currentMenu == titleMenu)
		{

			Debug.LogWarning("Dandara: Exiting!");
			ExitGame.ApplicationQuit();
		}
		else
		{
			ChangeMenu(titleMenu);
		}
	}

	public void SwitchUser()
	{
	}
	
	public void UpdateActiveUser(string newUser)
	{
		if (usernameText != null)
		{
			usernameText.text = newUser;
		}
	}
}
