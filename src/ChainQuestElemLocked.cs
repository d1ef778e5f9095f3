/*
 * Fills the locked half of a quest cell. Refresh shows either a conditions area or a text for
 * quests that only need the previous episode. Inside the conditions area it shows either a raid
 * layout or a normal layout of up to three condition thumbnails. AnyConditionWithoutPreQuest and
 * _containRaidCondition on the DispChainQuestInfo decide which parts are active and which setter
 * runs.
 */
using UnityEngine;

/// <summary>
/// チェーンストーリー画面で、依存する子インスタンス
/// ロックされている状態のとき
/// </summary>
public class ChainQuestElemLocked : BaseObject
{
	[SerializeField] GameObject _goNullOpeningCondition;
	[SerializeField] GameObject _goNullNoCondition;

	[SerializeField] GameObject _goNullCondNormal;
	[SerializeField] GameObject _goNullCondRaid;

	//通常解放条件(最大3つ)
	[SerializeField] TextureController[] _texCtrCondArr;

	//襲来解放条件
	[SerializeField] ChromaPackMaskShaderHelper _chromaPackMaskShaderHelper;
	[SerializeField] TextureController _texCtrRaidTitle;

	//解放条件：前提クエストのみ
	[SerializeField] UILabel _labelOpenCondPreQuest;

	//============
	public void Refresh(DispChainQuestInfo diInfo)
	{
		//===条件を開放条件エリアに表示するか
		WidgetUtil.SafeSetActive(_goNullOpeningCondition, diInfo.AnyConditionWithoutPreQuest());
		WidgetUtil.SafeSetActive(_goNullNoCondition, ! diInfo.AnyConditionWithoutPreQuest());

		WidgetUtil.SafeSetActive(_goNullCondNormal, ! diInfo._containRaidCondition);
		WidgetUtil.SafeSetActive(_goNullCondRaid, diInfo._containRaidCondition);

		//===条件文を表示するか
		if ( diInfo.AnyConditionWithoutPreQuest() )
		{
			if ( diInfo._containRaidCondition )
			{
				SetRaidCondition(diInfo);
			}
			else
			{
				SetConditions(diInfo);
			}
		}
		else
		{
			SetNoCondition(diInfo);
		}
	}



	/// <summary>
	/// Sets a fixed title banner. Then, for each raid condition in the array, loads a small hero
	/// texture named from that condition's id into the same helper, one after another.
	/// </summary>
	void SetRaidCondition(DispChainQuestInfo diInfo)
	{
		//表示するバナーは固定
		if ( _texCtrRaidTitle != null )
		{
			string banner_name = "opt_gdt_title_0002";

			TextureManager.LoadTimeleapTexture(banner_name);
			_texCtrRaidTitle.LoadWaitAndSet(banner_name);
		}


		//表示するキャラバナーは条件の中にある襲来の中のキャラIDを使う。１つしかありえない
		if ( diInfo == null ) return;
		if ( _chromaPackMaskShaderHelper == null ) return;

		//なるべくNull対応を厚くしたいので、埋めておく
		QDCondition [] arr = diInfo._conditionArr;
		if ( arr == null ) return;
		foreach (QDCondition cond in arr)
		{
			if ( cond == null ) continue;

			//襲来の中のキャラID
			if ( cond.type == QDCondition.Type.raid )
			{
				string banner_name = TextureManager.GetHeroSmallFileName(cond.id);
				TextureManager.LoadHeroSmallTexture(banner_name);
				_chromaPackMaskShaderHelper.LoadWaitAndSet(banner_name);
			}
		}
	}

	/// <summary>
	/// Walks the three fixed controllers. Slot n shows condition n when it exists, and otherwise
	/// its texture is disabled, so with 2 conditions slot 2 is hidden. A slot turns grey only when
	/// the clear array has a false entry for it; missing clear data leaves it white.
	/// </summary>
	void SetConditions(DispChainQuestInfo diInfo)
	{
		if ( diInfo == null ) return;
		if ( _texCtrCondArr == null ) return;

		//なるべくNull対応を厚くしたいので、埋めておく
		QDCondition [] arr = diInfo._conditionArr;
		if ( arr == null ) return;

		for ( int n=0; n<_texCtrCondArr.Length; ++n )
		{
			TextureController texCtr = _texCtrCondArr[n];
			if ( texCtr == null ) continue;

			if ( n < arr.Length )
			{
				texCtr.EnableUITexture(true);

				//テクスチャ設定
				QDCondition cond = arr[n];
				ChainStoryUtil.SetConditionTexture(texCtr, cond);

				//クリア済かいなか
				Color color = Color.white;
				bool [] clearArr = diInfo._conditionClearArr;
				if ( clearArr != null && n < clearArr.Length && ! clearArr[n] )
				{
					color = Color.gray;
				}
				WidgetUtil.SafeSetColorWidget(texCtr._uiTex, color);
			}
			else
			{
				texCtr.EnableUITexture(false);
			}
		}
	}

	void SetNoCondition(DispChainQuestInfo diInfo)
	{
		// Names the preceding episode, so episode 4 with a null unit gives 3話クリアのみで開放.
		string str = string.Format("{0}{1}クリアのみで開放", diInfo._episodeNum-1, ((diInfo._unit != null) ? diInfo._unit : "話"));
		WidgetUtil.SafeSetLabel(_labelOpenCondPreQuest, str);
	}

	/// <summary>
	/// Child names for the no-condition area are looked up with a trailing space, matching that
	/// exact spelling in the prefab hierarchy.
	/// </summary>
	void Reset()
	{
		_goNullOpeningCondition = WidgetUtil.FindChildGameObject(cachedGameObject, "null_OpeningCondition");
		_goNullNoCondition = WidgetUtil.FindChildGameObject(cachedGameObject, "null_NoCondition ");

		_goNullCondNormal = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Condition_00");
		_goNullCondRaid = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Condition_01");

		//通常解放条件
		_texCtrCondArr = new TextureController[3];
		_texCtrCondArr[0] = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_OpeningCondition/null_Condition_00/TextureCondition0");
		_texCtrCondArr[1] = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_OpeningCondition/null_Condition_00/TextureCondition1");
		_texCtrCondArr[2] = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_OpeningCondition/null_Condition_00/TextureCondition2");

		//襲来解放条件
		_chromaPackMaskShaderHelper = WidgetUtil.FindChildByPath<ChromaPackMaskShaderHelper>(cachedTransform, "null_OpeningCondition/null_Condition_01/Panel/TextureCondition_Raid");
		_texCtrRaidTitle = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_OpeningCondition/null_Condition_01/Panel/Texture_title");

		//解放条件：前提クエストのみ
		_labelOpenCondPreQuest = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_NoCondition /Label");
	}
}
