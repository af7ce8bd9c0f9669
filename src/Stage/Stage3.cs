/*
 * Drives a murder-case scene. Clicking the victim or any of the three suspects plays dialogue, and
 * clicking the agoKao suspect also grants the agoDef item the first time. Dropping that item on
 * the samurai or the ninja only draws a line, while dropping it on that same suspect plays the
 * solution and calls StageClear. agoflg is the only state, and OnEnable clears it so the item can
 * be granted again after the stage is re-enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Stage3 : Stage {
    public ItemDef agoDef;
    public Sprite tanteiKao; 
    public Sprite zyosyuKao;
    public Sprite samuraiKao;
    public Sprite agoKao;
    public Sprite ninzyaKao;
    /// <summary>
    /// 0 until Clickago has granted agoDef, then 1. It is public, so code outside this class can
    /// change it too.
    /// </summary>
    public int agoflg = 0;

    private void OnEnable() {
        agoflg = 0;
    }

    public void OnClickhigaisha() {
        Novel(Clickhigaisha());
    }

    IEnumerator Clickhigaisha() {
        yield return Msg("胸口的伤……凶器似乎是尖锐的利器。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("被害人的名字是高利贷的远藤，嫌疑人有三名。", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("一个是武士，一个是忍者，另一个是满身债务的年轻人。", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
    }

    public void OnClicksamurai() {
        Novel(Clicksamurai());
    }
    IEnumerator Clicksamurai() {
        yield return Msg("没有我的剑斩不断之物。", samuraiKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("这家伙之后正常逮捕吧，因为违反铳刀法。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("这只是cosplay，拿的刀是塑料的没关系的。", zyosyuKao, NewNovelScreenMgr.FaceType.Left, true);

    }
    public void OnClickninsha() {
        Novel(Clickninsha());
    }
    IEnumerator Clickninsha() {
        yield return Msg("忍！忍！忍！忍！", ninzyaKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("这家伙只会说忍吗……", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
    }

    public void OnClickago() {
        Novel(Clickago());
    }
    IEnumerator Clickago() {
        yield return Msg("什、什么啊……！突然给我看这个！！",agoKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("这家伙下巴好尖啊。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("那个下巴……很可疑呢。", zyosyuKao, NewNovelScreenMgr.FaceType.Left, true);
        // The dialogue replays on every click, but this check keeps GetItem from running more than
        // once per enable. The flag is set only after GetItem has been yielded.
        if (agoflg == 0) {
            yield return GetItem(agoDef);
            agoflg = 1;
        }
    }

    public void OnDropsamurai() {
        Novel(Dropsamurai());
    }

    /// <summary>
    /// Each drop handler checks only agoDef; if UseItem returns false, the coroutine ends without a
    /// line.
    /// </summary>
    IEnumerator Dropsamurai() {
        bool ago = stageScreenMgr.UseItem(agoDef.itemName, false);
        if (ago) {
            yield return Msg("非常锋利呢。", samuraiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
    }
    public void OnDropninzya() {
        Novel(Dropninzya());
    }
    IEnumerator Dropninzya() {
        bool ago = stageScreenMgr.UseItem(agoDef.itemName, false);
        if (ago) {
            yield return Msg("忍！忍！忍！！", ninzyaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
    }
    public void OnDropago() {
        Novel(Dropago());
    }
    /// <summary>
    /// The only branch in this class that ends the stage: StageClear runs after the last line of
    /// the reveal.
    /// </summary>
    IEnumerator Dropago() {
        bool ago = stageScreenMgr.UseItem(agoDef.itemName, false);
        if (ago) {
            yield return Msg("你就是犯人呢。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("你有什么证据！", agoKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("而且被害人是被锋利的利器一击毙命的吧！我什么利器都没有啊！！", agoKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("凶器就是你的下巴。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("你说什么！？", agoKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("你用下巴刺中了死者的胸口之后抢了钱逃跑了。这就是这个事件的真相。",tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("怎么会这样……没想到会被发现……下巴是凶器完全不会有人想到……本以为是完美的犯罪……", agoKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("之后好像听说尖下巴的犯人，又是乘坐豪华客船，又是走钢筋，还玩柏青哥的传闻。", null, NewNovelScreenMgr.FaceType.None, true);
            stageScreenMgr.StageClear();
            yield break;
        }
    }

}
