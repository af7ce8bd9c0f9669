/*
 * Runs the stage screen: StartStage resets the filters, panels and held items and shows only the
 * chosen stage, which then gets OnStart. Clearing saves progress and shows the clear panel, whose
 * tap starts the next stage; GoToEnd records an end, waits for a tap on the end panel and restarts
 * the same stage. UseItem is how stages ask whether a held item is being dragged onto them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageScreenMgr : MonoBehaviour
{
    public Stage[] stages;
    public GameObject hideInNovel;
    public GameObject alphaFilter;
    public GameObject topLevelFilter;
    public GameObject clearPanel;
    public GameObject endPanel;
    public Text endLabel;
    public GameObject newOpPanelRoot;
    public bool clickNewOpPanel;

    int stageNumber;
    bool clickEndPanel;

    public void StartStage(int number) {
        stageNumber = number;
        foreach (var stage in stages) {
            stage.gameObject.SetActive(false);
        }
        alphaFilter.SetActive(false);
        topLevelFilter.SetActive(false);
        clearPanel.SetActive(false);
        endPanel.SetActive(false);
        newOpPanelRoot.SetActive(false);
        // Held items from an earlier play are destroyed, so every start begins with none.
        for (var i = hideInNovel.transform.childCount - 1; i >= 0; i--) {
            Destroy(hideInNovel.transform.GetChild(i).gameObject);
        }
        hideInNovel.SetActive(true);
        NewNovelScreenMgr.instance.gameObject.SetActive(false);
        App.instance.PlayBGM(App.instance.hanyouBGM);
        var current = stages[number - 1];
        current.gameObject.SetActive(true);
        current.OnStart();
    }

    /// <summary>
    /// True only for an item of that name that is being dragged right now; with consume it is also
    /// destroyed.
    /// </summary>
    public bool UseItem(string itemName, bool consume = false) {
        for (var i = 0; i < hideInNovel.transform.childCount; i++) {
            var item = hideInNovel.transform.GetChild(i).gameObject;
            if (item.name == itemName && item.GetComponent<Draggable>().isDragging) {
                if (consume) {
                    Destroy(item);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The saved number only grows: clearing stage 3 after stage 5 keeps 5.
    /// </summary>
    public void StageClear() {
        if (App.clearedStageNumber < stageNumber) {
            App.instance.SaveClearedStage(stageNumber);
        }
        clearPanel.SetActive(true);
    }

    public void OnClickClearPanel() {
        StartStage(stageNumber + 1);
    }

    public IEnumerator GoToEnd(Ends.EndType endType, bool blackout) {
        if (blackout) {
            // The filter is set to transparent black and faded to opaque over one second; it stays
            // up until StartStage turns it off.
            var filterImage = alphaFilter.GetComponent<Image>();
            filterImage.color = new Color32(0, 0, 0, 0);
            alphaFilter.SetActive(true);
            yield return NewNovelScreenMgr.instance.Seq(DOTween.Sequence().Append(filterImage.DOFade(1f, 1f)));
        }
        App.instance.SaveEnd(endType, true);
        NewNovelScreenMgr.instance.HideMsgPanel();
        endLabel.text = endType.ToString();
        endPanel.SetActive(true);
        clickEndPanel = false;
        yield return new WaitUntil(() => clickEndPanel);
        StartStage(stageNumber);
    }

    public void OnClickEndPanel() {
        clickEndPanel = true;
    }

    public void SetEnabledTopLevelFilter(bool enabled) {
        topLevelFilter.SetActive(enabled);
    }

    public void ChangeView(int index) {
        // stageNumber is 1-based, hence the minus one.
        stages[stageNumber - 1].OnView(index);
    }

    public void OnClickNewOpPanel() {
        clickNewOpPanel = true;
        newOpPanelRoot.SetActive(false);
    }
}
