/*
 * Scene scripts build timed dialogue and effect scripts from these helpers. The helpers show the
 * shared NewNovelScreenMgr screen and then hand the work to it. Novel runs a sequence of steps as
 * a coroutine and turns that screen off when the sequence ends. The two Blackout routines fade a
 * black filter to opaque, run a caller-supplied sequence and then tidy up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Stage : MonoBehaviour
{
    public StageScreenMgr stageScreenMgr;

    public virtual void OnStart() { }

    public virtual void OnView(int index) { }

    /// <summary>
    /// Fire-and-forget entry point for UI handlers. Any step sequence passed in ends with the novel
    /// screen turned off.
    /// </summary>
    protected void Novel(IEnumerator coroutine) {
        StartCoroutine(_Novel(coroutine));
    }

    /// <summary>
    /// Waits for the whole nested enumerator before turning the screen off. The screen stays
    /// visible for every step of the sequence.
    /// </summary>
    private IEnumerator _Novel(IEnumerator coroutine) {
        yield return coroutine;
        NewNovelScreenMgr.instance.gameObject.SetActive(false);
    }

    protected void MsgNovel(string msg, Sprite kao, NewNovelScreenMgr.FaceType faceType = NewNovelScreenMgr.FaceType.Right) {
        Novel(Msg(msg, kao, faceType));
    }

    /// <summary>
    /// Shows each string in msgs in order with the same face and side. Each message waits for the
    /// previous one to finish.
    /// </summary>
    protected void MsgNovel(Sprite kao, NewNovelScreenMgr.FaceType faceType = NewNovelScreenMgr.FaceType.Right, params string[] msgs) {
        Novel(_MsgNovel(faceType, kao, msgs));
    }

    private IEnumerator _MsgNovel(NewNovelScreenMgr.FaceType faceType, Sprite kao, string[] msgs) {
        foreach(var msg in msgs) {
            yield return Msg(msg, kao, faceType);
        }
    }

    /// <summary>
    /// Turns the screen on first so the message has a visible panel even when called outside Novel.
    /// </summary>
    protected IEnumerator Msg(string msg, Sprite kao = null, NewNovelScreenMgr.FaceType faceType = NewNovelScreenMgr.FaceType.Right, bool closeMsgPanel = true) {
        NewNovelScreenMgr.instance.gameObject.SetActive(true);
        yield return NewNovelScreenMgr.instance.Msg(msg, kao, faceType, closeMsgPanel);
    }

    /// <summary>
    /// Unlike Msg, this wraps the manager's routine in StartCoroutine and waits on the returned
    /// Coroutine.
    /// </summary>
    protected IEnumerator Seq(Sequence seq) {
        NewNovelScreenMgr.instance.gameObject.SetActive(true);
        yield return StartCoroutine(NewNovelScreenMgr.instance.Seq(seq));
    }

    protected IEnumerator Anim(Image image, Sprite[] sprites, float dur) {
        NewNovelScreenMgr.instance.gameObject.SetActive(true);
        yield return StartCoroutine(NewNovelScreenMgr.instance.Anim(image, sprites, dur));
    }
    
    protected IEnumerator Options(params string[] texts) {
        NewNovelScreenMgr.instance.gameObject.SetActive(true);
        yield return StartCoroutine(NewNovelScreenMgr.instance.Options(texts));
    }

    /// <summary>
    /// Only meaningful after an Options step has finished, since it reads whatever index the
    /// manager last stored.
    /// </summary>
    protected int selectedOptionIndex {
        get {
            return NewNovelScreenMgr.instance.selectedOptionIndex;
        }
    }

    protected void HideMsgPanel() {
        NewNovelScreenMgr.instance.msgPanel.SetActive(false);
    }

    protected IEnumerator GetItem(ItemDef itemDef) {
        NewNovelScreenMgr.instance.gameObject.SetActive(true);
        yield return NewNovelScreenMgr.instance.ShowGetItemPanel(itemDef);
    }

    /// <summary>
    /// Uses the stageScreenMgr parameter rather than the field. The order is fade out, then a new
    /// BGM, then the callback's steps, then the ending with false as GoToEnd's second argument.
    /// </summary>
    public IEnumerator BlackoutGameOver(StageScreenMgr stageScreenMgr, Ends.EndType endType, IEnumerator callback) {
        App.instance.StopBGM();

        var filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
        NewNovelScreenMgr.instance.HideMsgPanel();
        filterImage.gameObject.SetActive(true);
        // Resets alpha to 0 so the 2-second DOFade always starts from transparent. The total wait
        // is 2.5 seconds including the interval.
        filterImage.color = new Color32(0, 0, 0, 0);
        var seq = DOTween.Sequence();
        seq.Append(filterImage.DOFade(1.0f, 2.0f));
        seq.AppendInterval(0.5f);
        yield return NewNovelScreenMgr.instance.Seq(seq);

        App.instance.PlayBGM(App.instance.sabisiiMuraBGM);
        yield return callback;
        NewNovelScreenMgr.instance.HideMsgPanel();

        yield return stageScreenMgr.GoToEnd(endType, false);
    }

    /// <summary>
    /// Same fade as BlackoutGameOver, but no BGM is restarted and no ending is shown after the
    /// callback.
    /// </summary>
    public static IEnumerator BlackoutClear(StageScreenMgr stageScreenMgr, IEnumerator callback) {
        App.instance.StopBGM();

        var filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
        NewNovelScreenMgr.instance.HideMsgPanel();
        filterImage.gameObject.SetActive(true);
        filterImage.color = new Color32(0, 0, 0, 0);
        var seq = DOTween.Sequence();
        seq.Append(filterImage.DOFade(1.0f, 2.0f));
        seq.AppendInterval(0.5f);
        yield return NewNovelScreenMgr.instance.Seq(seq);

        yield return callback;

        NewNovelScreenMgr.instance.HideMsgPanel();
    }
}
