/*
 * Holds the game's sound clips and two audio sources, one for music and one for effects, and keeps
 * the cleared stage number and the ends seen in PlayerPrefs. Awake publishes the object as
 * instance and reads the saved stage, so other scripts can reach it through App.instance only
 * after it has woken.
 */
using UnityEngine;

public class App : MonoBehaviour
{
    public static App instance;
    public static int clearedStageNumber;

    public AudioClip sabisiiMuraBGM;
    public AudioClip kaiketuBGM;
    public AudioClip sentouBGM;
    public AudioClip hanyouBGM;

    public AudioClip kendeKiruSE;
    public AudioClip naguruSE;
    public AudioClip poisonSE;
    public AudioClip penkiSE;
    public AudioClip kaifukuSE;
    public AudioClip seisuiSE;
    public AudioClip bodyblowSE;
    public AudioClip okorareruSE;
    public AudioClip takeruKakuseiSE;
    public AudioClip taositaSE;
    public AudioClip maouKoeSE;
    public AudioClip lastKenSE;
    public AudioClip lastKen2SE;
    public AudioClip chantSE;
    public AudioClip kigaeSE;
    public AudioClip manukeSE;
    public AudioClip itemGetSE;
    public AudioClip posiBtnSE;

    public bool showDebugMenu;
    public Ends ends = new Ends();

    AudioSource bgmSource;
    AudioSource seSource;

    void Awake() {
        instance = this;
        clearedStageNumber = PlayerPrefs.GetInt("ClearedStage", 0);
        bgmSource = gameObject.AddComponent<AudioSource>();
        seSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Asking for the clip that is already playing does nothing, so the music does not restart; any
    /// other clip replaces it.
    /// </summary>
    public void PlayBGM(AudioClip clip) {
        if (bgmSource.clip == clip && bgmSource.isPlaying) {
            return;
        }
        bgmSource.clip = clip;
        bgmSource.Play();
    }

    public void StopBGM() {
        bgmSource.Stop();
    }

    public void PlaySE(AudioClip clip) {
        seSource.PlayOneShot(clip);
    }

    public void SaveClearedStage(int stageNumber) {
        clearedStageNumber = stageNumber;
        PlayerPrefs.SetInt("ClearedStage", stageNumber);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each end has its own key, "End" plus the enum name, e.g. EndNORMAL; Ends.AllowNewOp reads
    /// the same keys.
    /// </summary>
    public void SaveEnd(Ends.EndType endType, bool seen) {
        PlayerPrefs.SetInt("End" + endType, seen ? 1 : 0);
        PlayerPrefs.Save();
    }
}
