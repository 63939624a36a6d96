using UnityEngine;

namespace Toolkit
{
    public static class SoundEx
    {
        /// <summary>There is no audio device here: the sound's name is logged; an empty name is skipped.</summary>
        public static void playSound(string name, float volume, int maxTimes)
        {
            if (!string.IsNullOrEmpty(name))
            {
                Debug.Log("sound " + name);
            }
        }
    }
}
