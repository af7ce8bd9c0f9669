/*
 * Lake-spirit scene built around a two-step sword trade. ClickKen hands over the dirty sword. The
 * maid cleans it into kireinaKenDef only after the player has picked the kind reply in ClickMaid,
 * which sets negiratta. A drop on the lake checks for the dirty sword first and gets angry about
 * it. Otherwise, with the clean sword, it raises the spirit and offers four replies, of which only
 * the last clears the stage. OnEnable collapses the spirit to zero height and resets both flags,
 * so each run starts the same.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Stage8 : Stage
{
	public GameObject ken;
	public RectTransform sei;
	public ItemDef kitanaiKenDef;
	public ItemDef kireinaKenDef;
	/// <summary>
	/// Becomes true after the kind reply in ClickMaid; it ends further maid talk and unlocks the
	/// cleaning in DropMaid.
	/// </summary>
	bool negiratta;
	/// <summary>
	/// Becomes true once the clean sword has been given, so DropMaid hands it out only once.
	/// </summary>
	bool kireinaKenGot;
	public Sprite seiKao;
	public Sprite maidKao;
	public Sprite hinoSeiKao;
	public Sprite kazenoSeiKao;

	/// <summary>
	/// Holds the spirit's designed Y scale, so the raise tweens have a target after OnEnable zeroes
	/// it.
	/// </summary>
	private float? originalSeiScaleY;

	// Use this for initialization
	void OnEnable ()
	{
		// Captured only on the first enable, before the scale is set to 0. On a later enable the
		// current Y would already be 0, and reading it again would make the spirit rise to height
		// 0.
		if (!originalSeiScaleY.HasValue) 
		{
			originalSeiScaleY = sei.localScale.y;
		}

		// A Y scale of 0 hides the spirit in the lake until a sword drop raises it.
		sei.localScale = new Vector3(sei.localScale.x, 0, 1.0f);
		ken.SetActive(true);
		negiratta = false;
		kireinaKenGot = false;
	}

	public void OnClickMizuumi ()
	{
		Novel(ClickMizuumi());
	}

	IEnumerator ClickMizuumi ()
	{
		yield return Msg ("啊……好累啊……", seiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("每天都来砍树的超烦啊。", seiKao, NewNovelScreenMgr.FaceType.Right, true);
	}
	public void OnClickHi ()
	{
		Novel(ClickHi());
	}

	IEnumerator ClickHi ()
	{
		yield return Msg ("哟我是火之精灵！！", hinoSeiKao, NewNovelScreenMgr.FaceType.Right, true);
		yield return Msg ("要跟湖之精灵说话的话你要小心点。她超级饥渴的。", hinoSeiKao, NewNovelScreenMgr.FaceType.Right, true);
	}
	public void OnClickKaze ()
	{
		Novel(ClickKaze());
	}

	IEnumerator ClickKaze ()
	{
		yield return Msg ("要求女孩子的话，首先要让她高兴啊。", kazenoSeiKao, NewNovelScreenMgr.FaceType.Right, true);
	}

	//☆クリックここまで
	//☆会话运行ここから

	public void OnDropMizuumi ()
	{
		Novel(DropMizuumi());
	}

	IEnumerator DropMizuumi ()
	{
		//一番最初に拾うのは肮脏的剑而没拿漂亮的精灵会很生气。
		bool useKitanaiKen = stageScreenMgr.UseItem (kitanaiKenDef.itemName, true);
		// The dirty sword is tested before the clean one, so holding it triggers the anger path
		// and the method ends without checking for the clean sword.
		if (useKitanaiKen) 
		{
			// Seq waits for the 1-second scale-up to finish before the shake and the lines start.
			yield return Seq (DOTween.Sequence ().Append (sei.DOScaleY (originalSeiScaleY.Value, 1.0f)));
			// The 1-second shake with strength 30 on this stage's RectTransform is not awaited, so
			// it runs under the sound and the message.
			DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
			App.instance.PlaySE(App.instance.bodyblowSE);
			yield return Msg ("喂——！！！", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return Msg ("你干嘛把这么脏的剑扔湖里啊！！找茬吗！？", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield break;
		}

		bool useKireinaKen = stageScreenMgr.UseItem (kireinaKenDef.itemName, true);
		if (!useKireinaKen)
			yield break;
		yield return Seq (DOTween.Sequence ().Append (sei.DOScaleY (originalSeiScaleY.Value, 1.0f)));
		yield return Msg ("唉，真累啊。", seiKao, NewNovelScreenMgr.FaceType.Right, true);
		// Passes false here, as does the other Msg call that is followed directly by Options.
		yield return Msg ("来，你掉的是这把金的剑呢，还是这把银的剑呢？", seiKao, NewNovelScreenMgr.FaceType.Right, false);
		yield return Options (new string[] {
			"金的剑",
			"银的剑",
			"普通的剑",
			"你不错呢。\n要不要跟我去旅馆？",
		});
		HideMsgPanel ();
		// Indices follow the option array: 0 is gold, 1 is silver, 2 is the plain sword, and
		// anything else is the last reply, which alone plays kaiketuBGM and calls StageClear.
		if (selectedOptionIndex == 0) 
		{
			DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
			App.instance.PlaySE(App.instance.bodyblowSE);
			yield return Msg ("太贪婪了！你这垃圾！！", seiKao, NewNovelScreenMgr.FaceType.Right, true);
		} 
		else if (selectedOptionIndex == 1) 
		{
			DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
			App.instance.PlaySE(App.instance.bodyblowSE);
			yield return Msg ("有点贪婪呢！你这笨蛋！！", seiKao, NewNovelScreenMgr.FaceType.Right, true);
		} 
		else if (selectedOptionIndex == 2) 
		{
			yield return Msg ("你真伟大呢……", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
			App.instance.PlaySE(App.instance.bodyblowSE);
			yield return Msg ("你以为我会这么说吗！？", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return Msg ("反正你肯定知道这模式吧！我都知道你在想什么啊！！", seiKao, NewNovelScreenMgr.FaceType.Right, true);
		} 
		else 
		{
			App.instance.PlayBGM(App.instance.kaiketuBGM);
			yield return Msg ("哎……还是头一次有人类对我这么说……", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return Msg ("如果可以的话，请带我走吧。", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return Msg ("对了，这把是沉在湖底的圣剑，请收下吧。", seiKao, NewNovelScreenMgr.FaceType.Right, true);
			stageScreenMgr.StageClear ();
		}
	}
	public void OnClickMaid ()
	{
		Novel(ClickMaid());
	}

	IEnumerator ClickMaid ()
	{
		// Once the kind reply has been chosen, clicking the maid does nothing.
		if (negiratta) 
		{
			yield break;
		}

		yield return Msg ("今天我放假了，正在休息。真是好闲啊……", maidKao, NewNovelScreenMgr.FaceType.Right, false);
		yield return Options (new string[] {
			"和我一起玩吧",
			"每天真是辛苦你了",
		});
		HideMsgPanel ();
		// Choice 0 scolds and leaves negiratta false, so the player can click again and choose the
		// other reply.
		if (selectedOptionIndex == 0) 
		{
			yield return Msg ("身为勇者，却还要搭讪……", maidKao, NewNovelScreenMgr.FaceType.Right, true);
			DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
			App.instance.PlaySE(App.instance.okorareruSE);
			yield return Msg ("有干这种事的闲工夫，还不给我赶快去收集圣剑！！", maidKao, NewNovelScreenMgr.FaceType.Right, true);
			yield break;
		}

		yield return Msg ("没想到勇者会慰劳我……虽然心情有点复杂，但是很开心！", maidKao, NewNovelScreenMgr.FaceType.Right, true);
		negiratta = true;
	}
	public void OnDropMaid ()
	{
		Novel(DropMaid());
	}

	IEnumerator DropMaid ()
	{
		// After the clean sword has been given, further drops on the maid do nothing.
		if (kireinaKenGot) 
		{
			yield break;
		}

		bool useKitanaiken = stageScreenMgr.UseItem (kitanaiKenDef.itemName, true);
		if (!useKitanaiken) 
		{
			yield break;
		}

		// Without the earlier kind reply, the drop only gets the scolding below.
		if (negiratta) 
		{
			//能得到漂亮的剑
			yield return Msg ("这是什么？好脏啊。我帮你擦干净吧！", maidKao, NewNovelScreenMgr.FaceType.Right, true);
			yield return GetItem (kireinaKenDef);
			kireinaKenGot = true;
			yield break;
		}
		DOTween.Sequence ().Append (this.GetComponent<RectTransform> ().DOShakePosition (1.0f, 30)).Play ();
		App.instance.PlaySE(App.instance.okorareruSE);
		yield return Msg ("今天不上班！！不要妨碍女生的私生活！！", maidKao, NewNovelScreenMgr.FaceType.Right, true);
	}

	public void OnClickKen ()
	{
		Novel(ClickKen());
	}

	IEnumerator ClickKen ()
	{
		// The sword is hidden before GetItem starts, so it leaves the scene at once.
		ken.SetActive (false);
		yield return GetItem (kitanaiKenDef);
	}
}
