/*
 * Asset holding a powerup's sprite and texts; the constants are compared with server powerupType
 * strings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Apollo/Ship/Powerup")]
public class PowerupData : ScriptableObject
{
    public const string FLARES = "flares";
    public const string NUKE = "nuke";
    public const string SHIELD = "shield";

    public Sprite sprite;
    public string title;
    public string description;
}
