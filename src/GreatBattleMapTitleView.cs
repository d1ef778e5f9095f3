using UnityEngine;
using GreatBattle;

public class GreatBattleMapTitleView : BaseObject
{

	/// <summary>
	/// タイトルテキストオブジェクト
	/// </summary>
	[SerializeField] private UILabel _textView;

	/// <summary>
	/// The title is kept so Start can apply it if Initialize ran before the label was usable.
	/// </summary>
	private string _title = string.Empty;

	/// <summary>
	/// 起動
	/// </summary>
	private void Start()
	{
		_textView.text = _title;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="title">タイトル</param>
	public void Initialize(string title)
	{
		_title = title;

		// The label may be unassigned at this point. Start applies the stored title later.
		if( _textView != null )
		{
			_textView.text = _title;
		}
	}
}
