/*
 * Runs two puzzle scenes on one stage object: a missing-pudding mystery and a poisoned-slime
 * rescue. Click handlers start dialogue coroutines through Novel, hand out items with GetItem and
 * set integer flags. Update polls those flags every frame and unlocks the follow-up dialogue once
 * the three characters have been questioned. Drop handlers branch on what stageScreenMgr.UseItem
 * returns, and dropping the pudding on the detective clears the stage. OnEnable resets the slime
 * scene. Whether clicking a slime kills it or ends the game depends on its painted state, which is
 * kept by GameObject instance ID.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Stage2 : Stage {
    public ItemDef paintDef;
    public ItemDef gedokuDef;
    public ItemDef Purin;
    public ItemDef Tegami;

    public Sprite attackedSlimeSprite;
    public Sprite gedokuSlimeSprite;
    public Sprite normalSlimeSprite;
    public GameObject tegami;
    public GameObject netyan;
    public GameObject haha;
    public GameObject tantei;
    public Button gomibako;

    bool gotPaint = false;
    bool boughtDokukesi = false;
    int beatenSlimeNum = 0;
    int slimeNum = 0;
    public Sprite dokuSlimeKao;
    public Sprite bokuKao;
    public Sprite netyanKao;
    public Sprite hahaKao;
    public Sprite tanteiKao;
    /// <summary>
    /// Painted state keyed by GameObject instance ID. An ID is only ever set to true, so a missing
    /// key means unpainted. OnDropPaintAtPoisonSlime fills it and ClickPoisonSlime reads it, so
    /// both handlers must be wired to the same GameObject for a slime.
    /// </summary>
    Dictionary<int, bool> slimePainteds = new Dictionary<int, bool>();
    public Sprite[] slashes;
    public Sprite[] heals;

    /// <summary>
    /// Progress flags for the pudding mystery, each 0 or 1. OnStart zeroes them, the click
    /// coroutines set them to 1 after their dialogue has run, and Update reads them.
    /// </summary>
    private int prinflg = 0;
    private int tegamiflg = 0;
    private int netyanflg = 0;
    private int hahaflg = 0;
    private int tanteiflg = 0;
    private int kaiwaflg = 0;

    public Image seiken;
    public Image girl;
    public Sprite normalGirlSprite;
    public Sprite poisoneGirlSprite;

    bool healedGirl = false;
    bool showedSword = false;

    /// <summary>
    /// Zeroes the mystery flags and re-enables the trash-can button, the letter and the three
    /// characters, so a replay starts from scratch. Then it hands the opening line to Novel.
    /// </summary>
    public override void OnStart() {
        prinflg = 0;
        tegamiflg = 0;
        netyanflg = 0;
        hahaflg = 0;
        tanteiflg = 0;
        kaiwaflg = 0;

        gomibako.enabled=true;
        tegami.SetActive(true);
        netyan.SetActive(true);
        haha.SetActive(true);
        tantei.SetActive(true);

        Novel(Op());

    }

    IEnumerator Op() {
        yield return Msg("没有！没有！没有！！我的布丁没了！谁是犯人？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
    }


    /// <summary>
    /// Runs every frame. The first block re-activates the three characters on every frame once both
    /// the pudding cup and the letter have been found. The second block fires only when all three
    /// questioning flags are 1. It zeroes them first so the follow-up line starts once, and it sets
    /// kaiwaflg, which unlocks Drophahapurin. If all three characters are clicked again, the flags
    /// are set again and the line replays.
    /// </summary>
    public void Update() {
        if (prinflg==1&&tegamiflg==1) {
            netyan.SetActive(true);
            haha.SetActive(true);
            tantei.SetActive(true);
        }

        if (netyanflg == 1 && hahaflg == 1 && tanteiflg == 1) {
            netyanflg = 0;
           hahaflg = 0;
           tanteiflg = 0;
           kaiwaflg = 1;
            Novel(Onkaiwago());
        }

    }


    IEnumerator Onkaiwago() {
        yield return Msg("完全不知道谁是犯人……那就先把得到的道具给他们看看反应吧。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
    }

    public void OnClickGomibako() {
        Novel(ClickGomibako());
    }


    /// <summary>
    /// The button is disabled and prinflg is set only after the message and GetItem have been
    /// yielded. Until that dialogue has run, Update does not see the cup as found.
    /// </summary>
    IEnumerator ClickGomibako() {

        yield return Msg("扔着个布丁的容器。似乎是谁吃了……看起来还很新？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return GetItem(Purin);
        gomibako.enabled = false;
        prinflg = 1;
    }

    public void OnClickTegami() {
        Novel(ClickTegami());
    }

    IEnumerator ClickTegami() {
        yield return Msg("柯南，吃布丁吧……母亲留。这是母亲留给我的信息。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("这是布丁是属于我的证据。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return GetItem(Tegami);
        // Hides the letter so it can be picked up only once. tegamiflg and prinflg together drive
        // the first check in Update.
        tegami.SetActive(false);
        tegamiflg = 1;
    }

    public void OnClicknetyan() {
        Novel(Clicknetyan());
    }
    IEnumerator Clicknetyan() {
        yield return Msg("姐姐，你把我的布丁吃了？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("哈？又没证据瞎怀疑什么啊。怀疑的话给我看证据啊，证据。", netyanKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("……可疑的反应。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        netyanflg = 1;
    }

    public void OnClickhaha() {
        Novel(Clickhaha());
    }
    IEnumerator Clickhaha() {
        yield return Msg("妈妈，我的布丁没了。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("哎呀，那可不好。我明天再给你买吧，忍一忍。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("不要！我要抓住犯人交给警察！", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("哎呀，那可不好了。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
        hahaflg = 1;
    }

    public void OnClicktantei() {
        Novel(Clicktantei());
    }
    IEnumerator Clicktantei() {
        yield return Msg("您有困难么？", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("你、你是谁……", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("我闻到了事件的味道，就急忙赶来了。这就是侦探啊。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("不、不太妙的人……怎么办？", bokuKao, NewNovelScreenMgr.FaceType.Left, true);

        // selectedOptionIndex is read after Options returns. Index 0 (calling the police) ends the
        // run through BlackoutGameOver with the GameOverKeisatu text. Index 1 continues the talk
        // and is the only path that sets tanteiflg, so the player must decline to reach the
        // follow-up line in Update.
        yield return Options(new string[] { "给警察打电话", "不打" });
        HideMsgPanel();
        if (selectedOptionIndex == 0) {
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.SWORD_TATE, GameOverKeisatu());
            yield break;
        }
        if (selectedOptionIndex == 1) {
            yield return Msg("好像也无害，不管他吧。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("等一下，我来给你们点提示。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("在动画和漫画里虽然基本不怎么可疑的人都是犯人，但其实犯人通常都是最可疑的。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("那就是你了。", bokuKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("侦、侦探不是犯人！！这是说好了的！！", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            tanteiflg = 1;
            yield break;

        }
    }

    IEnumerator GameOverKeisatu() {
        yield return Msg("喂，有可疑人物进到我家里了。",bokuKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("我满马上赶过去。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("侦探被警察带走了。取证时", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("他说「因、因为是侦探，我觉得有点非法入侵也没事的」。", null, NewNovelScreenMgr.FaceType.None, true);
    }

    public void OnDrophahakami() {
        Novel(Drophahakami());
    }

    /// <summary>
    /// The order of checks decides the reply. The letter is tried first, and the pudding is tried
    /// only if that call returns false. Both calls pass false as the second argument.
    /// </summary>
    IEnumerator Drophahakami() {
        bool kami = stageScreenMgr.UseItem(Tegami.itemName, false);
        if (kami) {
            yield return Msg("啊，这个……是我写的。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

        bool purin = stageScreenMgr.UseItem(Purin.itemName, false);
        if (purin) {
            yield return Msg("哎呀，不能从垃圾箱捡东西啊。", hahaKao, NewNovelScreenMgr.FaceType.Right, true); 
            yield break;
        }
    }

    public void OnDrophahapurin() {
        Novel(Drophahapurin());
    }

    IEnumerator Drophahapurin() {
        // Does nothing until Update has set kaiwaflg, which happens only after all three
        // characters have been questioned.
        if (kaiwaflg == 0) {
            yield break;
        }
        // UseItem's second argument follows boughtDokukesi, which this class initialises to false.
        bool consume = boughtDokukesi;
        bool dokukesi = stageScreenMgr.UseItem(Purin.itemName, consume);
        if (!dokukesi) {
            yield break;
        }
        if (!boughtDokukesi) {
            yield return Msg("哎呀，不能从垃圾箱捡东西啊。", hahaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

    }

    public void OnDropnetyankami() {
        Novel(Dropnetyankami());
    }


    /// <summary>
    /// Uses the same letter-then-pudding order as Drophahakami; only the sister's replies differ.
    /// </summary>
    IEnumerator Dropnetyankami() {
        bool kami = stageScreenMgr.UseItem(Tegami.itemName, false);
        if (kami) {
            yield return Msg("这是什么……都说了不是我啊！！",netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

        bool purin = stageScreenMgr.UseItem(Purin.itemName, false);
        if (purin) {
            yield return Msg("哇，好脏……你特地从垃圾箱捡的？",netyanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
    }

    public void OnDroptanteikami() {
        Novel(Droptanteikami());
    }

    /// <summary>
    /// The pudding branch is the stage's win path: StageClear runs after the confession lines. No
    /// flag gates it, including kaiwaflg.
    /// </summary>
    IEnumerator Droptanteikami() {
        bool kami = stageScreenMgr.UseItem(Tegami.itemName, false);
        if (kami) {
            yield return Msg("哎，难、难道你在找吃了布丁的犯人？", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("……这、这点事不用这么大惊小怪吧。",tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }

        bool purin = stageScreenMgr.UseItem(Purin.itemName, false);
        if (purin) {
            yield return Msg("是啊……进来看到了感觉好像很好吃就吃掉了。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("这不是你引发的事件么！", bokuKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("侦探道了歉，并且发誓一定会赔偿布丁。但是母亲正常的报了警他被警察带走了。", null, NewNovelScreenMgr.FaceType.None, true);
            yield return Msg("之后，似乎是助手付了钱他被释放了。", null, NewNovelScreenMgr.FaceType.None, true);
            stageScreenMgr.StageClear();
            yield break;

        }
    }




    /// <summary>
    /// Resets the slime scene each time the stage object is enabled. Every child of the first child
    /// is activated, and each Image on them except one named TapArea goes back to full alpha, which
    /// undoes KillSlime's fade. Children named PoisonSlime get the unpainted sprite and are
    /// counted. For example, with three such children slimeNum is 3, and KillSlime's closing line
    /// plays on the third kill.
    /// </summary>
    void OnEnable() {
        slimeNum = 0;
        Transform slimeParent = transform.GetChild(0);
        for (int i = 0; i < slimeParent.childCount; i++) {
            Transform t = slimeParent.GetChild(i);
            t.gameObject.SetActive(true);
            Image img = t.GetComponent<Image>();
            if (img != null && img.name != "TapArea") {
                Globals.SetAlpha(img, 1);
            }
            if (t.name == "PoisonSlime") {
                slimeNum++;
                t.GetComponent<Image>().sprite = normalSlimeSprite;
            }
        }


        // The girl starts poisoned until DropAtGirl heals her. The sword image starts both
        // inactive and fully transparent.
        girl.sprite = poisoneGirlSprite;
        seiken.gameObject.SetActive(false);
        Globals.SetAlpha(seiken.GetComponent<Image>(),0);
        

        gotPaint = false;
        slimePainteds.Clear();
        beatenSlimeNum = 0;
        healedGirl = false;
        showedSword = false;
    }

    /// <summary>
    /// A slime whose ID maps to true is killed instead. Otherwise touching it is fatal. A green
    /// filter fades to 0.4 alpha over 0.25s while the stage's RectTransform shakes for 0.5s, then
    /// it fades out over 0.7s. The filter is hidden again before the message and the SLIME_POISON
    /// ending.
    /// </summary>
    IEnumerator ClickPoisonSlime(GameObject slime) {
        int id = slime.GetInstanceID();
        if (slimePainteds.ContainsKey(id) && slimePainteds[id]) {
            yield return KillSlime(slime);
            yield break;
        }
        App.instance.PlaySE(App.instance.poisonSE);
        Image filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
        filterImage.gameObject.SetActive(true);
        filterImage.color = new Color32(0, 128, 0, 255);
        Sequence seq = DOTween.Sequence();
        seq.Append(filterImage.DOFade(0.4f, 0.25f));
        seq.Join(transform.GetComponent<RectTransform>().DOShakePosition(0.5f, 20f, 10, 90, false, true));
        seq.Append(filterImage.DOFade(0, 0.7f));
        yield return Seq(seq);
        filterImage.gameObject.SetActive(false);
        yield return Msg("因为有毒直接碰会死。", dokuSlimeKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return stageScreenMgr.GoToEnd(Ends.EndType.SLIME_POISON, true);
        yield break;
    }

    public  void OnClickPoisonSlime(GameObject slime) {
        Novel(ClickPoisonSlime(slime));
    }

    /// <summary>
    /// beatenSlimeNum rises before the animation, so the count already includes this slime. When it
    /// equals slimeNum (for example 2 of 2), the extra line plays before the last slash.
    /// </summary>
    IEnumerator KillSlime(GameObject slime) {
        beatenSlimeNum++;
        if (beatenSlimeNum == slimeNum) {
            yield return Msg("用毒的人有解毒草是当然的……", bokuKao, NewNovelScreenMgr.FaceType.Right, true);
        }

        App.instance.PlaySE(App.instance.kendeKiruSE);
        Image image = slime.GetComponent<Image>();
        image.sprite = attackedSlimeSprite;
        // Each slime needs a child named Slash that carries an Image. If the child is missing,
        // Find returns null and the GetComponent call on it throws.
        Image slash = slime.transform.Find("Slash").GetComponent<Image>();
        slash.gameObject.SetActive(true);
        yield return Anim(slash, slashes, 0.02f);
        slash.gameObject.SetActive(false);

        // The slime is deactivated in a callback after the 0.5s fade. It stays visible while
        // fading and cannot be clicked afterwards.
        Sequence killSlimeSeq = DOTween.Sequence();
        killSlimeSeq.Append(image.DOFade(0, 0.5f));
        killSlimeSeq.AppendCallback(() => {
            slime.SetActive(false);
        });
        yield return Seq(killSlimeSeq);
    }

    IEnumerator ClickGedoku() {
        yield return GetItem(gedokuDef);
    }

    public void OnClickGedoku() {
        Novel(ClickGedoku());
    }

    IEnumerator ClickPaint() {
        yield return GetItem(paintDef);
        gotPaint = true;
    }

    public void OnClickPaint() {
        Novel(ClickPaint());
    }

    /// <summary>
    /// Runs directly, not through Novel. UseItem is called before the painted check, so a drop on
    /// an already painted slime still reaches UseItem but changes nothing else. Setting the ID to
    /// true is what turns the next click on this slime into a kill.
    /// </summary>
    public void OnDropPaintAtPoisonSlime(Image slime) {
        bool used = stageScreenMgr.UseItem(paintDef.itemName, false);
        if (!used) {
            return;
        }
        int id = slime.gameObject.GetInstanceID();
        if (slimePainteds.ContainsKey(id) && slimePainteds[id]) {
            return;
        }
        App.instance.PlaySE(App.instance.penkiSE);
        slime.sprite = gedokuSlimeSprite;
        slimePainteds[id] = true;
    }

    public void OnDropAtGirl() {
        Novel(DropAtGirl());
    }
    /// <summary>
    /// The sprite swap, the heal animation and healedGirl happen only when UseItem returns true for
    /// gedokuDef, called with true as its second argument. The girl needs a child named Heal that
    /// carries an Image for the animation.
    /// </summary>
    IEnumerator DropAtGirl() {
        bool used = stageScreenMgr.UseItem(gedokuDef.itemName, true);
        if (!used) {
            yield break;
        }
        App.instance.PlaySE(App.instance.kaifukuSE);
        girl.sprite = normalGirlSprite;
        Image heal = girl.transform.Find("Heal").GetComponent<Image>();
        heal.gameObject.SetActive(true);
        yield return Anim(heal, heals, 0.03f);
        heal.gameObject.SetActive(false);
        healedGirl = true;
    }
}
