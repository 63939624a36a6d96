/*
 * Shakes the main camera for shakeSeconds: play adds or reuses this component on the camera and
 * resets the timer, and Update jitters the camera around its rest position.
 */
using UnityEngine;
using Toolkit;

/// <summary>Shakes the main camera briefly.</summary>
public class SScreenShakes : MonoBehaviour
{
    public const float shakeSeconds = 0.3f;
    Vector3 origin;
    float left = 0;

    public static void play()
    {
        Camera camera = SCfg.self.mainCamera;
        SScreenShakes shakes = camera.GetComponent<SScreenShakes>() ?? camera.gameObject.AddComponent<SScreenShakes>();
        // The rest position is captured only when no shake is running, so replaying mid-shake
        // never keeps a shaken position.
        if (shakes.left <= 0)
        {
            shakes.origin = camera.transform.position;
        }
        shakes.left = shakeSeconds;
        Debug.Log("screen shakes");
    }

    void Update()
    {
        if (left <= 0)
        {
            return;
        }
        left -= Time.deltaTime;
        Vector3 shake = new Vector3(NumEx.NextInt(-10, 11), NumEx.NextInt(-10, 11), 0) / 100f;
        transform.position = left > 0 ? origin + shake : origin;
    }
}
