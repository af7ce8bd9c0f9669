/*
 * Runs a missing-game scene. OnEnable restores the scene objects and OnStart plays the opening
 * line. Each click handler runs a short dialogue through Novel, sometimes hiding an object or
 * handing out the pudding item. The sister's question offers two choices, one of which leads to
 * the NISE_SEIKEN ending. Dropping the pudding on her removes her, and clicking the game clears
 * the stage at once. No flags are kept, so progress shows only in which objects are active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Stage4 : Stage {

    public GameObject MaeReizouko;
    public GameObject AtoReizouko;
    public GameObject Purin;
    public GameObject Netyan;
    public GameObject Tantei;

    public Sprite tanteiKao;
    public Sprite zyosyuKao;
    public Sprite bokuKao;
    public Sprite tomodatiKao;
    public Sprite hahaKao;
    public Sprite netyanKao;
    public ItemDef PurinDef;
    /// <summary>
    /// Shows the closed fridge, hides the open one and brings back the sister, the pudding and the
    /// detective. This undoes what the click and drop handlers hide.
    /// </summary>
    private void OnEnable() {
        MaeReizouko.SetActive(true);
        AtoReizouko.SetActive(false);
        Netyan.SetActive(true);
        Purin.SetActive(true);
        Tantei.SetActive(true);
    }

    public override void OnStart() {
        Novel(Op());
    }
    IEnumerator Op() {
        yield return Msg("没有！！没有！！我的游戏没了！！到底是谁拿走了我的游戏……", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
    }

    public void OnClickPurin() {
        Novel(ClickPurin());
    }

    IEnumerator ClickPurin() {
        yield return Msg("啊，点心布丁！！说起来之前我好像吃了姐姐的布丁吧？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("难道是怨恨那件事才把我的游戏机藏起来了？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return GetItem(PurinDef);
        // Hiding the pudding object after GetItem keeps it from being picked up twice.
        Purin.SetActive(false);

    }

    public void OnClickReizouko() {
        Novel(ClickReizouko());
    }

    IEnumerator ClickReizouko() {
        // The fridge swap happens before the dialogue, so the open fridge is on screen while the
        // lines play. Nothing swaps it back until OnEnable runs.
        MaeReizouko.SetActive(false);
        AtoReizouko.SetActive(true);
        yield return Msg("呜、呜哇！！有什么出来了！？",bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("是我啊，我来玩了。打棒球吧。", tomodatiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("好可怕……", bokuKao, NewNovelScreenMgr.FaceType.Left, true);


    }

    public void OnClickhaha() {
        Novel(Clickhaha());
    }

    IEnumerator Clickhaha() {
        yield return Msg("妈妈！是不是你把我的游戏机藏起来了！？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("没有啊？对了你守时了吗？", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("守、守时了啊……", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("好孩子。下次圣诞节给你买本天堂出的SWITCH啊。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("嗯……游戏我要寨尔达和鸟贼娘。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("好好。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);


    }

    public void OnClicknetyan() {
        Novel(Clicknetyan());
    }

    IEnumerator Clicknetyan() {
        yield return Msg("姐姐！！你把我的游戏机藏起来了吧！！", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("哈！？为什么我要藏你的游戏机啊！！", netyanKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("……这里要好好审问，问出姐姐的罪行。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        // Index 0 plays an argument and returns, so the sister stays clickable and the choice can
        // be made again. Index 1 makes the confession and goes to the NISE_SEIKEN ending.
        yield return Options(new string[] { "你明显拿了的样子", "因为布丁的怨恨" });
        HideMsgPanel();
        if (selectedOptionIndex == 0) {
            yield return Msg("你明显拿了的样子。",bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("你……这就太过分了。",netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("好了，反省了的话就交出游戏机！",bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("没藏啊！你说我藏了倒是拿出证据来啊！",netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

        if (selectedOptionIndex == 1) {
            yield return Msg("那是因为之前我吃了姐姐的布丁，食物的怨念真可怕呢。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("原来是你啊！？", netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("……糟了，我忘了那时候糊弄过去了。",bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("我会让你好好赔偿的……", netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("那之后的一生我的布丁都被姐姐夺走了。", null, NewNovelScreenMgr.FaceType.None, true);
            yield return stageScreenMgr.GoToEnd(Ends.EndType.NISE_SEIKEN, true);
        }

       
    }

    public void OnClicktantei() {
        Novel(Clicktantei());
    }

    IEnumerator Clicktantei() {
        yield return Msg("呜哇，又是你……", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("给你提示，这次的犯人不是我！！", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("啊，你又在这种地方。回去了啊。", zyosyuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("啊，助手。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        // The detective is hidden only after the last line, so he stays visible during his
        // dialogue and cannot be clicked again afterwards.
        Tantei.SetActive(false);
    }

    public void OnDropnetyan() {
        Novel(Dropnetyan());
    }

    /// <summary>
    /// Only the pudding item is checked. When UseItem returns true, the sister takes it and her
    /// object is hidden.
    /// </summary>
    IEnumerator Dropnetyan() {
        bool netyan = stageScreenMgr.UseItem(PurinDef.itemName, false);
        if (netyan) {
            yield return Msg("这是什么？这是你的份吧。", netyanKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("给你了。",bokuKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("真的么！谢谢！我去拿勺子！", netyanKao, NewNovelScreenMgr.FaceType.Left, true);
            Netyan.SetActive(false);
            yield break;
        }
    }

    public void OnClickgame() {
        Novel(Clickgame());
    }

    /// <summary>
    /// Clears the stage with no dialogue and no item check, so clicking the game is enough to
    /// finish.
    /// </summary>
    IEnumerator Clickgame() {
        stageScreenMgr.StageClear();
        yield break;

    }
    

}
