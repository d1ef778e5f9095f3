/*
 * A row showing an ability's name, with either its description or, for a locked ability, the
 * condition that unlocks it. The type icon is shown only when card info is given.
 */
using UnityEngine;

public class CardAbilityListItem : MonoBehaviour
{
	public UILabel		_abilityName;
	public UILabel		_abilityTxt;
	public UISprite		_icon;
	
	public void Initialize( int abilityId, int index, CardInfo info, bool valid )
	{
		abilityParameter param = DataManager.ability.GetAbility( abilityId );
		if( param != null )
		{
			_abilityName.text = param.name;
			// When valid is false, the text comes from GetOpenConditionText, keyed by the row
			// index.
			if( valid == true )
			{
				_abilityTxt.text = param.text;
			}
			else
			{
				_abilityTxt.text = GetOpenConditionText(index, info);
			}
		}

		if( info == null )
		{
			_icon.enabled = false;
		}
		else
		{
			_icon.enabled = true;
			_icon.spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, false, false);			
		}
	}
	
	/// <summary>
	/// Returns the default text unless one of the card's quest digests has an appended skill whose
	/// idx equals index. The first such digest gives, for name X and chapter_cnt 3, "X第3話クリアで開放".
	/// </summary>
	public string GetOpenConditionText( int index, CardInfo info )
	{
		string condition = "ここに開放条件が入る";

		if( info != null )
		{
			QuestDigest[] questDigests = DataManager.quest.findAppendSkill( info.ID );

			if(questDigests != null && questDigests.Length > 0) {
				foreach(QuestDigest digest in questDigests) {
					if( digest.append_skill != null && digest.append_skill.idx == index )
					{
						condition = string.Format( "{0}第{1}話クリアで開放", digest.name, digest.chapter_cnt );
						break;
					}
				}
			}
		}
		
		return condition;
	}
}
