/*
 * Scripts one stage's dialogue as coroutines, each started through the inherited Novel call.
 * OnStart plays the opening lines, and the two click handlers each start their own sequence.
 * ClickMaken branches on selectedOptionIndex after each Options prompt. The first choice leads to
 * a game over. At the second prompt, the first answer ends with a screen shake and no progress.
 * Only the second answer hides maken, grants makenDef and clears the stage.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Stage11 : Stage {
    public GameObject maken;
    public Sprite girlKao;
    public Sprite yuushaKao;
    public Sprite waibanKao;
    public ItemDef makenDef;

    public override void OnStart() {
        Novel(Op());
    }

    private void OnEnable() {
        // Turns back on the object that ClickMaken hides before granting the item, so it shows
        // again whenever this component is enabled.
        maken.SetActive(true);
    }

    IEnumerator Op() {
        yield return Msg("这里是宝物库？", yuushaKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("进来马上就是这种地方……魔王是傻吗？", girlKao, NewNovelScreenMgr.FaceType.Left);
    }

    public void OnClickWaiban() {
        Novel(ClickWaiban());
    }

    IEnumerator ClickWaiban() {
        yield return Msg("这里是宝物库……只想要钱的勇者到了这里就会离开了吧。", waibanKao, NewNovelScreenMgr.FaceType.Right);
        yield return Msg("不过就算拿走也不会有商人会收购从魔王城拿回来的有来头的财宝吧。", waibanKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnClickMaken() {
        Novel(ClickMaken());
    }

    IEnumerator ClickMaken() {
        yield return Msg("那是魔剑帕帕斯，魔王为了儿子锻造的剑……", waibanKao, NewNovelScreenMgr.FaceType.Right);
        yield return Msg("在那位大人回来之前，守护这个是老夫的义务。", waibanKao, NewNovelScreenMgr.FaceType.Right);
        yield return Msg("要想拿走这把剑……先打败魔王骑士团团战飞龙吧。", waibanKao, NewNovelScreenMgr.FaceType.Right, false);
        // The branch below reads selectedOptionIndex after this yield and treats 0 as the first
        // label and any other value as the second.
        yield return Options(new[] { "战斗", "说服" });

        HideMsgPanel();
        if (selectedOptionIndex == 0) {
            yield return Msg("虽然不想对老人家动手，但这也是为了正义！！不好意思了我会赢的！！", yuushaKao, NewNovelScreenMgr.FaceType.Left);
            // The game over is given GameOverWaibanMakeru's coroutine to play, and yield break
            // stops this path so none of the persuasion lines run.
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.WAIBAN_MAKERU, GameOverWaibanMakeru());
            yield break;
        }
        else {
            yield return Msg("真是的，老糊涂了吧。", yuushaKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("什么？", waibanKao, NewNovelScreenMgr.FaceType.Right);
            yield return Msg("是我啊，我。", yuushaKao, NewNovelScreenMgr.FaceType.Left);
            yield return new WaitForSeconds(0.25f);
            yield return Msg("这、这声音难道是……魔王大人的儿子哈德拉少爷？", waibanKao, NewNovelScreenMgr.FaceType.Right, false);
            yield return Options(new[] { "是啊。", "哎？" });

            HideMsgPanel();
            if (selectedOptionIndex == 0) {
                // Shakes this object's RectTransform for 1 second with strength 30 and vibrato 10.
                // The tween is not yielded on, so the next message shows while it still shakes.
                DOTween.Sequence().Append(transform.GetComponent<RectTransform>().DOShakePosition(1, 30, 10)).Play();
                yield return Msg("你居然想骗老夫！！", waibanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("哈德拉是老夫最经常失败的一个部下！！", waibanKao, NewNovelScreenMgr.FaceType.Right);
                // This answer leaves the sword in place and the stage uncleared.
                yield break;
            }
            else {
                yield return Msg("哎？", yuushaKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("这反应……果然是凯茵大人呢……", waibanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("没想到居然能再见到您……飞龙我此生无悔了……", waibanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("没能从人类的手中保护您是我这一生唯一的悔恨。", waibanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("是么？啊，那什么，别在意。", yuushaKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("多么善解人意……", waibanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("您有资格拥有这把剑，请带着它去见魔王大人吧。", waibanKao, NewNovelScreenMgr.FaceType.Right);
                // The sword object is hidden before GetItem runs, and only OnEnable makes it
                // visible again.
                maken.SetActive(false);
                yield return new WaitForSeconds(0.25f);
                yield return GetItem(makenDef);
                yield return new WaitForSeconds(0.5f);
                yield return Msg("勇者，刚刚是真的么？", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("当然是随便胡说的了……", yuushaKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("有点心痛呢……", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("我也是啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left);
                // StageClear is called only here, which is reached only by picking the second
                // option at both prompts.
                stageScreenMgr.StageClear();
            }
        }
    }

    IEnumerator GameOverWaibanMakeru() {
        // Passes no portrait and FaceType.None, unlike every other line in this class.
        yield return Msg("勇者和飞龙进行了战斗，但是飞龙的剑术远远超过了勇者，勇者完全无计可施。", null, NewNovelScreenMgr.FaceType.None);
        yield return Msg("他就像是知道勇者所有的动作一样。", null, NewNovelScreenMgr.FaceType.None);
    }
}
