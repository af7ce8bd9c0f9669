/*
 * Runs a small puzzle stage built on Stage's dialogue helpers, driven by UI click and drop
 * handlers. Clicking the stain gives the coin item, and dropping it on the stain reveals three
 * suspects. The first OnView after that plays their introduction. Each suspect must be clicked
 * before a coin dropped on them counts, and each drop leads to an ending or to stage clear.
 * OnEnable restores objects and flags so the stage can be replayed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class Stage1 : Stage
{
    public GameObject kuroshimi;
    public GameObject hannnin;
    public GameObject ika;
    public GameObject panthu;
    public ItemDef coinDef;

    public Sprite normalSlimeSprite;
    public Sprite attackedSlimeSprite;

    // 顔選択
    public Sprite tanteiKao;
    public Sprite zyosyuKao;
    public Sprite hannninKao;
    public Sprite ikaKao;
    public Sprite panthuKao;
    public Sprite higaishaKao;
    public Sprite slime1Kao;
    public Sprite slime2Kao;
    public Sprite bukiyaKao;
    public Sprite[] slashes;
    public Sprite Kaonashi;

    public RectTransform maouSlime;
    /// <summary>
    /// Captures the slime's scale from the first enable, because ClickMaouSlime scales it to
    /// Vector3.one and later enables must undo that.
    /// </summary>
    Vector3? originalMaouSlimeScale;

    bool dragSetumei = false;
    bool boughtDokukesi = false;
    bool shimimiseta = false;
    bool ikaflg = false;
    bool hanninflg = false;
    bool panthuflg = false;
    /// <summary>
    /// Acts as a run-once latch for the suspect introduction: 0 means not yet played, 1 means
    /// played.
    /// </summary>
    int flgview = 0;

    /// <summary>
    /// Restores the stage on every activation. boughtDokukesi is not among the reset fields, so its
    /// value carries over between activations.
    /// </summary>
    void OnEnable() {
        flgview = 0;
        shimimiseta = false;
        ikaflg = false;
        hanninflg = false;
        panthuflg = false;
        consumedCoin = 0;
        if(!originalMaouSlimeScale.HasValue) {
            originalMaouSlimeScale = maouSlime.localScale;
        } else {
            maouSlime.localScale = originalMaouSlimeScale.Value;
        }
        // Reactivates every direct child of the first child and makes it fully opaque. For
        // example, a slime faded to alpha 0 and deactivated by ClickSlime comes back visible.
        var child = transform.GetChild(0);
        for(var i = 0; i < child.childCount; i++) {
            var go = child.GetChild(i);
            go.gameObject.SetActive(true);
            var image = go.GetComponent<Image>();
            // TapArea keeps its own alpha, so an invisible tap target is not made opaque here.
            if(image != null && image.name != "TapArea") {
                Globals.SetAlpha(image, 1f);
            }
            // Slime children also get the normal sprite back and a hidden Slash overlay, undoing
            // what ClickSlime changed.
            if(go.name == "Slime") {
                go.GetComponent<Image>().sprite = normalSlimeSprite;
                go.transform.Find("Slash").gameObject.SetActive(false);
            }
        }
        dragSetumei = false;

        // The sword starts hidden at alpha 0 so the DOFade to 1 in DropAtMarchant fades it in from
        // nothing.
        sword.gameObject.SetActive(false);
        Globals.SetAlpha(sword, 0f);
        showedSword = false;
    }

    public override void OnStart() {
        Novel(Op());
    }
    private IEnumerator Op() {
        yield return Msg("这里就是犯罪现场么……损失呢？", tanteiKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("呃，几个贵重物品，还有内衣。", zyosyuKao);
        yield return Msg("原来如此……贵重物品有可能是障眼法，犯人真正的目的是内衣吧。嫌疑人呢？", tanteiKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("我找了几个走在附近的可疑人物还有被害人认识的人中看起来可能会偷内衣的家伙带来了。", zyosyuKao);
        yield return Msg("不愧是我的助手，接下来只要找出证据指认犯人之后，事件就解决了！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("是！", zyosyuKao);
    }

    public void OnClickShimi() {
        Novel(ClickShimi());
    }

    private IEnumerator ClickShimi() {
        yield return Msg("这个污渍是什么呢？", zyosyuKao);
        yield return Msg("嗯……看起来像是什么黑色液体的痕迹？", tanteiKao, NewNovelScreenMgr.FaceType.Left);
        yield return GetItem(coinDef);
        kuroshimi.gameObject.SetActive(false);
        // The drag hint appears only on the first item pickup per activation. ClickCoin and
        // ClickShimi share this flag.
        if(!dragSetumei) {
            yield return Msg("道具通过拖拽和拖放可以使用。", zyosyuKao);
            dragSetumei = true;
        }
    }

    private IEnumerator DropShimi() {
        // The item is consumed only when boughtDokukesi is true. While it is false, the coin stays
        // in the inventory and can be dropped again elsewhere.
        var consume = boughtDokukesi;
        var dokukesi = stageScreenMgr.UseItem(coinDef.itemName, consume);
        if(!dokukesi) {
            yield break;
        }
        // Only this branch activates the suspects. When boughtDokukesi is true, the flag is set
        // but ShimiCheck is not called.
        if(!boughtDokukesi) {
            yield return Msg("你有什么头绪么？　最近有没有留下过这样的污渍？", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("完全没有。明明昨天还没有呢。", higaishaKao);
            yield return Msg("原来如此，也就是说这是犯人留下的死亡信息么。", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("老师，死亡信息是被害人在死亡时留下的信息，放在这里意思不对。", zyosyuKao);
            yield return Msg("这、这种事我知道！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            shimimiseta = true;
            ShimiCheck();
            yield break;
        }
        shimimiseta = true;
    }

    public void OnDropShimi() {
        Novel(DropShimi());
    }

    /// <summary>
    /// Activates all three suspects at once, but only after the stain has been shown.
    /// </summary>
    void ShimiCheck() {
        if(shimimiseta) {
            hannnin.SetActive(true);
            ika.SetActive(true);
            panthu.SetActive(true);
        }
    }

    /// <summary>
    /// Steps run in a fixed order: hit sprite and sound, slash frames, slash hidden, a 0.5-second
    /// fade, then the slime is deactivated. OnEnable reverses each of these steps.
    /// </summary>
    private IEnumerator ClickSlime(GameObject slime) {
        var image = slime.GetComponent<Image>();
        image.sprite = attackedSlimeSprite;
        App.instance.PlaySE(App.instance.kendeKiruSE);
        var slash = slime.transform.Find("Slash").GetComponent<Image>();
        slash.gameObject.SetActive(true);
        yield return Anim(slash, slashes, 0.02f);
        slash.gameObject.SetActive(false);
        var seq = DOTween.Sequence();
        seq.Append(image.DOFade(0f, 0.5f));
        yield return Seq(seq);
        slime.SetActive(false);
    }

    public void OnClickSlime(GameObject slime) {
        Novel(ClickSlime(slime));
    }

    private IEnumerator ClickCoin(GameObject coin) {
        coin.gameObject.SetActive(false);
        yield return GetItem(coinDef);
        if(!dragSetumei) {
            yield return Msg("道具通过拖拽和拖放可以使用。", zyosyuKao);
            dragSetumei = true;
        }
    }

    public void OnClickCoin(GameObject coin) {
        Novel(ClickCoin(coin));
    }

    private IEnumerator ClickMaouSlime() {
        yield return Msg("你以为我只是普通的史莱姆么？", slime2Kao);
        yield return new WaitForSeconds(0.2f);
        // The scale tween is awaited, but the 1-second shake below is only started. It runs while
        // the next message is on screen.
        yield return Seq(DOTween.Sequence().Append(maouSlime.DOScale(Vector3.one, 0.5f)));
        App.instance.PlaySE(App.instance.naguruSE);
        GetComponent<RectTransform>().DOShakePosition(1.0f, strength: 30, vibrato: 10).Play();
        yield return Msg("蠢货，我的等级已经超过了魔王！", slime2Kao);
        yield return stageScreenMgr.GoToEnd(Ends.EndType.SLIME_TUYOI, true);
    }

    public void OnClickMaouSlime() {
        Novel(ClickMaouSlime());
    }

    // 武器屋主人
    public Image marchantCoin;

    /// <summary>
    /// Counts coins handed to the merchant since the last enable. Only the first coin triggers the
    /// sword.
    /// </summary>
    int consumedCoin = 0;

    public Image sword;
    bool showedSword = false;

    private IEnumerator ClickMarchant() {
        // Once the sword has been given, clicking the merchant does nothing.
        if(showedSword) {
            yield break;
        }
        yield return Msg("你拿钱来我就卖你圣剑。", bukiyaKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("什么？作为勇者打倒魔王需要？", bukiyaKao);
        yield return Msg("我管你呢。拿钱来啊，钱！", bukiyaKao, NewNovelScreenMgr.FaceType.Left);
    }

    public void OnClickMarchant() {
        Novel(ClickMarchant());
    }

    private IEnumerator DropAtMarchant() {
        // This always consumes the coin, unlike the drops on the stain and suspects.
        var used = stageScreenMgr.UseItem(coinDef.itemName, true);
        if(!used) {
            yield break;
        }
        consumedCoin += 1;
        Globals.SetAlpha(marchantCoin, 1f);

        // The coin image flashes to opaque, holds 0.25 seconds, then fades over 0.75 seconds. The
        // top-level filter is disabled only after the fade finishes.
        var seq = DOTween.Sequence();
        seq.AppendInterval(0.25f);
        seq.Append(marchantCoin.DOFade(0f, 0.75f));
        seq.AppendCallback(() => {
            stageScreenMgr.SetEnabledTopLevelFilter(false);
        });
        if(consumedCoin == 1) {
            // Set before the fade is awaited, so merchant clicks during the fade and dialogue are
            // already silent.
            showedSword = true;
            yield return Seq(seq);
            yield return Msg("嘿嘿，这就对了，喏给你这把剑。", bukiyaKao);
            seq = DOTween.Sequence();
            // The sword is activated through a callback so it appears at the start of its 1-second
            // fade-in.
            seq.AppendCallback(() => {
                sword.gameObject.SetActive(true);
            });
            seq.Append(sword.DOFade(1.0f, 1.0f));
            yield return Seq(seq);
            yield break;
        } else {
            yield return Seq(seq);
        }
    }

    public void OnDropAtMarchant() {
        Novel(DropAtMarchant());
    }

    private IEnumerator HanninToujou() {
        yield return Msg("这些家伙是嫌疑人么。所有人都可疑呢……", tanteiKao);
        yield return Msg("全员看起来好像都有什么别的罪状呢。", zyosyuKao);
        yield return Msg("但是真正的犯人只有一个！用证据指出犯人吧！", tanteiKao);
    }


    private IEnumerator Clickika() {
        yield return Msg("什么乌贼？", ikaKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("这张脸……有乌贼墨汁出来呢。现场留下的黑色污渍是这家伙留下的东西吧？", tanteiKao);
        yield return Msg("不是乌贼！才没有出乌贼墨！", ikaKao, NewNovelScreenMgr.FaceType.Left);
        ikaflg = true;
    }

    public void OnClickika() {
        Novel(Clickika());
    }

    private IEnumerator Clickhannin() {
        yield return Msg("突然什么事啊……把人带到这来。我哪里可疑了啊！真是麻烦！！", hannninKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("但是你怎么看都很可疑，为什么全身都是黑的啊？", tanteiKao);
        yield return Msg("这是天生的体质！真是的，没法呆！我回家了！！", hannninKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("现在离开会认为你就是犯人。", tanteiKao);
        yield return Msg("可恶！！为什么我会碰上这种事！不过是全身都是黑的而已啊！！", hannninKao, NewNovelScreenMgr.FaceType.Left);
        hanninflg = true;
    }

    public void OnClickhannin() {
        Novel(Clickhannin());
    }

    private IEnumerator Clickpanthu() {
        yield return Msg("头疼呢，到底有什么根据说我是内衣小偷……", panthuKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("嗯，那你头上的内裤是什么？", tanteiKao);
        yield return Msg("哎！？你在说什么？", panthuKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("现在不是戴着呢么。", tanteiKao);
        yield return Msg("这和被害人报告上提到的内裤是一样的！", zyosyuKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("啊哇哇", panthuKao);
        yield return Msg("这就可以判断这家伙是犯人！愚蠢的家伙！居然会把偷来的内裤戴在头上！", zyosyuKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("等一下，这是真凶的陷阱。", tanteiKao);
        yield return Msg("哎？", tanteiKao, NewNovelScreenMgr.FaceType.Left);
        yield return Msg("再傻也不会有犯人把偷来的内裤戴在头上。", tanteiKao);
        yield return Msg("这恐怕是真凶为了嫁祸给他趁他不注意给他戴上的。", tanteiKao);
        yield return Msg("原来如此！不愧是南柯侦探！", zyosyuKao, NewNovelScreenMgr.FaceType.Left);
        panthuflg = true;
    }

    public void OnClickpanthu() {
        Novel(Clickpanthu());
    }

    private IEnumerator Dropika() {
        // A drop counts only after this suspect's dialogue has been seen through Clickika.
        if(!ikaflg) {
            yield break;
        }
        var consume = boughtDokukesi;
        var dokukesi = stageScreenMgr.UseItem(coinDef.itemName, consume);
        if(!dokukesi) {
            yield break;
        }
        // If boughtDokukesi is true, the item is used but nothing else happens and the suspect
        // stays.
        if(!boughtDokukesi) {
            yield return Msg("你就是犯人！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("哎哎！？", ikaKao);
            yield return Msg("现场留下的毫无疑问是你的乌贼墨！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("怎么会！不是的乌贼！", ikaKao);
            yield return Msg("烦死了！南柯侦探说你是犯人你就是犯人！", zyosyuKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("南柯侦探说的不会有错。", tanteiKao);
            yield return Msg("就这样乌贼因为莫须有的罪名被警察带走了。", Kaonashi);
            // This accusation ends with SLIME_TUYOI, the same ending as ClickMaouSlime.
            yield return stageScreenMgr.GoToEnd(Ends.EndType.SLIME_TUYOI, true);
            yield break;
        }
    }

    public void OnDropika() {
        Novel(Dropika());
    }

    private IEnumerator Droppanthu() {
        if(!panthuflg) {
            yield break;
        }
        var consume = boughtDokukesi;
        var dokukesi = stageScreenMgr.UseItem(coinDef.itemName, consume);
        if(!dokukesi) {
            yield break;
        }
        if(!boughtDokukesi) {
            yield return Msg("犯人就是你！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("哎哎！？怎么会……", panthuKao);
            yield return Msg("因为你傻，所以被当做嫌疑人戴着内裤就被带来了！不会错！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("不是的！", panthuKao);
            yield return Msg("烦死了！南柯侦探说你是犯人你就是犯人！", zyosyuKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("就这样戴着内裤的男人因为莫须有的罪名被警察带走了。", Kaonashi);
            // Accusing this suspect leads to the SLIME_POISON ending.
            yield return stageScreenMgr.GoToEnd(Ends.EndType.SLIME_POISON, true);
            yield break;
        }
    }

    public void OnDroppanthu() {
        Novel(Droppanthu());
    }

    private IEnumerator Drophannin() {
        // Requires Clickhannin first. This is the only drop in this stage that reaches StageClear.
        if(!hanninflg) {
            yield break;
        }
        var consume = boughtDokukesi;
        var dokukesi = stageScreenMgr.UseItem(coinDef.itemName, consume);
        if(!dokukesi) {
            yield break;
        }
        if(!boughtDokukesi) {
            yield return Msg("你就是犯人！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("你说什么！？你有什么证据……", hannninKao);
            yield return Msg("留在现场的这个黑色污渍就是证据！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("你、你凭什么这么说！", hannninKao);
            yield return Msg("你全身都是黑的……是因为身上涂了黑色的涂料，但是有一部分掉了。", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("毫无疑问你是为了在晚上偷内衣，把全身涂成了黑色为了不被发现！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("你、你怎么知道……", hannninKao);
            yield return Msg("你以为我会不知道么！", tanteiKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("呜……那个漫画里的犯人总是黑的……我以为绝对不会被发现的……", hannninKao);
            stageScreenMgr.StageClear();
            yield break;
        }
    }

    public void OnDrophannin() {
        Novel(Drophannin());
    }

    public override void OnView(int index) {
        // Does nothing until the stain has been shown. After that, the introduction plays on the
        // first call only, and flgview returns to 0 only in OnEnable.
        if(!shimimiseta) {
            return;
        }
        else if(flgview == 0) {
            Novel(HanninToujou());
            flgview = 1;
        }
    }
}
