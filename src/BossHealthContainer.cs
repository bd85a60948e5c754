/*
 * Adds boss presentation to a health container. ShowBossHealth runs on Start when
 * showBossBarOnStart is set, or can be called from elsewhere. It registers this object with the
 * HUD boss bar, shows the character's name text, unlocks its story event and switches music.
 * showedHealth makes it run only once. Die and OnDestroy both remove the boss from the bar, and
 * Die also plays the death music and unlocks killEvent.
 */
using Dandara.Audio;
using UnityEngine;


public class BossHealthContainer : HealthContainer {

	public bool showBossBarOnStart;
	public MusicID bossMusic = MusicID.Nothing;
	public StoryEvent killEvent;
	public DialogueSystem.DialogueCharacter bossCharacter;
	public MusicID bossDeadMusic;
	private bool showedHealth;

	//---------------------------

	private void Start() {
		if (this.showBossBarOnStart) {
			this.ShowBossHealth();
		}
	}

	public bool AlreadyShownBossHealth() {
		return this.showedHealth;
	}

	[Button]
	public void ShowBossHealth() {
		if (this.showedHealth) {
			return; // Already showed it.
		}

		HUDManager.instance.bossHealthInfo.SetBoss(this);
		HUDManager.instance.bossHealthInfo.ShowCurrentHealth();

		// Boss Text

		if (bossCharacter) { // Pode não ter um bosso text
			HUDManager.instance.ShowBossText(bossCharacter.characterName,
				bossCharacter.characterInfo);

			StoryManager.instance.UnlockEvent(bossCharacter.storyEvent);
		}


		// Music
		if (bossMusic != MusicID.Nothing) {
			// MusicID.Nothing leaves the current music playing.
			MusicManager.instance.ChangeMusic(bossMusic);
		}


		this.showedHealth = true;
	}

	//-----------------------------

	public new void OnDestroy() {
		// The HUD instance can already be null by the time this object is destroyed.
		if (HUDManager.instance != null) {
			HUDManager.instance.bossHealthInfo.RemoveCurrentBoss();
		}
	}

	public override void Die(HealthEffectType type) {
		base.Die(type);

		// Runs after the base death handling, so the bar is cleared once the base class has
		// processed the kill.
		HUDManager.instance.bossHealthInfo.RemoveCurrentBoss();


		// play boss dead sound

		if (bossDeadMusic != MusicID.Nothing) {

			MusicManager.instance.ChangeMusic(bossDeadMusic);
		}

		// story event

		if (killEvent != StoryEvent.None) {
			StoryManager.instance.UnlockEvent(killEvent);
		}
	}
}
