/*
 * Holds the power-up bars shown in this menu and has no behaviour of its own.
 */
using UnityEngine;

public class DandaraMenu : MonoBehaviour
{
    public PowerupBar[] powerups;
}
