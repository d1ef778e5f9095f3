/*
 * Updates the home mission icon from the mission data in DataManager. Refresh first counts
 * finished missions that can still be appealed, and uses that count to toggle the exclamation
 * sprite. It then counts unclaimed, active, in-period missions of the special and daily types. If
 * any special missions are left it shows that count, otherwise the daily count, otherwise it hides
 * the counter. The two totals are kept in fields that the label helpers read, so they must be
 * computed before those helpers run.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomeDailyMissionIcon : BaseObject
{
	[SerializeField] private UISprite _spriteExclamation;
	[SerializeField] private UILabel _labelMissionType;
	[SerializeField] private UILabel _labelLeftMission;
	[SerializeField] private GameObject _goNullLeftMission;

	private int _dailyMissionTotal;
	private int _specialMissionTotal;

	public void SetActiveImpl( bool b )
	{
		gameObject.SetActive( b );
	}

	public void Refresh()
	{
		daMission mission = DataManager.mission;

		List<GameMissionInfo> info_list = DataManager.mission._gaMissionInfoList;
		int nCanGotMissionTotal = 0;
		int nServerTime = DataManager.getServerTime();
		foreach ( GameMissionInfo info in info_list )
		{
			//これから報酬を受け取れるミッションは「!」を立たせる
			if ( info.IsFinish() )
			{
				// The master record is used without a check, so every mission_id in the list needs
				// master data.
				MstMissionInfo mst = mission.FindDataByMstID( info.mission_id );
				if ( mst.IsDailyMission() )
				{
					// Only daily missions are checked against their period, so a finished mission
					// of another type counts even outside it. Both ends of the period are
					// inclusive.
					if ( nServerTime < info.start_time || info.end_time < nServerTime )
					{
						// アピール対象外
						continue;
					}
				}
				nCanGotMissionTotal++;
			}
		}
		EnableExclamation( nCanGotMissionTotal >= 1 );

		_dailyMissionTotal = CheckMissionTotal( MissionType.DAILY );
		_specialMissionTotal = CheckMissionTotal( MissionType.Special );
		// Special missions win. With 2 special and 5 daily left, the label reads the special type
		// and shows 2.
		if ( _specialMissionTotal >= 1 )
		{
			SetSpecialMissionLeft();
		}
		else if ( _dailyMissionTotal >= 1 )
		{
			SetDailyMissionLeft();
		}
		else
		{
			SetLeftMission( 0 );
		}
	}

	private void SetDailyMissionLeft()
	{
		WidgetUtil.SafeSetLabel( _labelMissionType, "デイリーミッション" );
		SetLeftMission( _dailyMissionTotal );
	}

	private void SetSpecialMissionLeft()
	{
		WidgetUtil.SafeSetLabel( _labelMissionType, "スペシャルミッション" );
		SetLeftMission( _specialMissionTotal );
	}

	private int CheckMissionTotal( MissionType type )
	{
		daMission mission = DataManager.mission;

		int nServerTime = DataManager.getServerTime();
		int nLeftCount = 0;
		List<GameMissionInfo> info_list = mission._gaMissionInfoList;
		foreach ( GameMissionInfo info in info_list )
		{
			// Claimed missions are skipped before the master lookup, so their master data is never
			// read here.
			if ( info.IsGotReward() ) // もう受取できたものはカウントしない
			{
				continue;
			}
			MstMissionInfo mst = mission.FindDataByMstID( info.mission_id );
			if ( mst.type != type )
			{
				continue;
			}
			if ( !info.IsActive() )
			{
				continue;
			}
			// The period is inclusive, so a mission counts at exactly start_time and at exactly
			// end_time.
			if ( info.start_time <= nServerTime && nServerTime <= info.end_time )
			{
				nLeftCount++;
			}
		}
		return nLeftCount;
	}

	private void EnableExclamation( bool b )
	{
		if ( _spriteExclamation != null )
		{
			_spriteExclamation.enabled = b;
		}
	}

	private void SetLeftMission( int n )
	{
		if (n >= 1)
		{
			if (_goNullLeftMission != null)
			{
				_goNullLeftMission.SetActive(true);
			}
			if (_labelLeftMission != null)
			{
				// The displayed count is capped, so 1200 is shown as 999.
				n = Mathf.Min( 999, n );
				_labelLeftMission.text = n.ToString();
			}
		}
		else
		{
			// A count of zero or less hides the group and leaves the old label text in place.
			if (_goNullLeftMission != null)
			{
				_goNullLeftMission.SetActive(false);
			}
		}
	}

	private void Reset()
	{
		_spriteExclamation = WidgetUtil.FindChildByPath<UISprite>( transform, "Panel_btn/SpriteExclamation" );
		_labelMissionType = WidgetUtil.FindChildByPath<UILabel>( transform, "Panel_btn/null_left/Label_text_missionType" );
		_labelLeftMission = WidgetUtil.FindChildByPath<UILabel>( transform, "Panel_btn/null_left/LabelLeft" );
		_goNullLeftMission = WidgetUtil.FindChildGameObject( this.gameObject, "null_left" );
	}
}
