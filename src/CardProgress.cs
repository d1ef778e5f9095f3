/// <summary>
/// カードの進捗管理
/// 
/// 図書館画面にて利用される情報群.
/// </summary>
public class CardProgress
{
	public int cid;
	/// <summary>
	/// The level of unlocked experience for this card.
	/// </summary>
	public int lv;              // 解放経験値ＬＶ
	public int[] quest;         // 解放クエスト一覧
	public int[] skillid;       // 解放特技一覧

	public CardProgress()
	{
	}
}
