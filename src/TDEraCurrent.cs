/*
 * Writes the selected area's name into an optional label; areaInfo must be non-null whenever the
 * label is assigned.
 */
using UnityEngine;

// 現在選択中のエラ
public class TDEraCurrent : BaseObject
{
	// Unity セットアップ項目ここから
	[SerializeField]
	private UILabel _labelAreaName = null;
	// Unity セットアップ項目ここまで

	public void Refresh(daAreaInfo areaInfo)
	{
		if(_labelAreaName != null)
		{
			_labelAreaName.text = areaInfo.name;	
		}

	}
}
