/*
 * Zombie-hideout scene. Op plays the opening when OnStart is invoked, click handlers give
 * dialogue, and the holy water item from SeisuiDef decides the outcome. ClickSister hands out the
 * item, and seisuiflg makes sure it is granted once per enabling of the stage. Each of the three
 * drop handlers checks the item through UseItem. Dropping on the man or the woman ends the stage
 * through GoToEnd, each with its own end type. Dropping on the zombie character hides zonbii and
 * clears the stage. OnEnable resets the flag and shows zonbii again, so a replay starts from the
 * same state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Stage6 : Stage
{
	public Sprite tanteiKao;
	public Sprite zyosyuKao;
	public Sprite otokoKao;
	public Sprite onnaKao;
	public Sprite zonnbiKao;
	public Sprite sisterKao;
	public ItemDef SeisuiDef;
	/// <summary>
	/// Stays 0 until the holy water has been given, then becomes 1; OnEnable resets it to 0.
	/// </summary>
	public int seisuiflg;
	public GameObject zonbii;

	// Use this for initialization
	void OnEnable ()
	{
		seisuiflg = 0;
		zonbii.SetActive(true);
	}

	/// <summary>
	/// Overrides the Stage hook, so the opening dialogue runs without any player input.
	/// </summary>
	public override void OnStart ()
	{
		Novel(Op());
	}

	IEnumerator Op ()
	{
		yield return Msg("真是头疼了，没想到会大量出现僵尸。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("虽然好不容易藏到了附近的小屋。", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("之前已经藏进来了好几个人呢……而且好像在争吵。", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("问问情况吧。", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
	}

	public void OnClickOtoko ()
	{
		Novel(ClickOtoko());
	}

	IEnumerator ClickOtoko ()
	{
		yield return Msg ("别开玩笑了……为什么会变成这样……啊啊……斯蒂法尼，", otokoKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("你一定要没事啊……对了，这个小屋有点臭吧？", otokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickOnna ()
	{
		Novel(ClickOnna());
	}

	IEnumerator ClickOnna ()
	{
		yield return Msg ("如果不是我的错觉，这个小屋里藏了个被僵尸咬了的僵尸预备军……", onnaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("要不找出来大家就会一起死啊！你是侦探吧！？那就把藏起来的混蛋僵尸找出来啊！！", onnaKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("原来如此……交给我了。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("嗯，这样啊。不过僵尸……有可疑的人么？", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("这可是困难事件呢。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
	}
	public void OnClickYabai ()
	{
		Novel(ClickYabai());
	}

	IEnumerator ClickYabai ()
	{
		yield return Msg("唔……", zonnbiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("……在找那个被僵尸咬了的人……是吧？", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("啊？不是啊。没被咬啊。", zonnbiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("但是你看起来是现在进行时被咬着呢？", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("不、不是啊。这、这是女友。", zonnbiKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("还真是有个性的女友呢。", zyosyuKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg("原来如此……", tanteiKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickSister ()
	{
		Novel(ClickSister());
	}

	IEnumerator ClickSister ()
	{
		yield return Msg ("我是路过的修女，有对僵尸有效的圣水。", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("那太好了。", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("总共2980元。", sisterKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg ("要收钱啊……", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("这里我来付！", zyosyuKao, NewNovelScreenMgr.FaceType.Left, true);
		// Repeat visits replay the whole talk but skip GetItem once the flag is 1, so the item is
		// never added twice in one play.
		if (seisuiflg == 0) 
		{
			yield return GetItem (SeisuiDef);
			seisuiflg = 1;
		}
		yield return Msg ("给可疑的人洒圣水试试吧！", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
	}
	public void OnDropOtoko ()
	{
		Novel(DropOtoko());
	}

	IEnumerator DropOtoko ()
	{
		bool Otoko = stageScreenMgr.UseItem(SeisuiDef.itemName);
		if(Otoko) 
		{
			yield return Msg ("你做什么啊！好臭啊！！", otokoKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("被骂了！！");
			// A wrong target sends the stage to an ending instead of letting the player try again;
			// GoToEnd is awaited.
			yield return stageScreenMgr.GoToEnd(Ends.EndType.WAKARERO, true);
		}
	}
	public void OnDropOnna ()
	{
		Novel(DropOnna());
	}

	IEnumerator DropOnna ()
	{
		bool Onna = stageScreenMgr.UseItem(SeisuiDef.itemName);
		if(Onna) 
		{
			yield return Msg ("你做什么啊！！衣服都湿了！！这是性骚扰！！", onnaKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("被骂了！！");
			yield return stageScreenMgr.GoToEnd(Ends.EndType.ROLICON, true);
		}
	}
	public void OnDropzonnbi ()
	{
		Novel(Dropzonnbi());
	}

	IEnumerator Dropzonnbi ()
	{
		bool Zonnbi = stageScreenMgr.UseItem(SeisuiDef.itemName);
		if(Zonnbi) 
		{
			// The sound is started before the scream line, so both begin together.
			App.instance.PlaySE (App.instance.seisuiSE);
			yield return Msg ("唔噢噢噢！！！", zonnbiKao, NewNovelScreenMgr.FaceType.Left, true);
			// The zombie disappears before the narration line, and StageClear runs only after that
			// line finishes.
			zonbii.SetActive(false);
			yield return Msg ("可疑的人变成灰了。似乎他就是僵尸。");
			stageScreenMgr.StageClear();
		}
	}
}
