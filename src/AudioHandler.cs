/*
 * Controls one AudioSource per audio node, with static helpers that run the same call on each
 * handler in a list. Reset seeks and primes the source for a time. Play keeps it paused outside
 * the first action's Start-End window and unpaused inside it. Only Actions[0] is read, so that
 * list needs at least one entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioHandler : MonoBehaviour
{
    protected AudioSource _source;
    AssetNodeAudio _data;

    public static void Play(List<AudioHandler> audio_list, float time)
    {
        foreach (var audio in audio_list)
        {
            audio._Play(time);
        }
    }
    public static void UnPause(List<AudioHandler> audio_list, float time)
    {
        foreach (var audio in audio_list)
        {
            audio._UnPause(time);
        }
    }
    public static void Pause(List<AudioHandler> audio_list)
    {
        foreach (var audio in audio_list)
        {
            audio._Pause();
        }
    }
    public static void Reset(List<AudioHandler> audio_list, float time)
    {
        foreach (var audio in audio_list)
        {
            audio._Reset(time);
        }
    }
    public static void Stop(List<AudioHandler> audio_list)
    {
        foreach (var audio in audio_list)
        {
            audio._Stop();
        }
    }

    /// <summary>
    /// Created on first read with autoplay and looping off. Reset reads this property, so calling
    /// Reset first creates the source that Pause, UnPause, Play and Stop reach through _source.
    /// </summary>
    public AudioSource AudioSoure
    {
        get
        {
            if (_source == null)
            {
                _source = gameObject.AddComponent<AudioSource>();
                _source.playOnAwake = false;
                _source.loop = false;
            }
            return _source;
        }
    }
    public AssetNodeAudio Data
    {
        get { return _data; }
        set { _data = value; }
    }

    virtual protected void _Pause()
    {
        if (_source.isPlaying)
        {
            _source.Pause();
        }
    }
    virtual protected void _UnPause(float time)
    {
        _source.UnPause();
    }
    virtual protected void _Play(float time)
    {
        var start = Data.Actions[0];
        /// 两种情况，播放结束，没开始播放
        if (time < start.Start || time > start.End)
        {
            _Pause();
        }
        /// 正常播放
        else
        {
            _DuringAction();
        }
    }
    void _Reset(float time)
    {
        // Example: with Start 2, StartTime 1 and time 5, the source seeks to 5 - 2 + 1 = 4
        // seconds. Before or after the window, it seeks to StartTime.
        var start = Data.Actions[0];
        /// 两种情况，播放结束，没开始播放
        if (time < start.Start || time > start.End)
        {
            AudioSoure.time = start.AudioParams.StartTime;
        }
        /// 正常播放
        else
        {
            AudioSoure.time = time - start.Start + start.AudioParams.StartTime;
        }
        AudioSoure.volume = start.AudioParams.Volumn;
        // Play followed straight away by Pause leaves the source loaded at that position but
        // silent until _UnPause or _Play resumes it.
        AudioSoure.Play();
        AudioSoure.Pause();
    }
    void _Stop()
    {
        if (_source.isPlaying)
        {
            _source.Stop();
        }
    }
    void _DuringAction()
    {
        AudioSoure.UnPause();
    }
}
