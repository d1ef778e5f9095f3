// ----------------------------------------------------------
// カード錬成パネルスクリプト
// オートパーティ実行時にカードの錬成と編成を行う
// ----------------------------------------------------------
using UnityEngine;

//----------------------------------------------------------
// カード錬成パネルクラス
//----------------------------------------------------------
public class PanelCardCompose : MonoBehaviour
{
	// NGUIコンポーネント
	public GameObject       _nullComposeEffect;
	public GameObject       _nullExpGauge;
	public UIEventTrigger   _evTrigger;
	public UITweener        _tween;
	
	// パネル状態
	private enum State
	{
		LoadWait = 0,		// ロード待ち
		FadeWait,			// フェードイン・アウト待ち
		Idle,				// 待機
		End,				// 終了
	}
	
	private CardComposeEffect _cardCompose;		// 錬成クラス
	/// <summary>
	/// Moves from LoadWait to FadeWait once the effect has loaded, then to Idle when the fade-in
	/// ends, then to End after exit. Update and the tween callback never leave End; only
	/// StartCompose resets the state.
	/// </summary>
	private State            _state;			// パネルの状態
	
	// 初期化パラメータ
	public class InitDesc
	{
		public PartyManager _partyMgr;
		public System.Action  _onClickExitCB;
	}
	private InitDesc _initDesc;
	
	
	//----------------------------------------------------------
	// Unityデフォルト関数	
	//----------------------------------------------------------	
	
	//　初期化
	void Awake()
	{
		_cardCompose = null;

		// フェードアウトのイベント関数を登録
		EventDelegate.Set(_tween.onFinished, TweenEventReceiver);
		
		// 状態を初期化
		_state = State.LoadWait;
	}

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
	}
	
	//----------------------------------------------------------
	// パブリック関数	
	//----------------------------------------------------------	
	
	/// <summary>
	/// 錬成開始
	/// </summary>
	public void StartCompose()
	{
		// 状態を初期化
		_state = State.LoadWait;
		
		// 錬成エフェクトを作成
		if ( _cardCompose == null )
		{
			// Created once under _nullComposeEffect and cached in _cardCompose, so repeated
			// StartCompose calls reuse the same effect.
			GameObject go = (GameObject)NGUITools.AddChild(_nullComposeEffect, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/Rev_compose/Null_Rev_Compose") as GameObject);
			_cardCompose = go.GetComponent<CardComposeEffect>();
		}

		// カード錬成情報取得
		_cardCompose.SetInfo();
	}
	
	
	//----------------------------------------------------------
	// Unityデフォルト関数	
	//----------------------------------------------------------	
	
	// 更新
	void Update()
	{
		switch ( _state )
		{
		case State.LoadWait:				// ロード待ち
			// Polled every frame. While the effect is missing or still loading, the panel stays in
			// LoadWait.
			if ( _cardCompose != null && _cardCompose.IsLoadDone() )
			{
				// プログレスアイコン表示終了
				SequenceManager.ShowProgressIcon(false);
		
				// フェードイン開始
				_tween.ResetToBeginning();
				// Awake bound the tween's onFinished to TweenEventReceiver, so the end of this
				// fade-in is what advances the state.
				_tween.PlayForward();
				
				_state = State.FadeWait;
			}
			break;

		// _cardCompose needs no null check here, because Idle is only reached through FadeWait
		// after the non-null check in LoadWait.
		case State.Idle:					// 待機
			// 錬成終了
			if ( _cardCompose.IsEnd() )
			{
				// LvUp表示が残っている場合は非表示にしておく
				if ( LevelUpWindow.IsShow() )
				{
					LevelUpWindow.Hide();
				}

				// The exit callback is optional. The state becomes End either way, so later frames
				// do not call it again.
				if ( _initDesc != null && _initDesc._onClickExitCB != null )
				{
					_initDesc._onClickExitCB();
				}

				_state = State.End;				
			}
			break;
		}
	}
	
	//----------------------------------------------------------
	// プライベート関数		
	//----------------------------------------------------------

	/// <summary>
	/// トゥイーンのイベント通知
	/// </summary>
	void TweenEventReceiver()
	{
		switch ( _state )
		{
		// Finish events in any other state are ignored, so only the fade-in started from LoadWait
		// starts the composition.
		case State.FadeWait:				// フェードイン・アウト待ち
			// 待機状態に移行
			_state = State.Idle;
			
			// 錬成開始
			_cardCompose.StartCompose();
			break;
		}
	}
}
