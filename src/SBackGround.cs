using UnityEngine;

/// <summary>The battle ground, which the player clicks to move the leader.</summary>
public class SBackGround : MonoBehaviour
{
    public static SBackGround self;
    public bool isOnClickBackGound = false;
    public bool isDoubleClick = false;

    void Awake()
    {
        self = this;
    }
}
