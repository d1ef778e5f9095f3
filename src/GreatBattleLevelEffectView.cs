/*
 * Shows the current battle level from the last response, plays a level-up or level-down clip, and
 * on the first frame with no clip playing calls the optional finish callback and destroys its own
 * game object.
 */
using UnityEngine;
using GreatBattle;

public class GreatBattleLevelEffectView : BaseObject {

	[SerializeField] private UILabel _textLevel = null;
	[SerializeField] private Animation _anim = null;
	private System.Action _onFinishedCallback = null;

	/// <summary>
	/// 起動
	/// </summary>
	private void Start()
	{
		_textLevel.text = MetaDataManager.GetInstance().lastResponse.battle_lv_current.ToString();
	}

	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="isUp">レベル上昇アニメーションならtrue。下降ならfalse。</param>
	/// <param name="onFinishedCallback">終了時に呼び出されるコールバック関数</param>
	public void Play(bool isUp, System.Action onFinishedCallback = null)
	{
		_onFinishedCallback = onFinishedCallback;

		string animClipName = (isUp) ? "gbt_effect_lvup" : "gbt_effect_down";
		_anim.Play(animClipName);
	}


	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// 再生終了したら破棄する
		if (_anim.isPlaying == false)
		{
			if (_onFinishedCallback != null)
			{
				_onFinishedCallback();
			}
			// Checked every frame, so if no clip is playing when Update first runs, the object is
			// destroyed straight away.
			Destroy(this.cachedGameObject);
		}
	}
}
