using UnityEngine;
using SG;

/// <summary>
/// 声音管理器: plays clips from "sound/" one-shot on its AudioSource.
/// </summary>
public class SoundManager
{
    private AudioSource source;

    public SoundManager(AudioSource source)
    {
        this.source = source;
    }

    public void Play(string name)
    {
        Global.AssetLoadManager.LoadAsset<AudioClip>("sound/" + name, name, (clip) =>
        {
            if (clip != null)
                source.PlayOneShot(clip);
        });
    }
}
