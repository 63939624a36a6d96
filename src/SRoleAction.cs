using System;
using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>
/// Plays the unit's actions. The clips are missing art: each is a blank placeholder of one fixed
/// length, with its hit point halfway. The callback under key 70 runs at the hit point and the
/// one under key 100 at the end, both with this SRoleAction; idel, walk and run loop, dead holds.
/// </summary>
public class SRoleAction : MonoBehaviour
{
    public enum Action
    {
        idel = 0,
        walk = 1,
        run = 2,
        hit = 3,
        drop = 4,
        up = 5,
        slide = 6,
        attack = 7,
        attack2 = 8,
        skill = 9,
        skill2 = 10,
        skill3 = 11,
        skill4 = 12,
        dizzy = 13,
        dead = 14,
    }

    public const float clipLength = 0.6f;
    public Action currAction = Action.idel;
    public int currActionValue = 0;
    Callback onHitPoint;
    Callback onEnd;
    float playedTime = 0;
    int played = 0;
    bool isPlaying = false;
    bool isPause = false;

    public static Action getActByName(string name)
    {
        Action act = Action.idel;
        Enum.TryParse(name, out act);
        return act;
    }

    public void setAction(int action, Hashtable map)
    {
        setAction((Action)action, map);
    }

    public void setAction(Action action, Hashtable map)
    {
        currAction = action;
        currActionValue = (int)action;
        onHitPoint = map != null ? map[70] as Callback : null;
        onEnd = map != null ? map[100] as Callback : null;
        playedTime = 0;
        played++;
        isPlaying = true;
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
        if (!isPlaying || isPause)
        {
            return;
        }
        Action act = currAction;
        int playing = played;
        float before = playedTime;
        playedTime += Time.deltaTime;
        if (before < clipLength / 2 && playedTime >= clipLength / 2 && onHitPoint != null)
        {
            onHitPoint(this);
            if (playing != played)
            {
                return;
            }
        }
        if (playedTime >= clipLength)
        {
            bool loop = act == Action.idel || act == Action.walk || act == Action.run;
            playedTime = 0;
            isPlaying = loop;
            if (onEnd != null)
            {
                onEnd(this);
            }
        }
    }
}
