/*
 * Plays short sound effects through a singleton that is found in the scene or created on first use
 * and keeps one AudioSource per effect type. Each source loads its clip from Resources on first
 * play. Effects of different types can therefore overlap, while replaying one type restarts it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sound manager.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    private List<AudioSource> asEffectList;

    //--------------------------------------------------------------------------
    // Create & Destroy
    //--------------------------------------------------------------------------
    private static object _lock = new object();

    public static SoundManager getInstance() {
        if (applicationIsQuitting)
            return null;
    
        lock (_lock) {
            if (_instance == null) {
                _instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
    
                if (FindObjectsOfType(typeof(SoundManager)).Length > 0) {
                    _instance.initialize ();
                    return _instance;
                }
    
                if (_instance == null) {
                    var singletonObject = new GameObject();
                    _instance = singletonObject.AddComponent<SoundManager> ();
                    singletonObject.name = "(singleton) " + typeof(SoundManager).ToString ();

                    DontDestroyOnLoad (singletonObject);
    
                    _instance.initialize ();
                }
            }
    
            return _instance;
        }
    }
    
    private static bool applicationIsQuitting = false;

    private void initialize()
    {
        // Adds one source per enum value below R_MAX, all on the singleton's GameObject.
        // getInstance sets _instance before calling this, so _instance is this component.
        asEffectList = new List<AudioSource>();

        int size = (int)SoundHeader.eMusicType.R_MAX;
        for (int i = 0; i < size; ++i) {
            asEffectList.Add(_instance.gameObject.AddComponent<AudioSource>());
        }
    }

    public void play(SoundHeader.eMusicType type) {
        int index = (int)type;
        // A failed load leaves the clip null, so loading is tried again on the next play.
        if (asEffectList[index].clip == null) {
            asEffectList[index].clip = Resources.Load(SoundHeader.getURI(type)) as AudioClip;
        }

        // Play restarts the source if that effect is already playing.
        asEffectList[index].Play();
    }

    public void stop(SoundHeader.eMusicType type) {
        int index = (int)type;
        asEffectList[index].Stop();
    }

    public void onPause() {
    }

    public void onResume() {
    }

    public void onDestroy() {
        onPause();

        // Destroys the GameObject with all its sources at once and clears the static, so
        // getInstance builds a new set.
        DestroyImmediate(_instance.gameObject);
        _instance = null;
    }
}
