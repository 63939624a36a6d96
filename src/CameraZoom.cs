/*
 * Animates the main camera's field of view: zoomFromTo records the zoom and starts the clock, then
 * Update ramps to the target, holds, snaps back to from and goes idle.
 */
using UnityEngine;

/// <summary>Zooms the main camera: its fieldOfView goes from one value to another, holds, and comes back.</summary>
public class CameraZoom : MonoBehaviour
{
    public static CameraZoom self;
    float from;
    float to;
    float seconds;
    float holdSeconds;
    float playedTime = -1;

    void Awake()
    {
        self = this;
    }

    public void zoomFromTo(float from, float to, float seconds, float holdSeconds)
    {
        this.from = from;
        this.to = to;
        this.seconds = seconds;
        this.holdSeconds = holdSeconds;
        playedTime = 0;
        Debug.Log("camera zoom " + from + " -> " + to);
    }

    void Update()
    {
        if (playedTime < 0)
        {
            return;
        }
        playedTime += Time.deltaTime;
        // From 60 to 40 over 0.5 s with a 1 s hold: at 0.25 s t is 0.5, giving 50; until 1.5 s it
        // stays 40; after that t is 0, restoring 60 and ending the zoom.
        float t = playedTime < seconds ? playedTime / seconds : (playedTime < seconds + holdSeconds ? 1 : 0);
        SCfg.self.mainCamera.fieldOfView = from + (to - from) * t;
        if (t == 0)
        {
            playedTime = -1;
        }
    }
}
