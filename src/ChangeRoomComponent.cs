/*
 * Sends the player to another scene, either when Change is called or right away in Start if
 * _goToSceneOnStart is set. Start also appends the destination's map room name in parentheses to
 * the label, when both the label and the room exist. With a GameManager, the move goes through
 * GameManager.ChangeRoom; otherwise the scene is loaded directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChangeRoomComponent : MonoBehaviour
{
    [SerializeField]
    Text text;
    [SerializeField]
    ScreenTransitionManager.TransitionStyle transitionStyle;

    [Header("Other Side")]
    [SerializeField]
    SpawnID _otherSideID;
    [SerializeField]
    bool _goToSceneOnStart;
    [SceneInfo, SerializeField]
    string _otherSideScene = string.Empty;

    [Header("Fake")]
    [SerializeField, SceneInfo]
    string _fakeCurrentScene = string.Empty;

    public void Start()
    {
        if (text != null)
        {
            MapRoom relatedRoom = PersistentSingleton<MapManager>.instance.map.GetRelatedMapRoom(_otherSideScene);
            if (relatedRoom != null)
            {
                text.text += " (" + relatedRoom.GetRoomName() + ")";
            }
        }

        if (_goToSceneOnStart)
        {
            Change();
        }
    }

    public void Change()
    {
        if (PersistentSingleton<GameManager>.instance)
        {
            PersistentSingleton<GameManager>.instance.ChangeRoom(_fakeCurrentScene, _otherSideScene, _otherSideID, transitionStyle, true);
        }
        else
        {
            // Without a GameManager the spawn ID, transition style and _fakeCurrentScene play no
            // part.
            SceneManager.LoadScene(_otherSideScene);
        }
    }
}
