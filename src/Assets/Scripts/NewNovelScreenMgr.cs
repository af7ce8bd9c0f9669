/*
 * Drives the story screen through coroutines that stages yield on: Msg shows a line with an
 * optional face, Options waits for a choice, and ShowGetItemPanel announces an item and adds a
 * draggable object for it under the stage screen's hideInNovel. Each wait clears its tapped or
 * chose flag first, so only an OnClickNovel or OnClickOption that comes after the wait has begun
 * ends it. OnEnable hides all three panels each time the screen is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewNovelScreenMgr : MonoBehaviour
{
    public static NewNovelScreenMgr instance;

    public enum FaceType
    {
        Left,
        Right,
        None,
    }

    public StageScreenMgr stageScreenMgr;
    public GameObject msgPanel;
    public Text msgText;
    public Image leftFace;
    public Image rightFace;
    public GameObject optionPanel;
    public Text[] optionLabels;
    public GameObject getItemPanel;
    public Text getItemText;

    public int selectedOptionIndex;
    bool tapped;
    bool chose;

    void Awake() {
        instance = this;
    }

    void OnEnable() {
        msgPanel.SetActive(false);
        optionPanel.SetActive(false);
        getItemPanel.SetActive(false);
    }

    /// <summary>
    /// With closeMsgPanel false it returns at once and leaves the panel up, until the next Msg
    /// replaces the text or HideMsgPanel closes it.
    /// </summary>
    public IEnumerator Msg(string msg, Sprite kao, FaceType faceType, bool closeMsgPanel) {
        msgText.text = msg;
        leftFace.sprite = kao;
        leftFace.gameObject.SetActive(kao != null && faceType == FaceType.Left);
        rightFace.sprite = kao;
        rightFace.gameObject.SetActive(kao != null && faceType == FaceType.Right);
        msgPanel.SetActive(true);
        if (!closeMsgPanel) {
            yield break;
        }
        tapped = false;
        yield return new WaitUntil(() => tapped);
        HideMsgPanel();
    }

    public IEnumerator Options(string[] texts) {
        for (var i = 0; i < optionLabels.Length; i++) {
            // Labels past the given texts are hidden and blanked; texts beyond the label count are
            // dropped.
            optionLabels[i].gameObject.SetActive(i < texts.Length);
            optionLabels[i].text = i < texts.Length ? texts[i] : "";
        }
        optionPanel.SetActive(true);
        chose = false;
        yield return new WaitUntil(() => chose);
        optionPanel.SetActive(false);
    }

    public IEnumerator Seq(Sequence seq) {
        seq.Play();
        yield return seq.WaitForCompletion();
    }

    /// <summary>
    /// Shows each sprite for dur seconds, so three sprites at 0.2 take 0.6 s; the last one stays
    /// shown.
    /// </summary>
    public IEnumerator Anim(Image image, Sprite[] sprites, float dur) {
        foreach (var sprite in sprites) {
            image.sprite = sprite;
            yield return new WaitForSeconds(dur);
        }
    }

    public IEnumerator ShowGetItemPanel(ItemDef itemDef) {
        App.instance.PlaySE(App.instance.itemGetSE);
        getItemText.text = itemDef.itemName;
        getItemPanel.SetActive(true);
        var item = new GameObject(itemDef.itemName);
        item.AddComponent<Image>();
        item.AddComponent<Draggable>();
        item.transform.SetParent(stageScreenMgr.hideInNovel.transform);
        tapped = false;
        yield return new WaitUntil(() => tapped);
        getItemPanel.SetActive(false);
    }

    public void HideMsgPanel() {
        msgPanel.SetActive(false);
    }

    public void OnClickNovel() {
        tapped = true;
    }

    public void OnClickOption(int index) {
        selectedOptionIndex = index;
        chose = true;
    }
}
