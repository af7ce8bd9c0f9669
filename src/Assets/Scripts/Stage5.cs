/*
 * Runs a clickable mystery scene. Each OnClick/OnDrop handler wraps its coroutine in Novel, and
 * the coroutines play dialogue through Msg. The one item, defined by TakeDef, is picked up from
 * the Takee object and can then be dropped on characters, with UseItem deciding whether a drop
 * does anything. Dropping it on the princess only gives remarks, while dropping it on the
 * bamboo-shoot character plays the confession and calls StageClear. OnEnable switches Takee back
 * on, so the pickup is present each time the stage is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Stage5 : Stage
{
	public Sprite himeKao;
	public Sprite kinokoKao;
	public Sprite marioKao;
	public Sprite ruiziKao;
	public Sprite takenokoKao;
	public Sprite tanteiKao;
	/// <summary>
	/// ClickTake offers this item, and both drop handlers check for it through its itemName.
	/// </summary>
	public ItemDef TakeDef;
	public GameObject Takee;

	// Use this for initialization
	void OnEnable ()
	{
		// Restores the pickup that ClickTake hides, so a re-entered stage starts with it visible.
		Takee.SetActive(true);
	}

	public void OnClickHime ()
	{
		Novel(ClickHime());
	}

	IEnumerator ClickHime ()
	{
		yield return Msg("早上起来，我的家臣的蘑菇变成了这样……", himeKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickKinoko1 ()
	{
		Novel(ClickKinoko1());
	}

	IEnumerator ClickKinoko1 ()
	{
		yield return Msg("这里是蘑菇乐园。嫌疑人让他们待在了右边那里。", kinokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickKinoko2 ()
	{
		Novel(ClickKinoko2());
	}

	IEnumerator ClickKinoko2 ()
	{
		yield return Msg("那家伙变成了雪白的蘑菇啊，雪白的。", kinokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickKinoko3 ()
	{
		Novel(ClickKinoko3());
	}

	IEnumerator ClickKinoko3 ()
	{
		yield return Msg("公主总是被谁拐走，原因一定是这个。", kinokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickKinoko4 ()
	{
		Novel(ClickKinoko4());
	}

	IEnumerator ClickKinoko4 ()
	{
		yield return Msg("我的看法是犯人在这里。我一直想这么说呢。", kinokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickTake ()
	{
		Novel(ClickTake());
	}

	IEnumerator ClickTake ()
	{
		yield return GetItem(TakeDef);
		// The object is hidden only after GetItem returns, so it stays on screen while the pickup
		// sequence plays.
		Takee.SetActive(false);
	}
	public void OnDropHime ()
	{
		Novel(DropHime());
	}

	IEnumerator DropHime ()
	{
		// When UseItem returns false, the coroutine ends without any dialogue.
		bool Take = stageScreenMgr.UseItem(TakeDef.itemName);
		if(Take) 
		{
			yield return Msg ("那是竹子！？蘑菇乐园居然有这种东西……", himeKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("在蘑菇乐园禁止使用和获得竹子。", himeKao, NewNovelScreenMgr.FaceType.Left, true);
			yield break;
		}
	}
	public void OnClickMario ()
	{
		Novel(ClickMario());
	}

	IEnumerator ClickMario ()
	{
		yield return Msg("我的名字是配管工，因为经常救被诱拐的公主导致到现在还没结婚仍然单身。", marioKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("而且也没什么报酬，真是没好事的人生……", marioKao, NewNovelScreenMgr.FaceType.Left, true);
		yield return Msg("你问我对公主有怨念么？肯定有啊。听说她的脸变成桃子真开心。", marioKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClickruizi ()
	{
		Novel(Clickruizi());
	}

	IEnumerator Clickruizi ()
	{
		yield return Msg("我对公主大人有怨恨？怎么可能。", ruiziKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnClicktakenoko ()
	{
		Novel(Clicktakenoko());
	}

	IEnumerator Clicktakenoko ()
	{
		yield return Msg("我对蘑菇没有怨恨啊笋。竹笋最高笋！", takenokoKao, NewNovelScreenMgr.FaceType.Left, true);
	}
	public void OnDroptakenoko ()
	{
		Novel(Droptakenoko());
	}

	IEnumerator Droptakenoko ()
	{
		// Same gate as DropHime, but only this branch reaches StageClear, making it the stage's
		// single clearing path.
		bool Take = stageScreenMgr.UseItem(TakeDef.itemName);
		if(Take) 
		{
			yield return Msg ("那是……什么笋？", takenokoKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("这是犯罪时使用的竹子。能把竹子带进蘑菇乐园的只有竹笋你！", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return Msg ("被发现了就没办法了笋！", takenokoKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("我是被某个和这里有数十年缘由的竹笋派送来的暗杀者笋！", takenokoKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("就算抓住了我还会有第二第三个竹笋被送来直到毁灭了蘑菇们为止笋！", takenokoKao, NewNovelScreenMgr.FaceType.Left, true);
			yield return Msg ("……", tanteiKao, NewNovelScreenMgr.FaceType.Right, true);
			// Called without a face sprite or side, unlike the lines above it.
			yield return Msg ("蘑菇和竹笋……因为派阀斗争引起的悲剧，还要继续下去么……");
			stageScreenMgr.StageClear ();
			yield break;
		}
	}
}
