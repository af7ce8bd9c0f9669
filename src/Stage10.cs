/*
 * Runs a stage with two clickable characters, monban and onnnaKishi, plus a gate-like target
 * handled by OnClickMon. Talking to onnnaKishi either grants the onnnaKishidef item or ends the
 * game with the KEKKON ending. Dropping that item on monban spends it and opens a branching scene.
 * Only one of its three outcomes sets monbanTaoshita, and OnClickMon needs that flag before it
 * calls StageClear. OnEnable resets the flag and the visuals so that each time the stage is
 * entered it starts over.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Stage10 : Stage {
    public GameObject onnnaKishi;
    public RectTransform monban;
    public Sprite monbanKao;
    public Sprite girlKao;
    public Sprite yuushaKao;
    public Sprite[] slashSprites;
    public RectTransform slashRoot;
    public ItemDef onnnaKishidef;

    /// <summary>
    /// This is the only condition OnClickMon checks. Only the final branch of DropMonban sets it to
    /// true, and OnEnable sets it back to false.
    /// </summary>
    bool monbanTaoshita = false;

    /// <summary>
    /// Undoes what the scenes change. ClickOnnaKishi deactivates onnnaKishi, and DropMonban fades
    /// monban's image to alpha 0 and deactivates it. Without this, a replayed stage would start
    /// with both of them hidden.
    /// </summary>
    private void OnEnable() {
        onnnaKishi.SetActive(true);
        monban.gameObject.SetActive(true);
        Globals.SetAlpha(monban.GetComponent<Image>(), 1);
        monbanTaoshita = false;
    }

    public void OnClickMonban() {
        Novel(ClickMonban());
    }

    IEnumerator ClickMonban() {
        yield return Msg("这之前不会让你通过的。", monbanKao, NewNovelScreenMgr.FaceType.Right);
    }

    public void OnDropMonban() {
        Novel(DropMonban());
    }

    IEnumerator DropMonban() {
        // If UseItem returns false, the scene ends here before any option appears.
        bool use = stageScreenMgr.UseItem(onnnaKishidef.itemName);
        if (!use) {
            yield break;
        }
        // selectedOptionIndex is read once Options completes; index 0 is the first label in the
        // array.
        yield return Options(new[] { "让女骑士和门卫战斗", "让女骑士使用色诱" });
        // The fight branch ends without setting monbanTaoshita, so OnClickMon still does nothing
        // afterwards.
        if (selectedOptionIndex == 0) {
            yield return new WaitForSeconds(0.25f);
            yield return Msg("哼，啪叩啪叩锤！", monbanKao, NewNovelScreenMgr.FaceType.Right);
            App.instance.PlaySE(App.instance.naguruSE);
            yield return Seq(DOTween.Sequence().Append(transform.GetComponent<RectTransform>().DOShakePosition(1, 30, 10)));
            yield return Msg("呜！这家伙看起来傻子一样却很强！！", girlKao, NewNovelScreenMgr.FaceType.Left);
            yield return Msg("嘿嘿嘿，你知道如果输了会怎么样吧。", monbanKao, NewNovelScreenMgr.FaceType.Right);
            yield return Msg("肯定丧命么！？", girlKao, NewNovelScreenMgr.FaceType.Left);
        }
        else {
            yield return Msg("什么！？为什么我要做这种事！！", girlKao, NewNovelScreenMgr.FaceType.Left);
            // This uses the same pattern as ClickOnnaKishi: the message passes false just before
            // Options, and HideMsgPanel is called once a choice is made.
            yield return Msg("唔！勇者你给我记住了！等打败了魔王你要负责！", girlKao, NewNovelScreenMgr.FaceType.Left, false);
            yield return Options(new[] { "知道了。", "我跟公主约好了等打败了魔王要结婚。" });
            HideMsgPanel();
            if (selectedOptionIndex == 0) {
                yield return Msg("唔，如果是为了你们幸福的未来的话！", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("门卫来吧，随你怎么做！", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("那个……相比较之下我比较喜欢勇者呢。", monbanKao, NewNovelScreenMgr.FaceType.Right);
                yield return Msg("啊啊啊啊！！！我要跑了！！", yuushaKao, NewNovelScreenMgr.FaceType.Left);
            }
            else {
                yield return Msg("这样啊……没事别介意。", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("呜噢噢噢噢！！剩女骑士攻击！！", girlKao, NewNovelScreenMgr.FaceType.Left);
                yield return new WaitForSeconds(0.4f);
                var seq = DOTween.Sequence();
                // The two shakes are appended one after the other, 1.5 s and then 0.5 s. The
                // coroutine does not wait on this sequence, so the slash loops below run while
                // monban is shaking.
                seq.Append(monban.DOShakePosition(1.5f, 50, 10, 90, false, false)).Play();
                seq.Append(monban.DOShakePosition(0.5f, 50, 10, 90, false)).Play();
                // Four passes over slashRoot's children run first-to-last, then last-to-first,
                // then first-to-last, then last-to-first. Each pass starts a Slash without waiting
                // for it and staggers them by 0.04 s. For example, 5 children take 4 × 5 × 0.04 =
                // 0.8 s, so the slashes overlap.
                for (int i = 0; i < slashRoot.childCount; i++) {
                    var slash = slashRoot.GetChild(i).GetComponent<Image>();
                    StartCoroutine(Slash(slash));
                    yield return new WaitForSeconds(0.04f);
                }
                for (int i = slashRoot.childCount - 1; i >= 0; i--) {
                    var slash = slashRoot.GetChild(i).GetComponent<Image>();
                    StartCoroutine(Slash(slash));
                    yield return new WaitForSeconds(0.04f);
                }
                for (int i = 0; i < slashRoot.childCount; i++) {
                    var slash = slashRoot.GetChild(i).GetComponent<Image>();
                    StartCoroutine(Slash(slash));
                    yield return new WaitForSeconds(0.04f);
                }
                for (int i = slashRoot.childCount - 1; i >= 0; i--) {
                    var slash = slashRoot.GetChild(i).GetComponent<Image>();
                    StartCoroutine(Slash(slash));
                    yield return new WaitForSeconds(0.04f);
                }

                yield return new WaitForSeconds(1);
                yield return Msg("喔喔喔，被打败了……", monbanKao, NewNovelScreenMgr.FaceType.Right);
                seq = DOTween.Sequence();
                // AppendCallback deactivates monban only after the one-second fade reaches alpha
                // 0. Seq makes the scene wait for both steps.
                seq.Append(monban.GetComponent<Image>().DOFade(0, 1)).AppendCallback(() => monban.gameObject.SetActive(false));
                yield return Seq(seq);
                App.instance.StopBGM();
                App.instance.PlaySE(App.instance.taositaSE);
                yield return Msg("打败了门卫！", null, NewNovelScreenMgr.FaceType.None);
                yield return new WaitForSeconds(0.5f);
                App.instance.PlayBGM(App.instance.hanyouBGM);
                yield return Msg("女骑士好厉害呢。", yuushaKao, NewNovelScreenMgr.FaceType.Left);
                yield return Msg("哼，这点事小菜一碟。", girlKao, NewNovelScreenMgr.FaceType.Right);
                // The flag is set only after the whole defeat sequence has finished, which is what
                // unlocks OnClickMon.
                monbanTaoshita = true;
            }
        }
    }

    /// <summary>
    /// Shows one slash image, plays the cut sound, runs slashSprites through Anim with 0.02, and
    /// then hides the image again so it can be reused by a later pass.
    /// </summary>
    IEnumerator Slash(Image slash) {
        slash.gameObject.SetActive(true);
        App.instance.PlaySE(App.instance.kendeKiruSE);
        yield return Anim(slash, slashSprites, 0.02f);
        slash.gameObject.SetActive(false);
    }

    public void OnClickOnnaKishi() {
        Novel(ClickOnnaKishi());
    }

    IEnumerator ClickOnnaKishi() {
        yield return Msg("勇者！你终于也到了这里啊。", girlKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options(new[] { "你怎么在这里？", "请和我结婚。" });
        HideMsgPanel();
        // Option 0 leads to the item. Option 1 ends the game through BlackoutGameOver, and the
        // yield break that follows skips GetItem.
        if (selectedOptionIndex == 0) {
            yield return Msg("我的目的也是讨伐魔物！勇者，和我联手吧！！", girlKao, NewNovelScreenMgr.FaceType.Right);
        }
        else {
            yield return Msg("什、什么？", girlKao, NewNovelScreenMgr.FaceType.Right);
            yield return Msg("没、没想到勇者居然喜欢的是我……", girlKao, NewNovelScreenMgr.FaceType.Right);
            yield return Msg("恕我礼数不周，还请多指教。", girlKao, NewNovelScreenMgr.FaceType.Right);
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.KEKKON, GameOverKekkon());
            yield break;
        }

        // Hiding the character before GetItem removes its click target, so the item can be taken
        // only once per enable.
        onnnaKishi.SetActive(false);
        yield return GetItem(onnnaKishidef);
    }

    /// <summary>
    /// This is passed to BlackoutGameOver as the closing text for the KEKKON ending.
    /// </summary>
    IEnumerator GameOverKekkon() {
        yield return Msg("勇者和女骑士结婚后似乎很幸福。", null, NewNovelScreenMgr.FaceType.None);
    }

    public void OnClickMon() {
        // Clicks are ignored until monban has been defeated.
        if (!monbanTaoshita) {
            return;
        }
        stageScreenMgr.StageClear();
    }
}
