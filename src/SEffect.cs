/*
 * Plays a named effect: play creates an object at the position, and Update counts unpaused time up
 * to effectLength. Then onFinish runs the stored callback with the stored orgs and hides the
 * object.
 */
using UnityEngine;
using Toolkit;

/// <summary>
/// A played effect. The art is missing: each effect is an object of its name that ends after one
/// fixed placeholder length.
/// </summary>
public class SEffect : MonoBehaviour
{
    public const float effectLength = 1f;
    public string effectName;
    Callback onFinishCallback;
    object orgs;
    float playedTime = 0;
    bool isPause = false;

    public static SEffect play(string name, Vector3 pos, Transform parent = null)
    {
        // Plays with no callback, optionally under a parent.
        return play(name, pos, null, null, parent);
    }

    public static SEffect play(string name, Vector3 pos, Callback onFinish, object orgs)
    {
        return play(name, pos, onFinish, orgs, null);
    }

    static SEffect play(string name, Vector3 pos, Callback onFinish, object orgs, Transform parent)
    {
        // A null or empty name makes no object and returns null.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        SEffect effect = new GameObject(name).AddComponent<SEffect>();
        effect.effectName = name;
        effect.transform.position = pos;
        effect.transform.parent = parent;
        effect.onFinishCallback = onFinish;
        effect.orgs = orgs;
        Debug.Log(PStr.b().a("effect ").a(name).a(" at ").a(pos).e());
        return effect;
    }

    /// <summary>Ends the effect: calls its callback and hides it.</summary>
    public void onFinish(object orgs)
    {
        Callback cb = onFinishCallback;
        // The callback is cleared before it is called, so a second onFinish, from Update or from a
        // caller, never runs it twice.
        onFinishCallback = null;
        if (cb != null)
        {
            cb(orgs);
        }
        gameObject.SetActive(false);
    }

    public void pause()
    {
        isPause = true;
    }

    public void regain()
    {
        isPause = false;
    }

    void Update()
    {
        if (isPause)
        {
            return;
        }
        // Paused time is not counted, so a pause lengthens the effect by its duration.
        playedTime += Time.deltaTime;
        if (playedTime >= effectLength)
        {
            onFinish(orgs);
        }
    }
}
