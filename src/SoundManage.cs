using UnityEngine;

/// <summary>
/// Kinds of sound: music follows GsGameData.bgmSwitch, effects effetMusicSwitch.
/// </summary>
public enum SoundType
{
    music = 1,
    audio = 2
}

/// <summary>
/// 声音管理器: plays the Resources clips on the callers' audio sources.
/// </summary>
public class SoundManage : Singleton<SoundManage>
{
    /// <summary>
    /// Plays the clip "Sound/name" on source when the switch of its type is on.
    /// </summary>
    public void playAudio(AudioSource source, string name, int type, bool isLoop)
    {
        if (type == (int)SoundType.music && !Singleton<GsGameData>.Instance.bgmSwitch)
        {
            return;
        }
        if (type == (int)SoundType.audio && !Singleton<GsGameData>.Instance.effetMusicSwitch)
        {
            return;
        }
        source.clip = Resources.Load<AudioClip>("Sound/" + name);
        source.loop = isLoop;
        source.Play();
    }

    public void stopPlayAudio(AudioSource source)
    {
        source.Stop();
    }

    public void pausePlayAudio(AudioSource source)
    {
        source.Pause();
    }

    public void continuePlayAudio(AudioSource source)
    {
        source.UnPause();
    }
}
