/*
 * Manages looping background music, with one GameObject and AudioSource per BackMusicNode, kept in
 * a static dictionary. New nodes fade in, either through a freshly created handler or by rewinding
 * an existing one. Deleted nodes fade out and are then removed and destroyed. Fades run as a
 * coroutine over BackMusicManager.FadeTime seconds between zero and the first action's volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackMusiceHandler : MonoBehaviour
{
    public enum AudioFadeType
    {
        AudioFade_Out,
        AudioFade_In
    }
    BackMusicNode _Data;
    AudioSource _AudioSource;
    float _StartVolumn = 0f;
    float _EndVolumn = 0f;
    AudioFadeType _FadeType;
    public static Dictionary<BackMusicNode, BackMusiceHandler> BackMusicSourceObjs = new Dictionary<BackMusicNode, BackMusiceHandler>();
    public static void UpdateDeleteMusics(List<BackMusicNode> deleteList)
    {
        foreach (var data in deleteList)
        {
            // The dictionary indexer throws if a node has no handler, so each node passed here
            // must already have been added by UpdateNewMusics.
            BackMusicSourceObjs[data].FadeAudio(AudioFadeType.AudioFade_Out);
        }
    }
    public static void UpdateNewMusics(List<BackMusicNode> newPlayList)
    {
        foreach (var data in newPlayList)
        {
            BackMusiceHandler bg_audio;
            if (BackMusicSourceObjs.ContainsKey(data))
            {
                bg_audio = BackMusicSourceObjs[data];
                // A reused handler is rewound to the start of its clip before fading in again.
                bg_audio._BackMusicTime = 0;
            }
            else
            {
                var bg_audio_obj = new GameObject();
                bg_audio = bg_audio_obj.AddComponent<BackMusiceHandler>();
                bg_audio.Data = data;
                BackMusicSourceObjs[data] = bg_audio;
            }
            bg_audio.FadeAudio(AudioFadeType.AudioFade_In);
        }
    }
    public static void ClearBackMusicObjs()
    {
        foreach (var obj in BackMusicSourceObjs.Values)
        {
            Destroy(obj.gameObject);
        }
        BackMusicSourceObjs.Clear();
    }
    public BackMusicNode Data
    {
        set
        {
            _Data = value;
            _AudioSource = gameObject.AddComponent<AudioSource>();
            // Loads the clip from BackMusicManager by the node's AssetTitle and starts playing at
            // once. The fade-in that follows then takes over the volume, starting from zero.
            _AudioSource.clip = BackMusicManager.Instance.AssetResources[_Data.AssetTitle].Data as AudioClip;
            _AudioSource.loop = true;
            _AudioSource.volume = _Data.Actions[0].MusicActionParams.Volumn;
            _AudioSource.Play();
        }
    }
    public AudioSource AudioSource
    {
        get
        {
            return _AudioSource;
        }
    }
    float _BackMusicTime
    {
        set { AudioSource.time = 0; }
    }
    AudioFadeType FadeType
    {
        set
        {
            _FadeType = value;
            _StartVolumn = value == AudioFadeType.AudioFade_In ? 0f : _Data.Actions[0].MusicActionParams.Volumn;
            _EndVolumn = value == AudioFadeType.AudioFade_In ? _Data.Actions[0].MusicActionParams.Volumn : 0;
        }
    }
    void FadeAudio(AudioFadeType fadeType)
    {
        FadeType = fadeType;
        // Stopping by name first lets a fade-out cancel a running fade-in, and the reverse. The
        // string form is needed because StopCoroutine by name only stops coroutines that were
        // started by name.
        StopCoroutine("_FadeAudio");
        StartCoroutine("_FadeAudio");
    }
    IEnumerator _FadeAudio()
    {
        float time = 0;
        while (time <= 1f)
        {
            // Example: with FadeTime 2 and a 0.02 s frame, time grows by 0.01 per frame, so a fade
            // lasts about 100 frames. Lerp clamps the last step that passes 1.
            time += Time.deltaTime / BackMusicManager.FadeTime;
            AudioSource.volume = Mathf.Lerp(_StartVolumn, _EndVolumn, time);
            yield return null;
        }
        if (_FadeType == AudioFadeType.AudioFade_Out)
        {
            BackMusicSourceObjs.Remove(_Data);
            DestroyImmediate(gameObject);
        }
    }
}
