/*
 * Fantasy-village case in which the proof is gathered in a chain of steps. Clicking the pot gives
 * the money and clicking the remains gives the bones. The sister refuses to revive the remains
 * until she has been given the money, which sets honeflg. A later bones drop plays the revival
 * animation and shows Monster, whose question menu grants the MonsterDef item on the right answer.
 * Dropping that item on the hero runs Stage.BlackoutClear with this class's BlackoutClear ending,
 * which shows EndPanel and then ReviewPanel. OnEnable resets every flag and panel, so each run
 * starts over.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Stage7 : Stage
{
	public Sprite tanteiKao;
	public Sprite zyosyuKao;
	public Sprite higaishaKao;
	public Sprite yuushaKao;
	public Sprite sisterKao;
	public Sprite MonsterKao;
	public ItemDef satutabaDef;
	public ItemDef HoneDef;
	public ItemDef MonsterDef;
	/// <summary>
	/// Set to 1 once the money has been taken from the pot, so it is given at most once per run.
	/// </summary>
	public int satutabaflg;
	/// <summary>
	/// Becomes 1 when the money is donated to the sister, and gates the revival branch in
	/// Dropsister.
	/// </summary>
	public int honeflg;
	/// <summary>
	/// Becomes 1 after the revival plays, so the animation and Monster appear only once.
	/// </summary>
	public int honeflg2;
	public GameObject Hone;
	public GameObject Monster;
	public GameObject EndPanel;
	public GameObject ReviewPanel;
	public Image fukkatu;
	public RectTransform maou;
	public Sprite[] fukkatuSprites;


	// Use this for initialization
	void OnEnable ()
	{
		satutabaflg = 0;
		honeflg = 0;
		honeflg2 = 0;
		Hone.SetActive(true);
		// Monster stays hidden until Dropsister revives it.
		Monster.SetActive(false);
		EndPanel.SetActive(false);
		ReviewPanel.SetActive(false);
	}

	public void OnClickHigaisha ()
	{
		Novel(ClickHigaisha());
	}

	IEnumerator ClickHigaisha ()
	{
		yield return Msg ("你看，这个壶……碎了吧？而且放在里边的草药没了……", higaishaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("到底是谁干的……你是侦探吧！？拜托了！！找到犯人吧！！我会支付报酬的！！", higaishaKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClicktubo ()
	{
		Novel(Clicktubo());
	}

	IEnumerator Clicktubo ()
	{
		yield return Msg ("里边放了钞票。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("你打算怎么办？", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("收下吧，当作报酬。刚刚也说了会付。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
		if (satutabaflg == 0) 
		{
			yield return GetItem (satutabaDef);
			satutabaflg = 1;
		}
	}
	public void OnClickYuusha ()
	{
		Novel(ClickYuusha());
	}

	IEnumerator ClickYuusha ()
	{
		yield return Msg ("什么？你问我壶碎了，偷走草药的犯人？喂喂，不是在怀疑我吧……我可是勇者啊？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("我、我怎么会做这种事的。正好刚刚打倒了怪兽但是没用草药啊？", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickHone ()
	{
		Novel(ClickHone());
	}

	IEnumerator ClickHone ()
	{
		yield return Msg ("似乎是怪兽的遗体……说不定这是什么证据……不，说不定能让他承认……", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return GetItem (HoneDef);
		Hone.SetActive(false);
	}
	public void OnClickSister ()
	{
		Novel(ClickSister());
	}

	IEnumerator ClickSister ()
	{
		yield return Msg ("信者会得救。让死者复生。", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnDropsister ()
	{
		Novel(Dropsister());
	}

	IEnumerator Dropsister ()
	{
		// The bones branch is tested before the money branch, so a bones drop before donating
		// gives only the refusal. Example: drop bones (honeflg 0, refusal), drop money (honeflg
		// becomes 1), drop bones again (revival).
		bool Honee = stageScreenMgr.UseItem(HoneDef.itemName);
		if (Honee) 
		{
			if (honeflg == 0) 
			{
				yield return Msg ("这是怪兽呢！！让这种东西复活太可怕了！！", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
			} 
			else if (honeflg == 1) 
			{
				yield return Msg ("没办法，请保密啊。", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
				if (honeflg2 == 0) 
				{
					yield return Msg ("当然了。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
					yield return new WaitForSeconds(0.5f);
					// The fade to full alpha over 2 seconds is started but not awaited, so it runs
					// alongside the sound and the frame animation.
					DOTween.Sequence ().Append (maou.GetComponent<Image> ().DOFade (1, 2.0f)).Play ();
					App.instance.PlaySE(App.instance.kaifukuSE);
					fukkatu.gameObject.SetActive (true);
					// The overlay is enabled just for this animation and hidden again before
					// Monster is shown.
					yield return Anim (fukkatu, fukkatuSprites, 0.06f);
					fukkatu.gameObject.SetActive (false);
					Monster.SetActive(true);
					honeflg2 = 1;
				}
			}
		}

		// This check runs on every drop, even after the bones branch has run.
		bool satutabaa = stageScreenMgr.UseItem(satutabaDef.itemName, true);
		if (satutabaa) 
		{
			yield return Msg ("这是……！！当作寄付金收下了。", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
			honeflg = 1;
		}
	}
	public void OnClickMonster ()
	{
		Novel(ClickMonster());
	}

	IEnumerator ClickMonster ()
	{
		yield return Msg ("这、这里是……？我复活了么？", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("有些话想问你……", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("救命恩人的请求……请说吧。", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);

		yield return Options(new string[]{"打倒你的是谁？" , 
			"三围是？" , 
			"有男朋友么？"});
		HideMsgPanel();
		// The loop keeps going while the last choice is 0, 1 or 2. Choices 1 and 2 show the menu
		// again, and only choice 0 leaves, through yield break, after granting MonsterDef. A
		// selection outside 0..2 ends the loop without dialogue.
		while (selectedOptionIndex == 0 || selectedOptionIndex == 1 || selectedOptionIndex == 2) 
		{
			if (selectedOptionIndex == 0) 
			{
				yield return Msg ("打倒我的是勇者……本来我差一点就能赢了……", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);
				yield return Msg ("那家伙居然敢用草药恢复了，真是狡猾啊。", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);
				yield return Msg ("这是……与刚刚勇者的发言矛盾呢。也就是说勇者在说谎……", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
				yield return Msg ("会说谎也就是说！", zyosyuKao, NewNovelScreenMgr.FaceType.Left, true);
				yield return Msg ("做了什么亏心事。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
				yield return GetItem (MonsterDef);
				Monster.SetActive (false);
				yield break;
			} 
			else if (selectedOptionIndex == 1) 
			{
				yield return Msg ("你、你为什么问这个啊。", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);
				yield return Msg ("我也不知道。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
				yield return Options (new string[]{ "打倒你的是谁？" , 
					"三围是？" , 
					"有男朋友么？"});
			} 
			else if (selectedOptionIndex == 2) 
			{
				yield return Msg ("刚刚勇者也问我了，我说恶心他就开始战斗了……", MonsterKao, NewNovelScreenMgr.FaceType.Left, true);
				yield return Msg ("勇者好过分呢。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
				yield return Options(new string[]{"打倒你的是谁？" , 
					"三围是？" , 
					"有男朋友么？"});
			}
		}
	}
	public void OnDropyuusha ()
	{
		Novel(Dropyuusha());
	}

	IEnumerator Dropyuusha ()
	{
		bool useMonster = stageScreenMgr.UseItem(MonsterDef.itemName);
		if (useMonster) 
		{
			yield return Msg ("勇者，你和这位战斗的时候使用了草药吧？", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("为、为什么复活了啊！！混账！！居然会暴露！", yuushaKao, NewNovelScreenMgr.FaceType.Right, true);
			// The ending coroutine is handed to the shared Stage.BlackoutClear together with
			// stageScreenMgr.
			yield return Stage.BlackoutClear (stageScreenMgr, BlackoutClear ());
			yield break;
		}
	}
	IEnumerator BlackoutClear ()
	{
		yield return Msg("勇者被带去牢房了。");
		yield return Msg("喊着“我是勇者吧摔碎了壶拿走草药也没什么事吧？”呢。");
		// Pauses of 1 and 3 seconds space out the end panel and the review panel.
		yield return new WaitForSeconds (1.0f);
		EndPanel.SetActive (true);
		yield return new WaitForSeconds (3.0f);
		ReviewPanel.SetActive (true);
	}
}
