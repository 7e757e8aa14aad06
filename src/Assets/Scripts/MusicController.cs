/*
 * Keeps one object alive across scene loads that sends named songs to the shared Introloop player
 * and named jingles to their own AudioSource. Songs and jingles run on separate paths. PlaySong
 * picks the matching IntroloopAudio and crossfades if an earlier song was started and not stopped;
 * StopSong fades out and clears that state. PlayJingle cuts off whatever jingle is sounding before
 * playing the new one.
 */
using UnityEngine;
using E7.Introloop;


public class MusicController : MonoBehaviour {

    [Header("AudioSources")]
    public AudioSource SongSource;
    public AudioSource JingleSource;

    [Header("Songs")]
    public IntroloopAudio MainTheme;
    public IntroloopAudio MenuTheme;
    public IntroloopAudio RegularBattleTheme;
    public IntroloopAudio BossBattle;
    public IntroloopAudio Prologue;

    [Header("Jingles")]
    public AudioClip MissionClear;
    public AudioClip MissionEnd;
    public AudioClip InsectCapture;
    public AudioClip NewHighScore;

    /// <summary>
    /// Set by PlaySong and cleared by StopSong; it reflects only calls made through this class and
    /// decides between a fade and an immediate start.
    /// </summary>
    private bool isPlayingSong = false;

    [Header("Misc")]
    public float fadeTime = 0.25f;

    // Use this for initialization
    void Start () {
        // Keeps this object, and so the music control, from being destroyed when a new scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }

    public void StopSong()
    {
        IntroloopPlayer.Instance.StopFade(fadeTime);
        isPlayingSong = false;
    }

    public void PlaySong(Song song)
    {
        switch (song)
        {
            case Song.BossBattle:
                // For example, PlaySong(MainTheme) then PlaySong(BossBattle) fades into the boss
                // track; after StopSong, the next call starts with Play instead.
                if (isPlayingSong)
                {
                    IntroloopPlayer.Instance.PlayFade(BossBattle);
                }
                else {
                    IntroloopPlayer.Instance.Play(BossBattle);
                }               
                break;
            case Song.MainTheme:
                if (isPlayingSong)
                {
                    IntroloopPlayer.Instance.PlayFade(MainTheme);
                }
                else
                {
                    IntroloopPlayer.Instance.Play(MainTheme);
                }
                break;
            case Song.MenuTheme:
                if (isPlayingSong)
                {
                    IntroloopPlayer.Instance.PlayFade(MenuTheme);
                }
                else
                {
                    IntroloopPlayer.Instance.Play(MenuTheme);
                }
                break;
            case Song.RegularBattleTheme:
                if (isPlayingSong)
                {
                    IntroloopPlayer.Instance.PlayFade(RegularBattleTheme);
                }
                else
                {
                    IntroloopPlayer.Instance.Play(RegularBattleTheme);
                }
                break;
            case Song.Prologue:
                if (isPlayingSong)
                {
                    IntroloopPlayer.Instance.PlayFade(Prologue);
                }
                else
                {
                    IntroloopPlayer.Instance.Play(Prologue);
                }
                break;
        }
        // Set even when the value matches no case, so the next call will fade.
        isPlayingSong = true;
    }

    void CrossfadeSong(IntroloopAudio audio)
    {
        // Always fades, without reading or updating isPlayingSong.
        IntroloopPlayer.Instance.PlayFade(audio);
    }

    public void StopJingle()
    {
        JingleSource.Stop();
    }

    public void PlayJingle(Jingle jingle)
    {
        switch (jingle)
        {
            case Jingle.InsectCapture:
                // PlayOneShot layers sounds, so stopping first keeps jingles from overlapping.
                JingleSource.Stop();
                JingleSource.PlayOneShot(InsectCapture);
                break;
            case Jingle.MissionClear:
                JingleSource.Stop();
                JingleSource.PlayOneShot(MissionClear);
                break;
            case Jingle.MissionEnd:
                JingleSource.Stop();
                JingleSource.PlayOneShot(MissionEnd);
                break;
            case Jingle.NewHighScore:
                JingleSource.Stop();
                JingleSource.PlayOneShot(NewHighScore);
                break;
        }
    }
}
