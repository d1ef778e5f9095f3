public class daAreaInfo
{
	public int		areaId		;//(required) :int     = 1 # エリアID
	public string	name		;//(required) :string  = 三国志　# エリア名
	public string	start_year	;//(required) :string  = 三国志　# 開始年    		※note未記載
	public string	end_year	;//(required) :string  = 三国志　# 終了年    		※note未記載
	public string	profile		;//(required) :string  = 三国志は、中国後漢末期から...＊＊＊	# エリア概要
	public int[]	gacha_id_ary	;//エリアに対応するガチャ

	public TreasureBoxKind box_type;//「ログボ用」に設定された箱


	/// <summary>
	/// An area counts as enabled only while the progress list holds an entry for its areaId, so it
	/// reads false after ClearProgress or before progress arrives.
	/// </summary>
	public bool enable
	{
		get {
			return DataManager.map.DoExistPlaceCurrent(areaId);
		}
	}

	/// <summary>
	/// Areas 10 and 2 are treated as outside the main story; every other id, including unknown
	/// ones, returns true.
	/// </summary>
	public bool IsRelatedMainStory()
	{
		if (areaId == 10) {
			return false;
		}
		if (areaId == 2) {
			return false;
		}

		return true;
	}
}
