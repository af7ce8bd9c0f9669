/*
 * Runs one stage's events and story scenes as a Stage subclass, with each public OnClick/OnDrop
 * handler passing a coroutine to Novel. OnEnable resets two progress flags and restores the
 * sprites, alpha and positions that the scenes change, so the stage can be replayed. The flags
 * connect the steps: clicking ken gives kenDef, and dropping it on takeru sets kenWatashita;
 * clicking nondakure gives sinjitsunoKagamiDef and sets kagamiOmoidashita. Dropping that item on
 * sontyou starts the battle, which ends in StageClear only if kenWatashita was set beforehand and
 * otherwise ends in the HITOJICHI game over.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Stage9 : Stage
{
    public GameObject ken;
    public GameObject orochiEvent;

    public RectTransform orochi;
    public RectTransform eventKushina;
    public RectTransform eventTakeru;

    public ItemDef kenDef;
    public ItemDef sinjitsunoKagamiDef;

    /// <summary>
    /// Set by DropTakeru after the item is handed over, and checked in DropSontyou to choose the
    /// clearing branch over the hostage game over; it also stops DropTakeru from running twice.
    /// </summary>
    bool kenWatashita;
    /// <summary>
    /// Once true, ClickNondakure only repeats hint dialogue, so sinjitsunoKagamiDef is granted only
    /// once per enable.
    /// </summary>
    bool kagamiOmoidashita;

    /// <summary>
    /// Null means nothing has been captured yet: the first OnEnable records each value, and later
    /// enables write it back, undoing the moves made by DropSontyou's tweens.
    /// </summary>
    float? originalOrochiY;
    float? originalEventKushinaY;
    float? originalEventTakeruX;

    public Sprite sontyouKao;
    public Sprite murabitoKao;
    public Sprite kushinaKao;
    public Sprite takeruKao;
    public Sprite nondakureKao;
    public Sprite orochiKao;
    public Sprite yuushaKao;

    public Sprite[] flashes;
    public Sprite[] slashes;

    public Image sontyou;

    public Sprite sontyouSprite;
    public Sprite orochiSprite;

    /// <summary>
    /// Resets the stage on every activation, because the battle changes state that would otherwise
    /// persist into a replay.
    /// </summary>
    void OnEnable()
    {
        kenWatashita = false;
        kagamiOmoidashita = false;

        // ClickKen hides the pickup when it is taken, so it has to be shown again here.
        ken.SetActive(true);
        orochiEvent.SetActive(false);

        if (originalOrochiY == null)
        {
            originalOrochiY = orochi.anchoredPosition.y;
        }
        else
        {
            // Only the tweened axis is restored: Y for orochi and eventKushina, X for eventTakeru;
            // the other axis keeps its current value.
            orochi.anchoredPosition = new Vector2(orochi.anchoredPosition.x, originalOrochiY.Value);
        }

        if (originalEventKushinaY == null)
        {
            originalEventKushinaY = eventKushina.anchoredPosition.y;
        }
        else
        {
            eventKushina.anchoredPosition = new Vector2(eventKushina.anchoredPosition.x, originalEventKushinaY.Value);
        }

        if (originalEventTakeruX == null)
        {
            originalEventTakeruX = eventTakeru.anchoredPosition.x;
        }
        else
        {
            eventTakeru.anchoredPosition = new Vector2(originalEventTakeruX.Value, eventTakeru.anchoredPosition.y);
        }

        // DropSontyou fades orochi's Image to alpha 0 on the clearing branch, so full opacity is
        // restored here.
        Globals.SetAlpha(orochi.GetComponent<Image>(), 1f);

        // DropSontyou swaps this image to orochiSprite at scale 0.9; this puts back the original
        // sprite, its native size and the 0.5 scale.
        sontyou.sprite = sontyouSprite;
        sontyou.SetNativeSize();
        sontyou.transform.localScale = new Vector3(0.5f, 0.5f);
    }

    public void OnClickMurabito1()
    {
        MsgNovel("这里是大蛇大人的村子……", murabitoKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnClickMurabito2()
    {
        MsgNovel("你是外地人吗？来的可真不是时候啊……", murabitoKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnClickMurabito3()
    {
        MsgNovel("虽然很伤心，但如果不将祭品献给大蛇大人的话，村子就要被毁灭……", murabitoKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnClickMurabito4()
    {
        MsgNovel("而且，这也不是坏事。如果为大蛇大人献上祭品，就能获得大丰收了。", murabitoKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnClickSontyou()
    {
        Novel(ClickSontyou());
    }

    private IEnumerator ClickSontyou()
    {
        // This Msg passes false, unlike the lines after it, and is followed by Options and
        // HideMsgPanel, the same pattern ClickTakeru uses before its choice.
        yield return Msg("你是勇者吗？来村子有什么事？", sontyouKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options("不要再献上祭品了");
        HideMsgPanel();
        yield return Msg("我也不是因为喜欢才当的勇者。", sontyouKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("如果这个偏远山村不献上祭品的话，就要被大蛇毁灭。", sontyouKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("就算离开这里，也只能横尸荒野……我们究竟该如何是好啊。", sontyouKao, NewNovelScreenMgr.FaceType.Right, true);
    }

    public void OnDropSontyou()
    {
        Novel(DropSontyou());
    }

    /// <summary>
    /// The battle scene runs only if UseItem succeeds for the mirror item; afterwards, kenWatashita
    /// decides between game over and stage clear.
    /// </summary>
    private IEnumerator DropSontyou()
    {
        bool use = stageScreenMgr.UseItem(sinjitsunoKagamiDef.itemName, true);
        if (!use)
        {
            yield break;
        }
        App.instance.PlaySE(App.instance.kaifukuSE);

        sontyou.sprite = orochiSprite;
        sontyou.SetNativeSize();
        sontyou.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        // Needs a child object named "Flash" under sontyou, and the chain fails if none exists; it
        // is shown only while Anim runs.
        Image flash = sontyou.transform.Find("Flash").GetComponent<Image>();
        flash.gameObject.SetActive(true);
        yield return Anim(flash, flashes, 0.04f);
        flash.gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);

        App.instance.PlayBGM(App.instance.sentouBGM);

        Image filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
        // The filter starts as transparent black, fades to opaque over 1s, turns on orochiEvent
        // while the screen is fully covered and fades back out, so the scene change is hidden.
        filterImage.color = new Color32(0, 0, 0, 0);
        filterImage.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence();
        seq.Append(filterImage.DOFade(1f, 1f));
        seq.AppendCallback(() =>
        {
            orochiEvent.SetActive(true);
        });
        seq.Append(filterImage.DOFade(0f, 1f));
        yield return Seq(seq);
        yield return new WaitForSeconds(0.2f);

        yield return Msg("哼哼哼……可恶的勇者，居然能看穿老子的真身。", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("既然如此，老子就没什么好顾忌的了！！我要把这座村子彻底毁灭！！", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("岂能让你得逞！！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return new WaitForSeconds(0.4f);

        App.instance.PlaySE(App.instance.kendeKiruSE);
        Image slash = orochi.transform.Find("Slash").GetComponent<Image>();
        slash.gameObject.SetActive(true);
        yield return Anim(slash, slashes, 0.02f);
        slash.gameObject.SetActive(false);
        seq = DOTween.Sequence();
        // DOTween shake: lasts 1s with strength 20, vibrato 10 and randomness 90, does not snap,
        // and fades out at the end.
        seq.Append(orochi.DOShakePosition(1f, 20f, 10, 90f, false, true));
        yield return Seq(seq);
        yield return new WaitForSeconds(0.5f);

        yield return Msg("呜！！好、好强……", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("但、但是……你杀死了我，这个村子就永远别想再有任何收获……", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("你说的是这个项链吗？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("呜哇！你、你是什么时候……既然如此，老子就！！", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return new WaitForSeconds(0.5f);

        // The first tween lowers orochi by 200 units relative to its current position; each branch
        // then decides how, or whether, it comes back.
        float orochiSabunY = 200f;
        seq = DOTween.Sequence();
        seq.Append(orochi.DOLocalMoveY(-orochiSabunY, 1f).SetRelative(true));
        // Without the handed-over item, orochi rises 200 while eventKushina rises 200 alongside it
        // (Join runs them together), so orochi's net shift is zero before the hostage game over.
        if (!kenWatashita)
        {
            seq.Append(orochi.DOLocalMoveY(orochiSabunY, 1f).SetRelative(true));
            seq.Join(eventKushina.DOLocalMoveY(orochiSabunY, 1f).SetRelative(true));

            yield return Seq(seq);

            yield return Msg("呀！！！！！", kushinaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("哈哈哈哈！想要这个女的活命，就给我把剑扔掉！", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("呜……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("反正这样下去村子也会毁灭，奇稻田也会被当做祭品吃掉……就随你的便吧？", murabitoKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("给老子闭嘴！！", takeruKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("呜……抱歉。", murabitoKao, NewNovelScreenMgr.FaceType.Right, true);
            // The game-over narration is handed over as its own coroutine, along with the end type
            // that identifies this ending.
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.HITOJICHI, GameOverHitojichi());
        }
        else
        {
            // On this branch, orochi stays 200 units lower until the tween further down moves it
            // back.
            yield return Seq(seq);

            filterImage.color = new Color32(255, 255, 255, 0);
            filterImage.gameObject.SetActive(true);
            filterImage.color = new Color32(255, 255, 255, 0);
            seq = DOTween.Sequence();
            seq.AppendInterval(0.25f);
            seq.AppendCallback(() =>
            {
                App.instance.PlaySE(App.instance.takeruKakuseiSE);
            });
            // With a 0.25s delay, then a 0.25s fade-in, a 0.1s hold and a 0.5s fade-out, the white
            // flash takes 1.1s in total, and the sound plays at the start of the fade-in.
            seq.Append(filterImage.DOFade(1f, 0.25f));
            seq.AppendInterval(0.1f);
            seq.Append(filterImage.DOFade(0f, 0.5f));
            yield return Seq(seq);
            yield return Msg("不要对姐姐出手！！", takeruKao, NewNovelScreenMgr.FaceType.Left, true);
            seq = DOTween.Sequence();
            // Moves eventTakeru to local X 0; InExpo starts slowly and speeds up sharply near the
            // end.
            seq.Append(eventTakeru.DOLocalMoveX(0, 0.75f).SetEase(Ease.InExpo));
            yield return Seq(seq);
            App.instance.PlaySE(App.instance.kendeKiruSE);
            // Each slash looks up the "Slash" child again and hides it once the animation
            // finishes, so it can be replayed by the next strike.
            slash = orochi.transform.Find("Slash").GetComponent<Image>();
            slash.gameObject.SetActive(true);
            yield return Anim(slash, slashes, 0.02f);
            slash.gameObject.SetActive(false);
            seq = DOTween.Sequence();
            seq.Append(orochi.DOShakePosition(1f, 20f, 10, 90f, false, true));
            yield return Seq(seq);
            yield return Msg("武尊的剑闪闪发光，在千钧一发之际将大蛇伸向奇稻田的触手弹飞！！", null, NewNovelScreenMgr.FaceType.None, true);
            seq = DOTween.Sequence();
            // Unlike the earlier relative moves, this is an absolute move to the Y value stored by
            // OnEnable.
            seq.Append(orochi.DOLocalMoveY(originalOrochiY.Value, 1f));
            yield return Seq(seq);
            yield return Msg("这、这个臭小鬼……", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return new WaitForSeconds(0.5f);
            yield return Msg("到此为止了！！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return new WaitForSeconds(0.3f);

            App.instance.PlaySE(App.instance.kendeKiruSE);
            slash = orochi.transform.Find("Slash").GetComponent<Image>();
            slash.gameObject.SetActive(true);
            yield return Anim(slash, slashes, 0.02f);
            slash.gameObject.SetActive(false);
            seq = DOTween.Sequence();
            // The final strike shakes with strength 30, compared with 20 for the earlier hits.
            seq.Append(orochi.DOShakePosition(1f, 30f, 10, 90f, false, true));
            yield return Seq(seq);
            yield return new WaitForSeconds(0.5f);

            yield return Msg("呜哇！！！！这、这就是人类的爱的力量吗……", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("仔细想想……根本没有人……爱过我呢……", orochiKao, NewNovelScreenMgr.FaceType.Right, true);
            seq = DOTween.Sequence();
            // Leaves orochi's alpha at 0; OnEnable resets it to 1.
            seq.Append(orochi.GetComponent<Image>().DOFade(0f, 1f));
            yield return Seq(seq);

            App.instance.StopBGM();
            App.instance.PlaySE(App.instance.taositaSE);

            yield return Msg("打到了大蛇！", null, NewNovelScreenMgr.FaceType.None, true);
            yield return new WaitForSeconds(0.6f);
            App.instance.PlayBGM(App.instance.kaiketuBGM);
            yield return new WaitForSeconds(0.5f);

            seq = DOTween.Sequence().JumpTwice(eventKushina);
            yield return Seq(seq);
            yield return Msg("非常感谢，勇者大人！！", kushinaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("不。如果武尊没有阻止大蛇的话，现在已经……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("正是如此！看来你还算懂事啊，勇者。全都是我的功劳啊，姐姐！", takeruKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("武尊……你可真是个傻孩子……呵呵。", kushinaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("啊，不过勇者大哥也干得不错了。", takeruKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("我就把这剑送给你当做礼物吧。", takeruKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("在我奋不顾身，一心只想保护姐姐的时候，这把剑突然就发光了。", takeruKao, NewNovelScreenMgr.FaceType.Right, true);

            // Reached only on the kenWatashita branch; the other branch ends through
            // BlackoutGameOver.
            stageScreenMgr.StageClear();
        }
    }

    /// <summary>
    /// Narration passed to BlackoutGameOver for the HITOJICHI ending.
    /// </summary>
    private IEnumerator GameOverHitojichi()
    {
        yield return Msg("奇稻田被大蛇当做人质，勇者手足无措，惨败于大蛇手下……", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("然后，大蛇再次支配了村子。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("在大蛇的真身被识破后，他更加肆无忌惮，在村子里飞扬跋扈，将村民们全部当做奴隶一般对待。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("然后，武尊也每晚都遭到大蛇的凌辱……", null, NewNovelScreenMgr.FaceType.None, true);
    }

    public void OnClickKen()
    {
        Novel(ClickKen());
    }

    private IEnumerator ClickKen()
    {
        // Hidden before the item is granted, so the pickup cannot be clicked again while GetItem
        // runs.
        ken.SetActive(false);
        yield return GetItem(kenDef);
    }

    public void OnClickTakeru()
    {
        Novel(ClickTakeru());
    }

    private IEnumerator ClickTakeru()
    {
        yield return Msg("姐姐！！我绝不会让你成为祭品！！", takeruKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("你是勇者吗！？如果是勇者的话，就拜托你打倒大蛇吧！", takeruKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options("是", "否");
        HideMsgPanel();

        // Index 0 is the first option; choosing the second option ends the coroutine without any
        // further effect.
        if (selectedOptionIndex == 0)
        {
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.TAKERU_YES, GameOverTakeruYes());
            yield break;
        }
    }

    /// <summary>
    /// Narration passed to BlackoutGameOver for the TAKERU_YES ending.
    /// </summary>
    private IEnumerator GameOverTakeruYes()
    {
        yield return Msg("勇者接受了武尊的请求，击退了前来索取祭品的大蛇……", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("但是，村子因此每年都颗粒无收……村民们迁怒于奇稻田，将她卖给了贵族做奴隶。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("在姐姐被带走时，拼死抵抗的武尊也被一同带走了……", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("但是，这也仅仅撑过了一时。最终村子还是毁灭了。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("据说村民们在最后全部都带着对勇者的怨恨之语含恨而终。", null, NewNovelScreenMgr.FaceType.None, true);
    }

    public void OnDropTakeru()
    {
        Novel(DropTakeru());
    }

    private IEnumerator DropTakeru()
    {
        // Blocks a second hand-over, so the item cannot be used on this target twice.
        if (kenWatashita)
        {
            yield break;
        }
        bool use = stageScreenMgr.UseItem(kenDef.itemName, true);
        if (!use)
        {
            yield break;
        }

        yield return Msg("这、这是什么？", takeruKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("如果想保护姐姐的话，你也来一起战斗，不要老是依靠别人。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("你这臭勇者……居然要求小孩子战斗。", takeruKao, NewNovelScreenMgr.FaceType.Right, true);

        // Set only after the three lines of dialogue finish, so the battle sees the flag only once
        // this scene has played through.
        kenWatashita = true;
    }

    public void OnClickKushina()
    {
        Novel(ClickKushina());
    }

    private IEnumerator ClickKushina()
    {
        yield return Msg("虽然有点害怕，但是为了大家……", kushinaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("但是，我唯一不放心的就是要留下我的弟弟武尊孤独一人了……", kushinaKao, NewNovelScreenMgr.FaceType.Right, true);
    }

    public void OnClickNondakure()
    {
        Novel(ClickNondakure());
    }

    private IEnumerator ClickNondakure()
    {
        // On later visits only the hint lines play, and the coroutine returns before the item
        // grant below.
        if (kagamiOmoidashita)
        {
            yield return Msg("什么？不想还给我？呜……拜托了，还给我吧……", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("对、对了，告诉你个好消息吧。居然在这个村子的某处，有一个吸收大地精华的项链。", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("只要毁掉那个，说不定这个村庄能恢复昔日的繁荣景象。", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

        yield return Msg("啊！！有了！终于找到了！", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("把之前你给我的镜子还你！！！这可是稀世珍宝啊！！", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("世界珍宝大全上有记载这面镜子！！据说能映照出化身为人类的怪物的真身！", nondakureKao, NewNovelScreenMgr.FaceType.Right, true);
        // This narration passes nondakureKao with FaceType.None, so whether the face appears
        // depends on how Msg handles None.
        yield return Msg("勇者想起了自己有真实之镜！！", nondakureKao, NewNovelScreenMgr.FaceType.None, true);
        yield return GetItem(sinjitsunoKagamiDef);

        // Set after GetItem finishes, so the grant path runs only on the first complete visit.
        kagamiOmoidashita = true;
    }
}
