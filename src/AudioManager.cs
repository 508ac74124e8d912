/*
 * Loads a clip from Resources/Sounds by name and plays it once at the world origin through a
 * temporary AudioSource.
 */
using UnityEngine;

/// <summary>
/// サウンド再生
/// </summary>
public static class AudioManager
{
    public static void PlaySound(string name)
    {
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/" + name), Vector3.zero);
    }
}
