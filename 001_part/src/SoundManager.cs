/*
 * Central audio player for the game. It caches effect clips loaded from Resources and plays them
 * through one of three AudioSources, each added the first time it is used: plain effects, effects
 * whose pitch follows Time.timeScale, and background music. It also builds character voice clip
 * names from the filled battle slots. Start publishes the instance through the static my field,
 * which SoundPlayEvent and other callers use. The volume setters store the value that later
 * PlayOneShot calls pass, and they also set the source volume.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// For values of 100 and above, the built file name has no underscore after the number. attack is 0
/// and the members after it count up from 1 (shout) to 7 (statlearn), while empty is -1.
/// </summary>
public enum CharSoundType
{
    battlestart = 100,
    resultwin = 101,
    resultlose = 102,
    skill = 103,
    skilluse = 104,
    attack = 0,
    shout,
    choice, equipment, follower, formation, skilllearn, statlearn,
    empty = -1
}

// AudioListener 사용하기 위함
[RequireComponent(typeof(AudioListener))]
public class SoundManager : MonoBehaviour
{
    public static SoundManager my;
    Dictionary<string, AudioClip> effectSoundClipDic;
    AudioSource effectTimeScaleSource;
    AudioSource effectSource;
    AudioSource bgmSource;
    string curBgmName;
    /// <summary>
    /// Tick count, in 100 ns units, of the last effectSoundDelayPlay call that actually played.
    /// </summary>
    long time;
	float effectVolume = 1.0f;
	float bgmVolume = 0.8f;
    public Dictionary<string, AudioClip> EffectSoundClipDic
    {
        get
        {
            // Loads every clip under Audio/EffectSound once, on first access, keyed by clip name;
            // if two clips share a name, the first one loaded is kept.
            if (effectSoundClipDic == null)
            {
                effectSoundClipDic = new Dictionary<string, AudioClip>();
                AudioClip[] inSounds = Resources.LoadAll<AudioClip>("Audio/EffectSound");
                for (int i = 0; i < inSounds.Length; i++)
                {
                    if (!effectSoundClipDic.ContainsKey(inSounds[i].name))
                    {
                        effectSoundClipDic.Add(inSounds[i].name, inSounds[i]);
                    }
                }
            }
            return effectSoundClipDic;
        }
    }

    AudioSource EffectSource
    {
        get
        {
            if (effectSource == null)
            {
                // Each source property adds its own AudioSource to this GameObject, so effects,
                // time-scaled effects and music can be stopped or pitched independently.
                effectSource = gameObject.AddComponent<AudioSource>();
            }
            return effectSource;
        }
    }

    AudioSource EffectTimeScaleSource
    {
        get
        {
            if (effectTimeScaleSource == null)
            {
                effectTimeScaleSource = gameObject.AddComponent<AudioSource>();
            }
            return effectTimeScaleSource;
        }
    }


    AudioClip getBgmSoundClip(string name)
    {
        // Loads the clip again on every call instead of caching it; it returns null if no clip
        // exists at that path.
        return Resources.Load<AudioClip>("Audio/BackSound/" + name);
    }


    AudioSource BgmSource
    {
        get
        {
            if (bgmSource == null)
            {
                bgmSource = gameObject.AddComponent<AudioSource>();
            }
            return bgmSource;
        }
    }

    void Start()
    {
        my = this;
    }
    public void init()
    {
		// Music on gives 0.8 and off gives 0; effects on gives 1 and off gives 0.
		setBgmVolume(UserData.UserSaveData.Bgm ? 0.8f : 0.0f);
        setEffectVolume(UserData.UserSaveData.Effect ? 1 : 0);
    }

    public void effectSoundDelayPlay(string effectSoundName)
    {
        // 3,100,000 ticks is 0.31 seconds. A call within that time of the last one that played is
        // dropped, not queued. Because time starts at 0, the first call always plays.
        if(time + 3100000L<System.DateTime.Now.Ticks)
        {
            time = System.DateTime.Now.Ticks;
            effectSoundPlay(effectSoundName);
        }
    }

    public void effectTimeScaleSoundPlay(string effectSoundName)
    {

        if (EffectSoundClipDic.ContainsKey(effectSoundName))
        {
            EffectTimeScaleSource.PlayOneShot(EffectSoundClipDic[effectSoundName], effectVolume);
        }
    }

    void Update()
    {
        // Matches this source's pitch to Time.timeScale every frame, so sounds on it speed up and
        // slow down with the game.
        EffectTimeScaleSource.pitch = Time.timeScale;
    }

    /// <summary>
    /// effectSound 재생
    /// </summary>
    /// <param name="effectSoundName"></param>
    public void effectSoundPlay(string effectSoundName)
    {

        if (EffectSoundClipDic.ContainsKey(effectSoundName))
        {
            EffectSource.PlayOneShot(EffectSoundClipDic[effectSoundName], effectVolume);
        }
    }
    /// <summary>
    /// effectSound 강제로 멈춘후 재생
    /// </summary>
    /// <param name="effectSoundName"></param>
    public void effectSoundStopPlay(string effectSoundName)
    {

        // Resets the pitch and cuts off anything still playing on the effect source before the new
        // clip starts; names that are not in the cache are ignored.
        if (EffectSoundClipDic.ContainsKey(effectSoundName))
        {
            EffectSource.pitch = 1f;
            EffectSource.Stop();
            EffectSource.PlayOneShot(EffectSoundClipDic[effectSoundName], effectVolume);
        }
    }
    /// <summary>
    /// effectSound 멈춤
    /// </summary>
    public void effectSoundStop()
    {
        EffectSource.Stop();
    }

    public void invokeEffectSoundPlay(string effectSoundName, float time)
    {
        // The coroutine runs on this component, so it won't fire if this GameObject is deactivated
        // or destroyed before the delay ends.
        StartCoroutine(_effectSoundPlay(effectSoundName, time));
    }

    IEnumerator _effectSoundPlay(string effectSoundName, float time)
    {
        yield return new WaitForSeconds(time);
        effectSoundPlay(effectSoundName);
    }

    public void bgmSoundPlay(string bgmSoundName, bool isLoop = true)
    {
        // curBgmName is recorded even when the name is empty; in that case the music only stops.
        curBgmName = bgmSoundName;
        BgmSource.Stop();
        BgmSource.loop = isLoop;
        if (bgmSoundName != string.Empty)
        {
            BgmSource.clip = getBgmSoundClip(bgmSoundName);
            BgmSource.Play();
        }
    }

    public void bgmSoundStop()
    {
        curBgmName = string.Empty;
        // Reads the field instead of the property, so stopping never adds an AudioSource.
        if (bgmSource != null)
        {
            bgmSource.Stop();
        }
    }


	public void setBgmVolume(float volume)//0~1
    {
		
        bgmVolume = volume;
        BgmSource.volume = bgmVolume;
    }

	public void setEffectVolume(float volume)//0~1
    {
        effectVolume = volume;
		
        // Only the plain effect source's volume is set here; both effect sources still get
        // effectVolume through their PlayOneShot calls.
        EffectSource.volume = effectVolume;
    }

    public string curSetBPCharEffectSound(CharSoundType type)
    {
        List<int> idList = new List<int>();

        // Collects the character ids in battle slots holding a positive value; slots with zero or
        // less count as empty.
        for (int i = 0; i < UserData.userInfo.battlePosition.Length; i++)
        {
            if (UserData.userInfo.battlePosition[i] > 0)
            {
                idList.Add(UserData.userInfo.battlePosition[i]);
            }
        }
        // Picks one of the collected ids at random. This needs at least one filled slot, because
        // an empty list makes the modulo divide by zero.
        return charEffectSound(idList[(int)(UnityEngine.Random.value * 10000) % idList.Count], type);
    }

    public string charEffectSound(int charindex, CharSoundType type)
    {
        // The name is built from a number, an optional underscore, a character prefix and the enum
        // name. The number is a random value from 1 to N, padded to two digits. N is 5 for attack,
        // 7 for shout, 4 for skill and skilluse, and 3 for battlestart, resultwin and resultlose.
        // Other types get no number.
        StringBuilder sound = new StringBuilder();

        switch (type)
        {
            case CharSoundType.attack:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 5) + 1).ToString("00"));
                break;
            case CharSoundType.shout:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 7) + 1).ToString("00"));
                break;
            case CharSoundType.skill:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 4) + 1).ToString("00"));
                break;
            case CharSoundType.battlestart:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 3) + 1).ToString("00"));
                break;
            case CharSoundType.resultwin:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 3) + 1).ToString("00"));
                break;
            case CharSoundType.resultlose:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 3) + 1).ToString("00"));
                break;
            case CharSoundType.skilluse:
                sound.Append(((int)(UnityEngine.Random.value * 10000 % 4) + 1).ToString("00"));
                break;
        }

        // Example: attack with charindex 2 and a roll of 3 gives 03_violet_attack, while resultwin
        // with charindex 2 and a roll of 2 gives 02violet_resultwin.
        if ((int)type < 100)
        {
            sound.Append("_");
        }
        // An index outside 1 to 8 adds no prefix, leaving only the number, the underscore and the
        // type name.
        switch (charindex)
        {
            case 1:
                sound.Append("userhero_");
                break;
            case 2:
                sound.Append("violet_");
                break;
            case 3:
                sound.Append("el_");
                break;
            case 4:
                sound.Append("aiyan_");
                break;
            case 5:
                sound.Append("emma_");
                break;
            case 6:
                sound.Append("sansa_");
                break;
            case 7:
                sound.Append("holly_");
                break;
            case 8:
                sound.Append("chloe_");
                break;
        }
        sound.Append(type.ToString());
        return sound.ToString();
    }
}
