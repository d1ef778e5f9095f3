/*
 * Displays a hint line for the player's current square and slides it in and out with a position
 * tween. Initialize subscribes to the player's stop and idle events: stopping refreshes the hint
 * from the hint pack, and idling replaces it with a random message from the current battle's dice
 * character data. Show can delay the slide-in by a wait time that Update counts down.
 */
using UnityEngine;
using GreatBattle;
using System;


public class GreatBattleMapHintsView : BaseObject
{

	/// <summary>
	/// ヒントテキストオブジェクト
	/// </summary>
	[SerializeField] private UILabel _textView;

	/// <summary>
	/// 表示アニメーション
	/// </summary>
	private TweenPosition _tween;

	/// <summary>
	/// ヒントパック
	/// </summary>
	private MapHints _hints;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	Player _player;

	/// <summary>
	/// 表示待機時間
	/// </summary>
	float _waitTime;


	/// <summary>
	/// 初期化時のデフォルト文字
	/// </summary>
	private readonly string DEFAULT_MESSAGE = "...";

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		SetHintText();
		_tween = this.GetComponent<TweenPosition>();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		if (_waitTime > 0) {
			_waitTime -= UnityEngine.Time.deltaTime;
			// Reverse play slides the hint in once the wait runs out, matching Show; Hide plays
			// the tween forward.
			if (_waitTime <= 0 && _tween != null) {
				_tween.PlayReverse();
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="hint">ヒント</param>
	public void Initialize(MapHints hint, Player player )
	{
		_hints = hint;
		_player = player;
		// Handlers are added on every call, so calling Initialize twice subscribes twice.
		_player.OnStopped += OnPlayerAdvanced;
		_player.OnTimeElaspedWithoutAction += OnTimeElaspedWithoutAction;
	}

	/// <summary>
	/// プレイヤー進軍完了時
	/// </summary>
	void OnPlayerAdvanced()
	{
		// ヒントの表示はスタート地点に戻るなど、非表示になる時のみ必要に応じて考慮する
		// マスが風で開かれた時はヒントのテキストを変えない
		if( _player.square.IsFlatten() )
		{
			return;
		}
		SetHintText();
	}
	
	/// <summary>
	/// 放置を検出した時用のイベントメソッド。
	/// </summary>
	void OnTimeElaspedWithoutAction()
	{
		if( _textView == null )
		{
			return;
		}

		// スタート地点にいる場合は表示しない
		if( _player.square.isStartPoint )
		{
			return;
		}

		int diceShimatoraId = DataManager.greatBattle.GetSetting( MetaDataManager.GetInstance().GetCurrentGreatBattleId() ).dice_shimatora_id;
		GreatBattle.MasterData.Shimatora shimatoraData = DataManager.greatBattle.GetShimatora( diceShimatoraId );

		// 現在回しているシマトラの、usable_messageがtrueのメッセージを検索
		// -> 現状はユーザー周回数に依存したメッセージ群を保持していないので、 リストを選出する条件はナシ。
		int usableCount = shimatoraData.messages.Length;

		// 当該リストからメッセージをランダムに選出
		// -> 現状は1リストにつき1メッセージしか保持していないので、リスト番号で抽選する。
		var random = new System.Random();
		// Next(n) returns a value from 0 to n-1, so each message has an equal chance.
		int randomListNo = random.Next( usableCount );
		GreatBattle.MasterData.ShimatoraMessage messageContent = shimatoraData.messages[randomListNo];

		// マスタからテキストを取得し、UILabelへセットする
		string messageText = messageContent.message;

		// 空文字を置き換える
		if( messageText.Length == 0 )
		{
			// A zero-length message falls back to the default ellipsis text.
			_textView.text = DEFAULT_MESSAGE;
		}
		else
		{
			_textView.text = messageText;
		}
	}

	/// <summary>
	/// ヒントテキストにヒント情報をセットする
	/// </summary>
	private void SetHintText()
	{
		if (_textView == null || _hints == null || _player == null || _player.square == null)
		{
			return;
		}

		// プレイヤーの現在地IDでテキスト取る
		string hintText = _hints.Get( _player.square.id ).text;

		if( hintText.Length == 0 )
		{
			_textView.text = DEFAULT_MESSAGE;
		}
		else
		{
			_textView.text = hintText;
		}
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="waitTime">表示待機時間</param>
	public void Show( float waitTime = 0, EventDelegate.Callback callback = null )
	{
		_waitTime = waitTime;

		if ( _tween != null )
		{
			// With no wait the hint slides in now; otherwise Update starts it when the wait ends,
			// and the finish callback is set in both cases.
			if( _waitTime <= 0 )
			{
				_tween.PlayReverse();
			}
			_tween.SetOnFinished( callback );
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		// Clearing the wait cancels a pending delayed slide-in before sliding out.
		_waitTime = 0;
		if ( _tween != null )
		{
			_tween.PlayForward();
		}
	}
}
