/*
 * Runs the final stage as a scripted scene. OnEnable resets the visuals and OnStart plays the
 * opening dialogue. The player then drops LastKen items on maou in ascending stageNumber order,
 * and each accepted drop plays a short exchange with a slash animation. The tenth item, or
 * OnClickShouryaku, starts MaouTaosu, whose choice leads to Sitagau's TRUE END, a game over
 * narrated by GameOverNigeru, or a fight ending at the NORMAL END screen. State shared across
 * these paths is nextNeedLastKenStageNumber, which gates drops, and the "AllEnd" PlayerPrefs key,
 * which the normal ending sets and which adds the third choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class Stage12 : Stage {
	public Sprite maouKao;
	public Sprite yuushaKao;
	public Sprite girlKao;
	public Sprite himeKao;
	public CanvasGroup kens;
	public RectTransform maou;
	public RectTransform girl;
	/// <summary>
	/// Null until the first OnEnable, which records girl's anchored position. Later enables restore
	/// that position, because the ending sequences move girl with DOLocalMove.
	/// </summary>
	Vector2? girlOriginalPosition = null;
	public Sprite girlSprite;
	public Sprite himeSprite;
	/// <summary>
	/// Filled once in Awake, including inactive children, so items hidden during an earlier run are
	/// still found and reactivated by OnEnable.
	/// </summary>
	LastKen[] lastKens;
	/// <summary>
	/// The stageNumber the next dropped item must have. OnEnable resets it to 1 and DropMaou
	/// advances it after items 1 to 9. The item numbered 10 hands off to MaouTaosu and leaves the
	/// counter at 10.
	/// </summary>
	int nextNeedLastKenStageNumber;
	public Image lastSlash;
	public GameObject skipBtn;

	/// <summary>
	/// Frames for the slash shown on each accepted drop, played at 0.03s each. lastSlashes are the
	/// finishing blows, played at 0.06s each.
	/// </summary>
	public Sprite[] slashes;
	public Sprite[] lastSlashes;

	public CanvasGroup ending;
	public CanvasGroup endingIllust;
	public GameObject infoPanelRoot;

	public Sprite[] fukkatuSprites;
	public Image fukkatu;
	public Sprite normalEndImage;
	public Sprite trueEndImage;

	void Awake () {
		// Passing true includes inactive LastKen children, so the array does not depend on which
		// items were visible at startup.
		lastKens = kens.GetComponentsInChildren<LastKen>(true);
	}
	
	void OnEnable () {
		// The skip button (OnClickShouryaku) is shown only while the debug menu flag is on.
		skipBtn.SetActive(App.instance.showDebugMenu);
		ending.gameObject.SetActive(false);
		infoPanelRoot.SetActive(false);

		// The items start invisible and Op fades them in when the battle begins.
		kens.alpha = 0.0f;
		foreach (var lastKen in lastKens) {
			lastKen.gameObject.SetActive(true);
		}
		// The first enable stores girl's start position and later enables restore it.
		if (girlOriginalPosition == null) {
			girlOriginalPosition = girl.anchoredPosition;
		} else {
			girl.anchoredPosition = girlOriginalPosition.Value;
		}
		// Undoes the ending's changes: MaouTaosu fades maou to zero alpha and swaps girl to
		// himeSprite at scale 0.52. Without this reset, a replay would open in the ending's state.
		maou.GetComponent<Image>().SetAlpha(1.0f);
		girl.GetComponent<Image>().sprite = girlSprite;
		girl.GetComponent<Image>().SetNativeSize();
		girl.localScale = new Vector3(0.8f, 0.8f, 1);

		nextNeedLastKenStageNumber = 1;
	}

	public override void OnStart () {
		Novel(Op());
	}

	/// <summary>
	/// Intro dialogue. Girl briefly grows from 0.8 to 0.85 while she speaks, then shrinks back.
	/// </summary>
	IEnumerator Op () {
		yield return Msg("勇者……超越了考验，终于到达了这里么……", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("之后就剩下打倒老夫了。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("没错！我要打倒你和公主结婚！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.4f);
		yield return Msg("冷静一下。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("勇者，要不然把这个国家给你，我们讲和吧。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("什么！？不是世界的一半么！？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("我的领土只有这个魔国阿尔卡迪亚，还不够么。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("嗯……有很多可爱的女孩子呢……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Seq(DOTween.Sequence().Append(
			girl.DOScale(new Vector3(0.85f, 0.85f, 1), 0.2f)
		));
		yield return Msg("勇者怎么会魔王进行交易呢！！对吧，勇者！！", girlKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("是、是啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Seq(DOTween.Sequence().Append(
			girl.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.4f)
		));
		yield return new WaitForSeconds(0.4f);
		yield return Msg("那就没办法了……有本事就跨过我的尸体吧！！", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		App.instance.PlaySE(App.instance.maouKoeSE);
		// Not awaited, so the items fade in over 1s while the next messages play.
		DOTween.Sequence().Append(kens.DOFade(1.0f, 1.0f)).Play();
		yield return Msg("勇者和魔王的战斗开始了！", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Msg("终于是时候使用得到的圣剑了！！请滑动按获得顺序选择。", null, NewNovelScreenMgr.FaceType.None, true);
	}

	/// <summary>
	/// Entry point for a drop on maou; it runs DropMaou through Novel.
	/// </summary>
	public void OnDropMaou () {
		Novel(DropMaou());
	}

	/// <summary>
	/// Consumes the dragged item only if its stageNumber equals the expected one. With no drag in
	/// progress, or a wrong item, it ends silently and the item stays. Example: with the counter at
	/// 3, dropping item 5 does nothing.
	/// </summary>
	IEnumerator DropMaou () {
		var lastKen = GetCrntDraggingLastKen();
		if (lastKen == null) {
			yield break;
		}
		if (nextNeedLastKenStageNumber != lastKen.stageNumber) {
			yield break;
		}
		// Ends the drag by hand before hiding the item, so the consumed item cannot be dropped
		// again.
		lastKen.GetComponent<Draggable>().OnEndDrag(null);
		lastKen.gameObject.SetActive(false);
		// The tenth item skips the per-item exchange and plays the finale instead.
		if (nextNeedLastKenStageNumber == 10) {
			yield return StartCoroutine(MaouTaosu());
			yield break;
		}
		string yuushaMsg = null;
		string maouMsg = null;
		// Chooses the hero line and maou's reply for items 1 to 9. Any other value throws.
		switch (nextNeedLastKenStageNumber) {
		case 1:
			yuushaMsg = "这是从惹人烦的武器店店主那得到的剑！！";
			maouMsg = "呜喔喔……这是恐吓无辜的史莱姆获得的金币买的呢……会收到受害申报的……";
			break;
		case 2:
			yuushaMsg = "这是女骑士捡到的剑！！";
			maouMsg = "捡到的么……说的不错……";
			break;
		case 3:
			yuushaMsg = "这是救了女骑士得到的剑！！";
			maouMsg = "呜喔喔……！！那个女的为什么有那么多圣剑！！";
			break;
		case 4:
			yuushaMsg = "这是武器店的女儿和防具店的女儿那对现充情侣给的剑！！";
			maouMsg = "呜喔喔……！！现充真可怕……";
			break;
		case 5:
			yuushaMsg = "这是变态精灵给的剑！";
			maouMsg = "那家伙真的很不妙。";
			break;
		case 6:
			yuushaMsg = "这是在旅店和魔族少女住了一晚之后谁给的剑！！";
			maouMsg = "……";
			break;
		case 7:
			yuushaMsg = "这是把蛇女变成人类收到的谢礼给的剑！！";
			maouMsg = "对魔族也有恩么……真是养育了个善良的勇者……";
			break;
		case 8:
			yuushaMsg = "这是湖之精灵给的剑！！";
			maouMsg = "那家伙超着急还来这个城了好几次说要我介绍给他点男人真可怕啊。";
			break;
		case 9:
			yuushaMsg = "这是打倒大蛇的时候一个叫武尊的小鬼给的剑！";
			maouMsg = "大蛇啊……你没能找到你的爱呢……";
			break;
		default:
			throw new System.Exception();
		}
		yield return Msg(yuushaMsg, yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		// Shake strength grows with the counter: item 1 shakes by 10 and item 9 by 90. It is not
		// awaited, so after a 0.25s delay it runs under the slash animation.
		DOTween.Sequence().AppendInterval(0.25f)
			.Append(maou.DOShakePosition(1.0f, nextNeedLastKenStageNumber * 10, 10, 90, false, true))
			.Play()
			;
		App.instance.PlaySE(App.instance.lastKenSE);
		// Looks up a child named "Slash" under maou by name on every drop.
		var slash = maou.transform.Find("Slash").GetComponent<Image>();
		slash.gameObject.SetActive(true);
		yield return Anim(slash, slashes, 0.03f);
		slash.gameObject.SetActive(false);
		yield return Msg(maouMsg, maouKao, NewNovelScreenMgr.FaceType.Right, true);
		// Advances only after maou's reply. For example, after item 4 it becomes 5, and from then
		// on only item 5 is accepted.
		nextNeedLastKenStageNumber++;
	}

	/// <summary>
	/// Hides every item and jumps to the finale whatever the counter holds.
	/// </summary>
	public void OnClickShouryaku () {
		foreach (var lastKen in lastKens) {
			lastKen.gameObject.SetActive(false);
		}
		Novel(MaouTaosu());
	}

	/// <summary>
	/// Finale. It deals the last blow, fades maou out and flashes the screen white. It then turns
	/// girl into the princess and offers the choice whose answer picks the ending.
	/// </summary>
	IEnumerator MaouTaosu () {
		// Hidden first so the skip cannot be pressed again during the ending.
		skipBtn.SetActive(false);
		yield return Msg("然后这就是，在你的城内欺骗老人得到的剑！！！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.3f);
		DOTween.Sequence().AppendInterval(0.2f)
			.Append(maou.DOShakePosition(2.0f, 100, 10, 90, false, true))
			.Play()
			;
		App.instance.PlaySE(App.instance.lastKen2SE);
		lastSlash.gameObject.SetActive(true);
		yield return Anim(lastSlash, lastSlashes, 0.06f);
		lastSlash.gameObject.SetActive(false);
		yield return new WaitForSeconds(2);
		yield return Msg("唔噢噢噢噢！！！！我爱你啊！！我的儿子！！！", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Seq(DOTween.Sequence().Append(
			maou.GetComponent<Image>().DOFade(0, 2.0f)
		));
		yield return new WaitForSeconds(0.25f);
		yield return Msg("打倒了魔王。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return new WaitForSeconds(0.7f);
		App.instance.PlaySE(App.instance.chantSE);
		// The white filter is set to fully transparent before fading to opaque over 2s. After the
		// two narration lines it fades back and is deactivated.
		var filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
		filterImage.gameObject.SetActive(true);
		filterImage.color = new Color32(0xFF, 0xFF, 0xFF, 0x0);
		var seq = DOTween.Sequence();
		seq.Append(filterImage.DOFade(1, 2.0f));
		seq.AppendInterval(0.5f);
		yield return Seq(seq);
		yield return Msg("之后勇者找回了自己失去的记忆。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Msg("勇者原本是魔族，正是打败的魔王的儿子。", null, NewNovelScreenMgr.FaceType.None, true);
		seq = DOTween.Sequence();
		seq.Append(filterImage.DOFade(0, 2.0f));
		yield return Seq(seq);
		filterImage.gameObject.SetActive(false);
		yield return Msg("哎？这记忆是什么……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("勇者，辛苦你了。这样你就没用了。", girlKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("啊？喂，女骑士你这是什么意思。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("你已经恢复记忆了吧。你就是这个魔王的儿子凯茵。", girlKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("在小时候，我们帝国把你从魔王城中诱拐走，操作了记忆，", girlKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("为了打败魔王把你养育大了。并且我被国王选为了监视你的人……", girlKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Seq(DOTween.Sequence().Append(
			girl.DOLocalMove(new Vector3(0, 0, 0), 1.0f)
		));
		yield return new WaitForSeconds(0.1f);
		App.instance.PlaySE(App.instance.kigaeSE);
		// Girl turns 90° around Y so she is edge-on, and the callback swaps the sprite at that
		// moment. She then finishes the turn to 360°, so the sprite change happens unseen.
		yield return Seq(DOTween.Sequence().Append(
			girl.DORotate(Vector3.up * 90, 0.2f))
			.AppendCallback(() => {
				girl.GetComponent<Image>().sprite = himeSprite;
				girl.GetComponent<Image>().SetNativeSize();
				girl.localScale = new Vector3(0.52f, 0.52f, 1);
			})
			.Append(girl.DORotate(Vector3.up * 360, 0.2f))
		);
		yield return new WaitForSeconds(0.2f);
		yield return Msg("公、公主！？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.1f);
		yield return Msg("勇者，你是多么愚蠢……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("什么都不知道就杀害了自己的亲生父亲……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.1f);
		yield return Msg("等等……不对吧，为什么要做这种事……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("而且为什么魔王不告诉我我是他的儿子啊……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.1f);
		yield return Msg("这是因为你身上的诅咒。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("我给你下了如果你在杀了魔王前发现自己的身份，你自己就会死亡的诅咒……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("就因为这样，那里的魔王才故意被你打败了吧……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.2f);
		yield return Msg("呵呵呵，父爱真伟大呢。己の命を捨ててでも貴様に生きていてほしかったとは。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("要不然的话，连我这帝国最强的魔法使也敌不过的魔王，", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("怎么可能会被你打败呢。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("怎么会……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("但是不用担心，勇者，虽然我动根手指头就能打败你……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("但你和魔剑还有利用价值。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("因为有了这把继承了魔王一部分的力量的剑，", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("就应该可以成为我支配这个魔国阿尔卡迪亚的重要战力。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("如果你在这里发誓对我忠诚，我可以让你活着当我的丈夫兼保镖。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("这交易不坏吧……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("毕竟你从小就憧憬我，所以才踏上了打败魔王之旅的啊……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("好了，快答应吧！！勇者！！", himeKao, NewNovelScreenMgr.FaceType.Right, false);

		// Index 0 is fight and index 1 is flee. Index 2 is added only when "AllEnd" equals 1. When
		// the key is missing it reads as -1, so a first playthrough sees two options.
		var options = new List<string>();
		options.AddRange(new[] {
			"和公主战斗",
			"逃跑",
		});
		if (PlayerPrefs.GetInt("AllEnd", -1) == 1) {
			options.Add("服从公主");
		}
		yield return Options(options.ToArray());
		// The panel is hidden before any branch runs.
		HideMsgPanel();
		// Index 2 goes to Sitagau and index 1 to the NIGERU game over. Index 0 falls through to
		// the fight below.
		if (selectedOptionIndex == 2) {
			yield return Sitagau();
			yield break;
		} else if (selectedOptionIndex == 1) {
			yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.NIGERU, GameOverNigeru());
			yield break;
		}

		yield return Msg("就算你是公主，我也不能服从……因为我知道了真相！！！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("遗憾的勇者……没想到要我亲手来结束你。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		// Shakes this stage's whole RectTransform for 1s. It is not awaited, so the next message
		// shows during the shake.
		DOTween.Sequence().Append(
			GetComponent<RectTransform>().DOShakePosition(1.0f, 30, 10, 90, false, true)
		).Play();
		yield return Msg("呜噢噢噢！！接招吧！！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.2f);
		App.instance.PlaySE(App.instance.manukeSE);
		yield return Msg("啊，魔法的准备还……", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		DOTween.Sequence().AppendInterval(0.2f)
			.Append(maou.DOShakePosition(2.0f, 100, 10, 90, false, true))
			.Play()
			;
		App.instance.PlaySE(App.instance.lastKen2SE);
		lastSlash.gameObject.SetActive(true);
		yield return Anim(lastSlash, lastSlashes, 0.06f);
		lastSlash.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		yield return Msg("唔！勇者你给我记住了……直到你答应为止我不会放弃的！", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		// Girl slides to local x -624 over 1s before the narration says she fled.
		yield return Seq(DOTween.Sequence().Append(
			girl.DOLocalMoveX(-624, 1.0f)
		));
		yield return new WaitForSeconds(0.1f);
		yield return Msg("公主逃跑了。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return new WaitForSeconds(0.5f);
		// The fade-in is not awaited, so maou reappears over 2s while the fukkatu frames play.
		DOTween.Sequence().Append(
				maou.GetComponent<Image>().DOFade(1, 2.0f)
			).Play()
		;
		App.instance.PlaySE(App.instance.kaifukuSE);
		fukkatu.gameObject.SetActive(true);
		yield return Anim(fukkatu, fukkatuSprites, 0.06f);
		fukkatu.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("……勇者，干得好。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("魔王！？你怎么复活了？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("我也不知道……", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("如果你恢复了记忆的话那我应该确实是死了……", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("能让我复活的高位魔法使么……", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("但是，还能再看到你的脸我很高兴。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("魔王，不，老爸……我以后该怎么办……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("还用说么。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("你是我的儿子……要成为治理这个魔国的国王。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("有很多工作呢。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("特别是最近那个公主的帝国士兵们正积极准备着侵攻魔国。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("就因为这样你也看到过那些失去父母的魔族孤儿了吧", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("怎么会……帝国居然做了这种事？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("但是放心吧。有我在，不会让人类侵略过来的！", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("毕竟，有你这个勇者的帮助就足以相当百人之力了。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("我会帮忙的。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.3f);
		yield return Seq(
			SequenceEx.JumpTwice(
				DOTween.Sequence()
				,maou
			)
		);
		yield return Msg("今天为了庆祝你的归还要设宴啊！", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.5f);
		// Prepares the ending panel. Everything starts transparent, topBtn starts at anchored x
		// 540 and shareBtn at 70. The reveal sequence later moves topBtn to local x 0 with an
		// OutBack ease and shifts shareBtn by -140.
		stageScreenMgr.hideInNovel.SetActive(false);
		ending.gameObject.SetActive(true);
		ending.alpha = 0;
		endingIllust.alpha = 0;
		// TitleLogo, TopBtn, EndLabel and ShareBtn are looked up by name under ending, so they
		// must exist with these exact names.
		var titleLogo = ending.transform.Find("TitleLogo").GetComponent<Text>();
		titleLogo.SetAlpha(0.0f);
		var topBtn = ending.transform.Find("TopBtn").GetComponent<RectTransform>();
		topBtn.anchoredPosition = new Vector2(540, topBtn.anchoredPosition.y);
		var endLabel = ending.transform.Find("EndLabel").GetComponent<Text>();
		endLabel.text = "NORMAL END";
		endLabel.color = new Color32(0x00, 0xFF, 0xFF, 0xFF);
		endLabel.SetAlpha(0.0f);
		var shareBtn = ending.transform.Find("ShareBtn").GetComponent<RectTransform>();
		shareBtn.anchoredPosition = new Vector2(70, shareBtn.anchoredPosition.y);
		endingIllust.GetComponent<Image>().sprite = normalEndImage;
		endingIllust.GetComponent<Image>().SetNativeSize();
		// The panel fades in over 4s before the three closing narration lines.
		yield return Seq(DOTween.Sequence().Append(
			ending.DOFade(1, 4.0f)
		));
		yield return Msg("之后，再没有人看到本应逃回帝国的公主。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Msg("传说勇者成为了魔国阿尔卡迪亚的国王，与帝国发生了战争。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Msg("结果如何日后再讲解吧。", null, NewNovelScreenMgr.FaceType.None, true);
		// The reveal runs one step after another: logo 2s, illustration 2s, a 0.5s pause, label
		// 2s, another 0.5s pause, then both buttons together over 1s. That totals 8s.
		yield return Seq(
			DOTween.Sequence().Append(titleLogo.DOFade(1, 2.0f))
				.Append(endingIllust.DOFade(1, 2.0f))
				.AppendInterval(0.5f)
				.Append(endLabel.DOFade(1, 2.0f))
				.AppendInterval(0.5f)
				.Append(topBtn.DOLocalMoveX(0, 1.0f).SetEase(Ease.OutBack))
				.Join(shareBtn.DOLocalMoveX(-140, 1.0f).SetRelative(true))
			);

		// The save happens only if the recorded progress is below 12, so a higher saved value is
		// never lowered.
		if (App.clearedStageNumber < 12) {
			App.instance.SaveClearedStage(12);
		}
		App.instance.SaveEnd(Ends.EndType.NORMAL, true);
		// Runs only while "AllEnd" is not yet 1. If ends.AllowNewOp() returns true, the new-op
		// panel appears and the novel screen is hidden. "AllEnd" is then set to 1 and saved, which
		// unlocks the third option on later plays. The coroutine waits until
		// stageScreenMgr.clickNewOpPanel turns true, then shows the novel screen again. Otherwise
		// the info panel is shown, and OnClickInfoPanel closes it.
		if (PlayerPrefs.GetInt("AllEnd", -1) != 1) {
			if (App.instance.ends.AllowNewOp()) {
				stageScreenMgr.newOpPanelRoot.SetActive(true);
				NewNovelScreenMgr.instance.gameObject.SetActive(false);
				PlayerPrefs.SetInt("AllEnd", 1);
				PlayerPrefs.Save();
				App.instance.PlaySE(App.instance.itemGetSE);
				yield return new WaitUntil(() => stageScreenMgr.clickNewOpPanel);
				NewNovelScreenMgr.instance.gameObject.SetActive(true);
			} else {
				App.instance.PlaySE(App.instance.itemGetSE);
				infoPanelRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Closes the info panel opened at the end of the normal ending.
	/// </summary>
	public void OnClickInfoPanel() {
		App.instance.PlaySE(App.instance.posiBtnSE);
		infoPanelRoot.SetActive(false);
	}

	/// <summary>
	/// Branch for option index 2. Girl jumps, a hug is staged through scale and position, and she
	/// moves aside while maou revives. It ends on the TRUE END screen. This method itself writes no
	/// clear or end record.
	/// </summary>
	IEnumerator Sitagau () {
		yield return Msg("知道了……公主，我服从你。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("遗憾的勇者……没想到要我亲手来结束你。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.7f);
		App.instance.PlaySE(App.instance.manukeSE);
		yield return Msg("哎？服从么？", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.5f);
		yield return Msg("嗯，服从。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.1f);
		yield return Seq(
			SequenceEx.JumpTwice(
				DOTween.Sequence()
				,girl
			)
		);
		yield return Msg("这样啊，我很高兴！！勇者！！有你在堪比百人之力啊！", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		// Hug: girl scales from 0.52 to 0.62 while moving down 55. The tween below reverses both,
		// so she returns to scale 0.52 and her earlier height.
		yield return Seq(DOTween.Sequence().Append(
			girl.DOScale(new Vector3(0.62f, 0.62f, 1), 1.0f)
		).Join(girl.DOLocalMoveY(-55, 1.0f).SetRelative(true)));
		yield return Msg("公主抱住了勇者。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return new WaitForSeconds(0.4f);
		yield return Msg("嗯……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.3f);
		yield return Seq(
			DOTween.Sequence().Append(
			girl.DOScale(new Vector3(0.52f, 0.52f, 1), 1.0f))
				.Join(girl.DOLocalMoveY(55, 1.0f).SetRelative(true))
		);
		yield return Msg("怎么了，一脸复杂。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("因为魔王，不，是我的老爸……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("魔王不在你不愿意？", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("当然了，毕竟是我唯一的父亲。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("善良的勇者呢。没办法，让魔王复活吧。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		// Girl moves to local x 245 before maou fades back in.
		yield return Seq(DOTween.Sequence().Append(
			girl.DOLocalMoveX(245.0f, 1.0f)
		));
		// Not awaited, so maou fades in over 2s while the revival frames play.
		DOTween.Sequence().Append(
				maou.GetComponent<Image>().DOFade(1, 2.0f)
			).Play()
		;
		App.instance.PlaySE(App.instance.kaifukuSE);
		fukkatu.gameObject.SetActive(true);
		yield return Anim(fukkatu, fukkatuSprites, 0.06f);
		fukkatu.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("公主复活了魔王。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Seq(
			SequenceEx.JumpTwice(
				DOTween.Sequence()
				,maou
			)
		);
		yield return Msg("唔噢！！睡得真香。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("不，你死了啊。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("是么？反正复活了没事。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("不过好厉害啊，没想到居然有人能用让我复活的复生术。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("哼，就算被魔王夸奖我也不高兴。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.2f);
		yield return Msg("不过我的儿子啊，你可是看上个性格真好的女人啊。以后可要辛苦了。", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("哎？怎么回事？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("当然，之后我和你会结婚统治这个魔国啊。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		// Shakes the whole stage for 1s under the hero's next line, as in the fight branch.
		DOTween.Sequence().Append(
			GetComponent<RectTransform>().DOShakePosition(1.0f, 30, 10, 90, false, true)
		).Play();
		yield return Msg("不不，那有点不对吧？公主你是人类……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("哼，人类和魔族也没什么差别，只是帝国似乎想让魔族看起来是邪恶的呢。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("但是如果我和勇者还有魔王携手，打倒帝国，就能还给世界一个和平吧！", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("为此特地为了勇者的成长，和魔王联手，让他踏上了收集圣剑之旅的啊！", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("哎！？那魔王和公主原来是一伙的！？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("是的，所以魔王死后，本来就是打算让他复活的。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.3f);
		yield return Msg("……是这样啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("为什么出冷汗了？", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("好、好像做了很不得了的事呢……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("有什么啊，现在你和我在一起……因为我们有爱。", himeKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return new WaitForSeconds(0.5f);
		yield return Msg("公主……", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return new WaitForSeconds(0.5f);
		yield return Seq(
			SequenceEx.JumpTwice(
				DOTween.Sequence()
				,maou
			)
		);
		yield return Msg("今天儿子带着媳妇回来了！！要盛大的庆贺一下！！", maouKao, NewNovelScreenMgr.FaceType.Right, true);
		stageScreenMgr.hideInNovel.SetActive(false);
		ending.gameObject.SetActive(true);
		ending.alpha = 0;
		endingIllust.alpha = 0;
		// Sets up the panel the same way as the normal ending, but with "TRUE END", a different
		// label color and trueEndImage.
		var titleLogo = ending.transform.Find("TitleLogo").GetComponent<Text>();
		titleLogo.SetAlpha(0.0f);
		var topBtn = ending.transform.Find("TopBtn").GetComponent<RectTransform>();
		topBtn.anchoredPosition = new Vector2(540, topBtn.anchoredPosition.y);
		var endLabel = ending.transform.Find("EndLabel").GetComponent<Text>();
		endLabel.text = "TRUE END";
		endLabel.color = new Color32(0xF1, 0xFF, 0x00, 0xFF);
		endLabel.SetAlpha(0.0f);
		var shareBtn = ending.transform.Find("ShareBtn").GetComponent<RectTransform>();
		shareBtn.anchoredPosition = new Vector2(70, shareBtn.anchoredPosition.y);
		endingIllust.GetComponent<Image>().sprite = trueEndImage;
		endingIllust.GetComponent<Image>().SetNativeSize();
		// Unlike the normal ending, the 4s panel fade and the 8s reveal form one 12s sequence,
		// with no narration in between.
		yield return Seq(
			DOTween.Sequence().Append(
				ending.DOFade(1, 4.0f)
			)
				.Append(titleLogo.DOFade(1, 2.0f))
				.Append(endingIllust.DOFade(1, 2.0f))
				.AppendInterval(0.5f)
				.Append(endLabel.DOFade(1, 2.0f))
				.AppendInterval(0.5f)
				.Append(topBtn.DOLocalMoveX(0, 1.0f).SetEase(Ease.OutBack))
				.Join(shareBtn.DOLocalMoveX(-140, 1.0f).SetRelative(true))
			);
	}

	/// <summary>
	/// Narration passed to BlackoutGameOver with EndType NIGERU when option index 1 is chosen.
	/// </summary>
	IEnumerator GameOverNigeru () {
		yield return Msg("勇者从眼前的现实逃开了。并且成了家里蹲。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return new WaitForSeconds(0.5f);
		yield return Msg("公主在那之后，似乎统治了魔国和帝国发生了战争，但是世界仍然争斗不断。", null, NewNovelScreenMgr.FaceType.None, true);
		yield return Msg("曾经善良的公主究竟有什么目的……勇者到最后都不知道。", null, NewNovelScreenMgr.FaceType.None, true);
	}

	/// <summary>
	/// Returns the first item in lastKens whose isDragging is true, or null if none is being
	/// dragged. If several report dragging, only the first counts.
	/// </summary>
	LastKen GetCrntDraggingLastKen () {
		foreach (var lastKen in lastKens) {
			if (lastKen.isDragging) {
				return lastKen;
			}
		}
		return null;
	}
}
