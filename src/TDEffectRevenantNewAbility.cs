/*
 * Plays the new-ability presentation for a character. RefreshAndPlay loads the character stand
 * into the main and shadow textures and sets the ability labels, then starts CoEffect. CoEffect
 * plays the in clip, which a tap skips to its end, and loops until a tap. It then plays the out
 * clip and sets Done. OnClickScreen is the tap input that moves the coroutine on through
 * _onClickScreen, and callers poll IsDone to learn when the sequence is over.
 */
using System.Collections;
using UnityEngine;

// レヴナント強化
public class TDEffectRevenantNewAbility : BaseObject
{
	// プレファブのAssets/~/**.prefab部分
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/Panel_Map_Get_RevAbility";

	private const string kAnimNewAbiIn   = "Map_Get_Ability_in";
	private const string kAnimNewAbiLoop = "Map_Get_Ability_loop";
	private const string kAnimNewAbiOut  = "Map_Get_Ability_out";

	private enum State
	{
		Anim, WaitTap, Done,
	};

	// Unity セットアップ項目ここから
	[SerializeField] private TextureController _texCtr = null;
	[SerializeField] private TextureController _texCtrShadow = null;
	[SerializeField] private UILabel _labelAbilityName = null;
	[SerializeField] private UILabel _labelAbilityNameShadow = null;
	[SerializeField] private UILabel _labelAbilityExplanation = null;
	[SerializeField] private Animation _animCtr = null;
	// Unity セットアップ項目ここまで

	private State _state = State.Anim;

	// タップチェック
	private bool _onClickScreen = false;

	public bool IsDone()
	{
		return _state == State.Done;
	}

	// キャラクターIDとアビリティ情報から設定して演出を再生する
	public void RefreshAndPlay(abilityParameter param, int cid)
	{
		// The texture is requested once when either controller exists; both controllers use the
		// same name.
		if (_texCtr != null || _texCtrShadow != null)
		{
			// ロード＆セット
			string texName = TextureManager.GetPartyCharaStandFileName(cid);
			TextureManager.LoadPartyCharaStand(texName);
			if (_texCtr != null)
			{
				_texCtr.SetMainTexture(null);
				_texCtr.LoadWaitAndSet(texName);
			}
			if (_texCtrShadow != null)
			{
				_texCtrShadow.SetMainTexture(null);
				_texCtrShadow.LoadWaitAndSet(texName);
			}
		}
		if (param != null)
		{
			WidgetUtil.SafeSetLabel(_labelAbilityName, param.name);
			WidgetUtil.SafeSetLabel(_labelAbilityNameShadow, param.name);
			WidgetUtil.SafeSetLabel(_labelAbilityExplanation, param.text);
		}
		StartCoroutine(CoEffect());
	}

	private IEnumerator CoEffect()
	{
		// Without an Animation the sequence finishes at once and no tap is needed.
		if (_animCtr == null)
		{
			_state = State.Done;
			yield break;
		}

		_animCtr.Play(kAnimNewAbiIn);
		_state = State.Anim;

		// タップによるアニメスキップ
		_onClickScreen = false;
		while (_animCtr.isPlaying)
		{
			if (_onClickScreen)
			{
				// Jumps the in clip to its end and leaves the wait loop.
				_animCtr.SeekNormalized(1);
				break;
			}
			yield return null;
		}

		// タップ待ち
		_animCtr.Play(kAnimNewAbiLoop);
		_state = State.WaitTap;
		// Cleared again so the tap that skipped the in clip does not also end the loop; two taps
		// are needed in that case.
		_onClickScreen = false;
		while (!_onClickScreen)
		{
			yield return null;
		}

		// out演出
		_animCtr.Play(kAnimNewAbiOut);
		// Done is set only after the out clip ends, so a caller polling IsDone does not remove the
		// object mid-animation.
		while (_animCtr.isPlaying)
		{
			yield return null;
		}
		_state = State.Done;
	}

	public void OnClickScreen()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickScreen = true;
	}
}
