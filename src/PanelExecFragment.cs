/*
 * Shows the fragment-combine modal: Initialize stores the item and sets a fixed message, and for
 * chara items only it starts a coroutine that loads the stand texture if absent, waits for loading
 * and applies it to _charaTex.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// フラグメント結合演出モーダル
/// </summary>
public class PanelExecFragment : MonoBehaviour {

	// キャラ画像
	public UITexture		_charaTex;

	// メッセージテキスト
	public UILabel			_messageTxt;

	ItemDetail				_item;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(ItemDetail item)
	{
		_item				= item;

		if( item.type == TreasureKind.chara ){
			StartCoroutine( "LoadCharaTex" );
		}

		_messageTxt.text	= "フラグメント結合演出";
	}
	
	/// <summary>
	/// キャラクタ画像のロード
	/// </summary>
	IEnumerator LoadCharaTex()
	{
		string texName = TextureManager.GetPartyCharaStandFileName(_item.id);
		if (!TextureManager.Exists(texName)) {
			TextureManager.LoadPartyCharaStand(texName);
		}
		// Polls the manager's overall load state rather than this one texture, so it can also wait
		// on other pending loads.
		while (!TextureManager.IsLoadFinish()) {
			yield return null;
		}
		TextureManager.ApplyTo(_charaTex, texName, false);
	}

	/// <summary>
	/// 終了
	/// </summary>
	void OnDisable()
	{
		StopCoroutine( "LoadCharaTex" );
	}
}
