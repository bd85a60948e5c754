/*
 * Persistent HUD singleton that holds the shared on-screen texts and switches the HUD on and off.
 * Each scene load hides the texts and clears the room-name flag, so the first Show after a load
 * reads the current room from MapManager. It then shows that room's name and, when it differs, its
 * area name as big text. It also maps interact icon IDs to sprites.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dandara.Audio;

public class HUDManager : PersistentSingleton<HUDManager>
{
    public GameObject bossTitleContainer;
    public Text bossTitleText;
    public Text bossSubtitleText;

    public Text bigText;
    public Text smallText;

    public Text roomName;
    public Switchable roomNameContainer;

    public Switchable HUDSwitchable;

    public HUDBossInfo bossHealthInfo;

    public ButtonToImage[] buttonImageConfiguration;
    public List<HUDInteractIcon> listOfInteractIcons;

    protected override void Awake()
    {
        base.Awake();
        HUDSwitchable.SetState(false);
        bigText.text = string.Empty;
        bigText.gameObject.SetActive(false);

        // Removed again in OnDestroy.
        SceneManager.sceneLoaded += this.OnSceneLoaded;
    }

    private bool _showedRoomName;

    void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        _showedRoomName = false;
        bigText.gameObject.SetActive(false);
        smallText.gameObject.SetActive(false);
        bossTitleContainer.SetActive(false);

        // All four texts start each scene fully transparent, with alpha 0.
        bigText.color = smallText.color = bossSubtitleText.color = bossTitleText.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        
    }

    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= this.OnSceneLoaded;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Runs once per scene load; the flag is set even when no room is found, so later Show
        // calls skip the lookup.
        if(!_showedRoomName && MapManager.instance != null)
        {
            MapRoom roomAtMap = MapManager.instance.map.GetCurrentRoom();

            roomName.text = string.Empty;

            Debug.Log("Showing name!: " + (roomAtMap != null));
            if (roomAtMap != null)
            {
                Debug.Log("HUD MAN: Room Text: " + roomAtMap.GetRoomName());
                Debug.Log("HUD MAN: Big Text: " + roomAtMap.GetAreaName());
                roomName.text = roomAtMap.GetRoomName();
                // The container turns on only for rooms that allow it and have a non-empty name.
                if(roomAtMap.showRoomName && roomName.text != string.Empty)
                    roomNameContainer.TurnOn();

                // Comparing with the current big text keeps the area title and its sound from
                // replaying when the new scene is in the same area.
                if (bigText.text != roomAtMap.GetAreaName())
                {
                    ShowBigText(roomAtMap.GetAreaName());                    
                }
            }


            _showedRoomName = true;
        }

        HUDSwitchable.TurnOn();
    }

    [Button]
    public void Hide()
    {
        roomNameContainer.TurnOff();
        HUDSwitchable.TurnOff();
    }

    [Button]
    public void HidePermanently()
    {
        
        // Passing true includes inactive children, so every Graphic under the HUD stays disabled
        // until ShowPermamently re-enables them all.
        foreach(Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.enabled = false;
        }

    }

    public void ShowPermamently()
    {
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.enabled = true;
        }
    }

    public void HideImmediate()
    {
        roomNameContainer.SetState(false);
        HUDSwitchable.SetState(false);
    }

    public void ShowBigText(string text)
    {
        // Null or empty text leaves the big text and the sound untouched.
        if (text != string.Empty && text != null)
        {
            bigText.text = text;
            bigText.gameObject.SetActive(true);
            if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.PlaySound(UISoundID.Level_Introduction);
            }
        }
    }

    public void ShowSmallText(string text)
    {
        smallText.text = text;
        smallText.gameObject.SetActive(true);
    }

    public void ShowBossText(string title, string subtitle)
    {
        bossTitleText.text = title;
        bossSubtitleText.text = subtitle;
        bossTitleContainer.SetActive(true);
    }

    [Serializable]
    public class HUDInteractIcon
    {
        public InteractIconID id;
        public Sprite sprite;
    }

    [Serializable]
    public class ButtonToImage
    {
        public Sprite imageSwitch;
        public Sprite imageGenericController;

        public Sprite GetCorrectImage()
        {
            return imageGenericController;
        }
    }

    public enum InteractIconID
    {
        Normal = 0,
        Door = 1,
        Save = 2,
        Talk = 3,
        Check = 4,
    }

    public Sprite GetInteractIcon(InteractIconID icon)
    {
        // First picks the first entry with that ID and throws if none matches.
        return listOfInteractIcons.First(x => x.id == icon).sprite;
    }
}
