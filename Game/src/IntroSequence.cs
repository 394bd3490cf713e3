using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroSequence : MonoBehaviour
{
    [SerializeField] private AudioClip IntroFX;
    [SerializeField] private AudioClip Intro;

    void Start()
    {
        // Riprodurre IntroFX
        AudioController.instance.PlayMusic(IntroFX, true, true);
        // Attendere il termine
        // Riprodurre quello successivo
        StartCoroutine(WaitForAudioClipToFinish());
    }

    private IEnumerator WaitForAudioClipToFinish()
    {
        // Intro is started one second before IntroFX's full length elapses; a 5 s clip waits 4 s.
        yield return new WaitForSeconds(IntroFX.length-1); // Attendi il termine di IntroFX
        AudioController.instance.PlayMusic(Intro, false, true); // Avvia Intro

    }

    // Update is called once per frame
    void Update()
    {
    }
}
