/*
 * Shows the player's battle level as text on a copper, silver or gold base chosen by level, plus a
 * max-level marker. Start and Initialize both refresh the display, and nothing is drawn until a
 * player has been given.
 */
using UnityEngine;
using GreatBattle;

public class GreatBattleLevelView : BaseObject
{

	[SerializeField] private UILabel _textView;
	[SerializeField] private GameObject _battleLevelMax;

	[SerializeField] private GameObject _baseCopper;
	[SerializeField] private GameObject _baseSilver;
	[SerializeField] private GameObject _baseGold;

	[SerializeField] private Animation _maxAnimation;

	private Player _player;

	private int _showedLevelNum = -1;

	/// <summary>
	/// 起動
	/// </summary>
	void Start()
	{
		InitializeBattleLevel();
	}

	/// <summary>
	/// 初期化する。
	/// </summary>
	/// <param name="player">プレイヤー</param>
	public void Initialize( Player player )
	{
		_player = player;
		InitializeBattleLevel();
	}

	/// <summary>
	/// レベルの表示を初期化する
	/// </summary>
	public void InitializeBattleLevel()
	{
		if (_player == null) {
			return;
		}

		int level = _player.GetBattleLevel();

		_battleLevelMax.SetActive( _player.IsMaxBattleLevel() );

		SetBattleLevel(level);
	}

	/// <summary>
	/// 決戦レベルの描画オブジェクトを取得する
	/// </summary>
	public GameObject GetBattleLevelObject()
	{
		if( _textView == null )
		{
			return null;
		}
		return _textView.gameObject;
	}

	/// <summary>
	/// 決戦レベルを設定する
	/// </summary>
	private void SetBattleLevel(int level)
	{
		_textView.text = level.ToString();

		// Thresholds come from GreatBattleDifficultElem: at or below Silver shows copper, above
		// Silver up to Gold shows silver, and above Gold shows gold, so exactly one base is
		// active.
		if (level <= GreatBattleDifficultElem.Silver)
		{
			_baseCopper.SetActive(true);
			_baseSilver.SetActive(false);
			_baseGold.SetActive(false);
		}
		else if (GreatBattleDifficultElem.Silver < level && level <= GreatBattleDifficultElem.Gold)
		{
			_baseCopper.SetActive(false);
			_baseSilver.SetActive(true);
			_baseGold.SetActive(false);

		}
		else if (GreatBattleDifficultElem.Gold < level)
		{
			_baseCopper.SetActive(false);
			_baseSilver.SetActive(false);
			_baseGold.SetActive(true);
		}

		_showedLevelNum = level;
	}
}
