using UnityEngine;

/**
*	RenderLayerの管理
*/
public static class RenderLayer {

	//
	// レイヤーIDの定義
	//
	public enum ID
	{
		/// <summary>
		/// The values must match Unity's layer indices 0 to 20. Inserting a member shifts every
		/// later layer number.
		/// </summary>
		Default	= 0,
		TransparentFX, 
		IgnoreRaycast,
		Layer3,			// ここはResourcePathで使っているようだ。
		Water,
		UI,				// UI関係はここ。Shaderでの指定がこの番号を使っている
		Layer6,
		Layer7,
		noShadow,		// シャドウ無し。カメラ射影しない。
		GUI,			// OLD GUI
		NoLight,		// ライティングしないキャラクタ
		Player,			// キャラの移動など含めアプリ側での調整対象カメラのレイヤー
		Effect,			// エフェクト用
		BackGround,     // 背景用
        SystemWindow,   // システムウィンドウ用
        LoadingWheel,   // 通信中Loading
        WebDialog,      // Web表示のダイアログ
        Debug,          // デバッグ用
        InfoWindow,     // インフォウィンドウ
        Event,          // イベントスプライト用
        LevelUp,        // レベルアップ用
	};

	public static int GetLayerMask( ID e )
	{
		// Layers must stay below 32, since int has 32 bits and C# uses only the low five bits of
		// the shift amount.
		return ( 1 << (int)e );
	}

	public static int GetLayerMask( ID[] arr )
	{
		int mask = 0;
		for( int l=arr.Length,i=0; i<l; i++)
		{
			// Masking with 0x1F keeps the shift in 0 to 31, so an out-of-range value wraps around.
			// An empty array gives 0, which means no layers.
			mask |=( 1 << ( (int)arr[i] & 0x1F ) );
		}
		return mask;
	}
}
