using UnityEngine;
using System;

/// <summary>
/// Outer encounter screen. It only activates when the info view holds both a player and an enemy.
/// </summary>
public class GreatBattleEncountView : BaseObject
{
	/// <summary>
	/// バトル情報ビュー
	/// </summary>
	[SerializeField] GreatBattleEncountInfoView _infoView;

	/// <summary>
	/// プレイヤー情報
	/// </summary>
	GreatBattle.Player _player = null;

	/// <summary>
	/// 初期化する。
	/// </summary>
	/// <param name="player">プレイヤー情報</param>
	public void Initialize( GreatBattle.Player player )
	{
		_player = player;

		_infoView.Initialize( _player );
	}

	/// <summary>
	/// 構築時
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// 開始時
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// バトル開始ボタン押下時のコールバックを登録する。
	/// </summary>
	/// <param name="callback">モード終了コールバック</param>
	public void RegisterBattleStartCallback( System.Action callback )
	{
		_infoView.RegisterBattleStartCallback( callback );
	}

	/// <summary>
	/// エネミー情報を更新する。
	/// </summary>
	/// <param name="enemy">敵情報</param>
	public void UpdateBattleEncountInfo( GreatBattle.Enemy enemy )
	{
		_infoView.UpdateData( enemy );
	}

	/// <summary>
	/// 表示する
	/// </summary>
	public void Show()
	{
		// Already visible: returning here avoids replaying the intro and rebuilding the model.
		if( gameObject.activeSelf )
		{
			return;
		}

		// If the data is not ready, the screen stays hidden and Show can be called again later.
		if( _infoView.IsPrepared() ) {
			gameObject.SetActive( true );
			_infoView.Show();
			// The model is created only when none exists, so repeated Show/Hide cycles do not
			// stack models.
			this.Show3DModel();
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Hide()
	{
		if( !gameObject.activeSelf )
		{
			return;
		}
		// Hiding also destroys the 3D model, so it is not left drawn on the front view.
		gameObject.SetActive( false );
		_infoView.Hide();
		this.Hide3DModel();
	}

	/// <summary>
	/// 3D表示
	/// </summary>
	public void Show3DModel()
	{
		if( _infoView.Is3DModelEmpty() )
		{
			_infoView.SetEnemy3DModel();
		}
	}

	/// <summary>
	/// 3D非表示
	/// </summary>
	public void Hide3DModel()
	{
		_infoView.Clear3DView();
	}

	/// <summary>
	/// マップ画面に戻るボタンが押下された
	/// </summary>
	public void OnMapButtonClicked()
	{
		GreatBattle.ViewManager.GetInstance().HideBattleEncountView();
	}
}
