/*
 * Holds the scene's shared settings and references, such as the game mode, the main camera and the
 * player's unit, reachable through self after Awake.
 */
using UnityEngine;

/// <summary>The game's settings for the running scene.</summary>
public class SCfg : MonoBehaviour
{
    public enum GameMode
    {
        None,
        battlePVE,
    }

    public static SCfg self;
    public GameMode mode = GameMode.None;
    public bool isFullEffect = true;
    public bool useBio4Battle = true;
    public bool isGuidMode = false;
    public Transform mLookatTarget;
    public Camera mainCamera;
    public CLRole player;

    void Awake()
    {
        self = this;
    }
}
