/*
 * Each playNote event plays the next clip of song as a one-shot and wraps back to the first clip
 * after the last.
 */
using System;
using TaldeTec;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicSystem : MonoBehaviour
{
    public GameEvent playNote;
    public AudioClip[] song;

    AudioSource audioSource;
    int songIndex;
    /// <summary>
    /// Kept so that OnDestroy can unregister the same listener object that Awake registered.
    /// </summary>
    IGameEventListener noteListener;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        playNote.RegisterListener(noteListener = new MethodEvent(() =>
        {
            audioSource.PlayOneShot(song[songIndex]);
            songIndex++;
            if (songIndex >= song.Length) songIndex = 0;
        }));
    }

    /// <summary>
    /// The event asset outlives this object, so the listener is taken off it here.
    /// </summary>
    void OnDestroy()
    {
        playNote.UnregisterListener(noteListener);
    }

    /// <summary>
    /// Wraps a plain delegate so it can subscribe as an event listener.
    /// </summary>
    class MethodEvent : IGameEventListener
    {
        readonly Action method;

        public MethodEvent(Action method)
        {
            this.method = method;
        }

        public void OnEventRaised() => method();
    }
}
