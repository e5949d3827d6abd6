using System;
using Spine;
using UnityEngine;

public static class GameUtils
{
    public static int GetEnumCount<T>()
    {
        return Enum.GetValues(typeof(T)).Length;
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static int GetNow()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Plays a sound effect from GameConfig.audios over the music.
    /// </summary>
    public static void PlayAudio(string name)
    {
        AudioClip clip = FindClip(GameManager.Instance.config.audios, name);
        if (clip != null)
        {
            GameManager.Instance.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Replaces the music with a clip from GameConfig.musics.
    /// </summary>
    public static void PlayMusic(string name, float volume = 1f, bool loop = true)
    {
        AudioClip clip = FindClip(GameManager.Instance.config.musics, name);
        if (clip != null)
        {
            AudioSource music = GameManager.Instance.GetComponent<AudioSource>();
            music.clip = clip;
            music.volume = volume;
            music.loop = loop;
            music.Play();
        }
    }

    /// <summary>
    /// "mm:ss", e.g. 75 gives "01:15".
    /// </summary>
    public static string FormatTime(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// Whether a screen point falls inside the rect (the UI canvas draws in screen space).
    /// </summary>
    public static bool IsScreenPointRange(Vector2 screenPos, RectTransform rectTransform)
    {
        Vector2 local = rectTransform.InverseTransformPoint(screenPos);
        return rectTransform.rect.Contains(local);
    }

    /// <summary>
    /// Dresses the slots of one equipment part in the suit's skin. The body is every slot but
    /// those of CustomVars.BODY_SLOT.
    /// </summary>
    public static void ChangeSkinSlot(EquipType type, Skeleton skeleton, string suitId)
    {
        CustomVars vars = CustomVars.Instance;
        switch (type)
        {
            case EquipType.HEAD:
                SpineExtend.ChangeSlotAttachment(skeleton, false, vars.HEAD_SLOT, suitId);
                break;
            case EquipType.WEAPON:
                SpineExtend.ChangeSlotAttachment(skeleton, false, vars.WEAPON_SLOT, suitId);
                break;
            case EquipType.BODY:
                SpineExtend.ChangeSlotAttachment(skeleton, true, vars.BODY_SLOT, suitId);
                break;
        }
    }

    private static AudioClip FindClip(AudioClip[] clips, string name)
    {
        AudioClip clip = Array.Find(clips, c => c != null && c.name == name);
        if (clip == null)
        {
            Debug.LogWarning("No audio clip named " + name);
        }
        return clip;
    }
}
