/*
 * Button for picking one weapon character. SetChar fills in its sprite and name and remembers the
 * character, and a click equips it through AddNewWeapon with the character's story event. While
 * enabled it follows the player's OnWeaponChange, so the button is not interactable exactly when
 * its character is the one equipped.
 */
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WeaponSelectButton : MonoBehaviour
{
    public Image img;
    public Text nameText;

    Button _button;

    DialogueCharacter _weaponChar;

    void Awake()
    {
        _button = GetComponent<Button>();

        _button.onClick.AddListener(OnClick);
    }

    public void SetChar(DialogueCharacter weaponChar)
    {
        _weaponChar = weaponChar;

        if (img != null)
        {
            // Takes the second sprite in the character's list, so each weapon character needs at
            // least two sprites.
            img.sprite = weaponChar.sprites[1];
        }

        if (nameText != null)
        {
            nameText.text = weaponChar.characterName;
        }

        PlayerWeapons.Weapon w = PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.CurrentEquippedWeapon;
        // No equipped weapon maps to a null character, which leaves the button interactable once a
        // character is set.
        OnWeaponUpdated(w != null ? w.character : null);
    }

    public void OnEnable()
    {
        PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.OnWeaponChange += OnWeaponUpdated;

        PlayerWeapons.Weapon w = PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.CurrentEquippedWeapon;
        OnWeaponUpdated(w != null ? w.character : null);
    }

    public void OnDisable()
    {
        PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.OnWeaponChange -= OnWeaponUpdated;
    }

    void OnWeaponUpdated(DialogueCharacter w)
    {
        if (w == _weaponChar)
        {
            _button.interactable = false;
        }
        else
        {
            _button.interactable = true;
        }
    }

    void OnClick()
    {
        PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.AddNewWeapon(_weaponChar.storyEvent);
    }
}
