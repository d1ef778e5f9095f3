// ------------------------------------------
// 自動編成パネルスクリプト
// ------------------------------------------
using UnityEngine;

// ------------------------------------------
// 自動編成パネルクラス
// ------------------------------------------
public class PanelAutoEdit : MonoBehaviour
{
	// NGUIコンポーネント
	public UIEventTrigger    _evTriggerReturn;		// 戻るボタン用イベントトリガー
	public UIEventTrigger    _evTriggerEditPartyHp;	// HP編成ボタン用イベントトリガー
	public UIEventTrigger    _evTriggerEditPartyAtk;	// ATK編成ボタン用イベントトリガー
	public UITweener         _tweener;                // トゥイーン

	public UISprite          _bgSpr;		            // [tmp] 黒背景

	// 初期化パラメータ
	public class InitDesc
	{
		public System.Action  _onClickReturnCB;
		public System.Action  _onClickEditPartyHpCB;
		public System.Action  _onClickEditPartyAtkCB;
	}
	/// <summary>
	/// Set by Initialize. The click handlers check it for null before using it.
	/// </summary>
	public InitDesc  _initDesc;
	

	/// <summary>
	/// Gates all three click handlers. It is false from Initialize or Dismiss until Open runs, so
	/// clicks during either animation are ignored.
	/// </summary>
	bool                     _bValid;                    // 有効状態（false：アニメーション中）


	//------------------------------------------------------------------------//
	//----- Unityデフォルト関数	
	//------------------------------------------------------------------------//

	// Awake
	void Awake()
	{
		// イベントハンドラの登録
		_evTriggerReturn.onClick.Add(new EventDelegate(EventClickReturn));
		_evTriggerEditPartyHp.onClick.Add(new EventDelegate(EventClickEditPartyHp));
		_evTriggerEditPartyAtk.onClick.Add(new EventDelegate(EventClickEditPartyAtk));
		
		// トゥイーンを初期化
		_tweener.ResetToBeginning();
	}


	//------------------------------------------------------------------------//
	//----- パブリック関数	
	//------------------------------------------------------------------------//

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(InitDesc desc)
	{
		// 変数の初期化
		_bValid                 = false;
		// The background stays hidden until Open shows it at the end of the fade-in.
		_bgSpr.enabled = false;		// [tmp] 黒わくを非表示

		_initDesc = desc;
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public void BringIn()
	{
		gameObject.SetActive(true);
		// Open runs when the forward tween finishes and enables clicks, so the panel is visible
		// but ignores clicks until the fade-in ends.
		_tweener.SetOnFinished(Open);
		_tweener.PlayForward();
	}

	/// <summary>
	/// 非表示開始
	/// </summary>
	public void Dismiss()
	{
		// 変数の初期化
		_bValid                 = false;
		_bgSpr.enabled = false;		// [tmp] 黒わくを非表示

		// Hide runs when the reverse tween finishes, so the object is deactivated only after the
		// fade-out has played.
		_tweener.SetOnFinished(Hide);
		_tweener.PlayReverse();
	}


	//------------------------------------------------------------------------//
	//----- プライベート関数	
	//------------------------------------------------------------------------//

	/// <summary>
	/// 表示完了
	/// </summary>
	void Open()
	{
		_bValid                 = true;
		_bgSpr.enabled  = true;		// [tmp] 黒わくを表示

		// Unregisters Open so that a later finish of the tween does not enable clicks again.
		// Dismiss registers Hide in its place.
		_tweener.RemoveOnFinished(new EventDelegate(Open));
	}

	/// <summary>
	/// 非表示完了
	/// </summary>
	void Hide()
	{
		_tweener.RemoveOnFinished(new EventDelegate(Hide));
		// This is done last, after the handler is removed. BringIn reactivates the object before
		// playing the tween again.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// クリック：戻る
	/// </summary>
	void EventClickReturn()
	{
		// All three must hold: the panel must be fully shown and Initialize must have supplied
		// this callback. Otherwise the click does nothing, not even the sound.
		if ( _bValid && _initDesc != null && _initDesc._onClickReturnCB != null )
		{
			// キャンセルSE
			Sound.SE.PlaySE(PartyConstants.kSeCancel);

			// Dismiss runs before the callback, so _bValid is already false and a second click
			// during the fade-out is blocked.
			Dismiss();
			_initDesc._onClickReturnCB();
		}
	}

	/// <summary>
	/// クリック：HP重視で編成する
	/// </summary>
	void EventClickEditPartyHp()
	{
		// Same gate as the return button, with the HP callback required.
		if ( _bValid && _initDesc != null && _initDesc._onClickEditPartyHpCB != null )
		{
			// 編成するSE
			Sound.SE.PlaySE(PartyConstants.kSeFix);

			Dismiss();
			_initDesc._onClickEditPartyHpCB();
		}
	}

	/// <summary>
	/// クリック：ATK重視で編成する
	/// </summary>
	void EventClickEditPartyAtk()
	{
		if ( _bValid && _initDesc != null && _initDesc._onClickEditPartyAtkCB != null )
		{
			// 編成するSE
			Sound.SE.PlaySE(PartyConstants.kSeFix);

			Dismiss();
			// As with the other buttons, the ATK callback runs after Dismiss has started the
			// reverse tween.
			_initDesc._onClickEditPartyAtkCB();
		}
	}
}
