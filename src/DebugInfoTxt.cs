/*
 * Drives five NGUI labels placed at the screen corners for debug output. Start reads the revision
 * string, clears every label and sets the static _dispDebugInfo flag. When DrawDebugText is
 * called, it writes the milliseconds since its previous call, the frame number and a server time
 * string to the top-left label.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 2Dデバッグ情報表示
/// </summary>
public class DebugInfoTxt : MonoBehaviour
{
	const float updateInterval = 0.5f;
	
	public UILabel _txtTopLeft;           // 左上のテキスト
	public UILabel _txtTopRight;          // 右上のテキスト
	public UILabel _txtBtmLeft;           // 左下のテキスト
	public UILabel _txtBtmRight;          // 右下のテキスト
	public UILabel _txtBtmRight2;         // 右下の下のテキスト

	private  bool m_bInit = false;
	private string m_svnRevision = string.Empty;
	
	
	public bool _dispCollision = false;
    public bool _updateCollision;
	/// <summary>
	/// Static, so one flag is shared by all instances and can be read without a reference.
	/// </summary>
	public static bool _dispDebugInfo = false;

	private List<DebugDraw> _collisions = new List<DebugDraw>();

	
	/// <summary>
	/// Started at construction. DrawDebugText stops, reads and restarts it, so each reading covers
	/// the span between two calls.
	/// </summary>
	private System.Diagnostics.Stopwatch _sw = System.Diagnostics.Stopwatch.StartNew();

	/// <summary>
	/// Initialization.
	/// </summary>
	public void Start()
	{
        // The labels must all be assigned before Start, since TextInit writes to each of them.
        m_svnRevision = AppInit.Revision;
		m_bInit = true;
		TextInit();
        _updateCollision = true;	
        _dispDebugInfo = true;	
	}


	/// <summary>
	/// Text初期化
	/// </summary>
	void TextInit()
	{
		_txtTopLeft.text     = string.Empty;
		_txtTopRight.text    = string.Empty;
		_txtBtmLeft.text     = string.Empty;
		_txtBtmRight.text    = string.Empty;
		_txtBtmRight2.text   = string.Empty;
	}



	/// <summary>
	/// 全Text表示非表示
	/// </summary>
	/// <param name="flag"></param>
	void TextEnabled( bool flag )
	{
		_txtTopLeft.enabled    = flag;
		_txtTopRight.enabled   = flag;
		_txtBtmLeft.enabled    = flag;
		_txtBtmRight.enabled   = flag;
		_txtBtmRight2.enabled  = flag;
	}


	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
	}



    /// <summary>
    /// デバック文字列
    /// </summary>
    private void DrawDebugText()
    {
        _sw.Stop();
       	
        // Ticks are converted through Frequency to microseconds in long arithmetic, then divided
        // by 1000 to give milliseconds with a fraction. For example, 250000 ticks at 10 MHz gives
        // 25000 µs, shown as 25.000ms.
        float ms = (_sw.ElapsedTicks * 1000L * 1000L / System.Diagnostics.Stopwatch.Frequency) / 1000.0f;
        _sw.Reset();
        _sw.Start();

        string time = string.Empty;

        time = DataManager.getTimeString(DataManager.getServerTime(),false,false);
        _txtTopLeft.text =  string.Format("{0:f3}ms Frame{1}\n{2}",
               ms,
               Time.frameCount.ToString(),
               time);
    }



    /// <summary>
    /// 2d collision
    /// </summary>
    private void DrawDebugCollision()
    {
    }


}
