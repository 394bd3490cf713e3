/*
 * Plays music on one AudioSource and short effects on another: PlayMusic swaps and starts the
 * music clip, and each effect method fires its own serialized clip with PlayOneShot, so effects
 * overlap one another without stopping the music.
 */
using UnityEngine;

public class AudioController : Singleton<AudioController>
{
    [SerializeField] private AudioSource _musicSource;
    [SerializeField] private AudioSource _effectsSource;
    [SerializeField] private AudioClip _footstepClip;
    [SerializeField] private AudioClip _woundStartClip;
    [SerializeField] private AudioClip _woundStitchedClip;
    [SerializeField] private AudioClip _lockClip;
    [SerializeField] private AudioClip _grabClip;

    // playOnce: non in loop; restart: riparte anche se la stessa traccia è già in riproduzione
    public void PlayMusic(AudioClip clip, bool playOnce, bool restart)
    {
        // Only the assigned clip is compared, not whether it is still playing, so a play-once song
        // that has already ended is not played again unless restart is true.
        if (!restart && _musicSource.clip == clip)
            return;

        _musicSource.clip = clip;
        _musicSource.loop = !playOnce;
        _musicSource.Play();
    }

    public void PlayFootstep()
    {
        _effectsSource.PlayOneShot(_footstepClip);
    }

    public void PlayWoundStart()
    {
        _effectsSource.PlayOneShot(_woundStartClip);
    }

    public void PlayWoundStitched()
    {
        _effectsSource.PlayOneShot(_woundStitchedClip);
    }

    public void PlayLockSound()
    {
        _effectsSource.PlayOneShot(_lockClip);
    }

    public void PlayGrabSound()
    {
        _effectsSource.PlayOneShot(_grabClip);
    }
}
