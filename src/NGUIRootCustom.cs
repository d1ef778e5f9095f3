/*
 * Fits an NGUI UIRoot to the current screen. On tablet-sized screens the UI height comes from a
 * clamped width and the screen aspect; on smaller screens it is fixed at 640. InitNGUIRoot should
 * run before any instance's Awake, because Awake calls CalcUIScale at once and that reads the
 * static flag InitNGUIRoot sets. Until then the flag stays true.
 */
using UnityEngine;

/// <summary>
/// あくまでUIの制作時に縦幅固定(※解像度4:3固定)として制作していたものを、縦長端末では横幅を広げて対応する用の処理
/// </summary>
[ExecuteInEditMode]
public class NGUIRootCustom : MonoBehaviour {

	const float kTabletInchCriteria = 6f;	// インチ数がこれ以上だとタブレットとみなす(すこし狭く、7インチタブレットだと約5.65で上手く判定出来ない、逆に8インチだと広く判定してしまう)

	private UIRoot _uiRoot;

	public	int		_minimumWidth	= 960;		// この値以下の場合には横幅はfixedWidthの値とする
	public	int		_maximumWidth	= 1136;		// この値を超えた場合にはmaximumWidthの値を横幅として処理する
	public	int		_manualWidth	= 960;

	// 端末がタブレットか否か 
	private static bool		_bVariableHeight	= true;


	/// <summary>
	/// NGUIRootの初期化 
	/// </summary>
	public static void InitNGUIRoot() {
		_bVariableHeight	= NGUIRootCustom.IsTablet();
	}

	/// <summary>
	/// タブレット端末か否か 
	/// </summary>
	/// <returns>
	///		true	: タブレット/大きめの端末
	///		false	: モバイル端末
	/// </returns>
	public static bool IsTablet()
	{
		float	dpi	= Screen.dpi;
		
		// dpi値がOSから返されない場合、定番値96dpiで代用する
		if (dpi == 0f) {
			dpi = 96f;
		}
		
		// 横幅、高さそれぞれの二乗和のルート = 画面のpixel.距離
		// 上記の計算を各dpi数で割り、画面の物理的な距離(inch)を算出する
		// ※ 高精度な値取得については,AppPopupWindow.IsTablet参照
		float	inch_length	= Mathf.Sqrt((float)Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
		
		// Example: 1136x640 at 326 dpi gives about 1304 pixels of diagonal, or 4.0 inches, so
		// false; 1920x1080 at the 96 dpi fallback gives about 22.9 inches, so true.
		return inch_length >= kTabletInchCriteria;
	}

	// Use this for initialization
	void Awake () 
	{
		// 必要なコンポーネントの取得
		_uiRoot		= GetComponent<UIRoot>();
		CalcUIScale();
	}

	void Start()
	{
		if( _uiRoot == null ) {	// エディタのみで発生する???
			_uiRoot	= GetComponent<UIRoot>();
		}
	}
	
	/// <summary>
	/// UIのスケールを計算する
	/// </summary>
    public void CalcUIScale(){

		// _uiRootが存在しない場合は強制終了
		if( _uiRoot ){

			// The two locals hold the swapped screen sizes, so for a 2048x1536 screen screenHeight
			// is 2048 and screenWidth is 1536.
			int	screenWidth	= Screen.height;
			int screenHeight = Screen.width;

			if (_bVariableHeight) 
			{
				// Continuing that example, the width clamps to 1136 and the height becomes
				// 1536/2048*1136 = 852, unless minimumHeight is larger.
				int		_width		= Mathf.Clamp( screenHeight, _minimumWidth, _maximumWidth );

				// 高さを変動させて横幅固定としている(※Windows版で高さ固定/縦幅基準にしていた頃は、この計算は存在しなかった)
				int		_uiHeight	= Mathf.Max(
										(int)((float)screenWidth / (float)screenHeight	* _width),
										_uiRoot.minimumHeight
									);

				if( _uiRoot.manualHeight != _uiHeight ){	// 値が違う場合のみ
					// マニュアルハイト=調整したUIのハイト
					// 調整後の端末横幅 * 調整前の端末横幅 / 調整前の端末の高さ
					_uiRoot.manualHeight = Mathf.Max(
											(int)((float)screenWidth / (float)screenHeight * _width),
											_uiRoot.minimumHeight
									);
				}
			}
			else
			{
				_uiRoot.manualHeight	= 640;
			}

			// This is the width that matches the chosen height at the real aspect, e.g. 1136x640
			// with height 640 gives 1136.
			_manualWidth			= (int)(((float)Screen.width / (float)Screen.height) * (float)_uiRoot.manualHeight);
			_uiRoot.scalingStyle	= UIRoot.Scaling.Constrained;
		}
    }
}
