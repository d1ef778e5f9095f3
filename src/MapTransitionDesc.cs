public class MapTransitionDesc
{
	public TransitionType _trasType = TransitionType.FadeWait;

	public string _sceneName;

	public MapType _mapType;

	public int _param2;

	public int _param3;

	/// <summary>
	/// Takes four raw server ints: scene type, map type and two extra parameters. A Map-scene
	/// mission with no map type (None) is redirected to the player's current main-quest area and place.
	/// </summary>
	public void SetFromServerMissionData(int param0, int param1, int param2, int param3)
	{
		_sceneName = GlobalUtil.GetSceneName((GlobalUtil.SceneType)param0);
		_mapType = (MapType)param1;
		_param2 = param2;
		_param3 = param3;
		int result = 0;
		int result2 = 0;
		daQuest quest;
		if (_sceneName == "Map")
		{
			MapType mapType = _mapType;
			if (mapType == MapType.None)
			{
				quest = DataManager.quest;
				if (quest.GetMainQuestAreaAndPlaceID(ref result, ref result2))
				{
					_sceneName = "Map";
					// Area 1 opens as Search, any other area as Past. If the lookup
					// fails, the raw server values are kept.
					if (result == 1)
					{
						_mapType = MapType.Search;
					}
					else
					{
						_mapType = MapType.Past;
					}
					_param2 = result;
					_param3 = result2;
				}
			}
		}
	}

	public void PreTransitionMap()
	{
		LocalDataMap localMap = DataManager.localMap;
		switch (_mapType)
		{
		case MapType.GreatBattle:
			break;
		case MapType.Past:
			SeqMap._currentAreaID = _param2;
			SeqMap._currentPlaceID = _param3;
			break;
		case MapType.RaidBook:
			localMap.SetRaidBookInfo((SeqRaidBook.PageType)_param2);
			break;
		case MapType.TimeDrive:
			localMap.SetTimeDrivePage((SeqTimeDrive.PageType)_param2);
			break;
		}
	}

	/// <summary>
	/// Copies _param2 into the target sequence's static mode before the scene changes; the cast
	/// meaning depends on the scene name.
	/// </summary>
	public void PreChangeSequence()
	{
		switch (_sceneName)
		{
		case "Map":
			if (_mapType == MapType.GreatBattle)
			{
				SeqMap._currentMapType = _mapType;
			}
			break;
		case "Party":
			SeqParty._mode = (SeqParty.Mode)_param2;
			break;
		case "Shop":
			SeqShop._selectedTabIdx = (ShopTab.TabType)_param2;
			break;
		case "Weapon":
			SeqWeapon._mode = (SeqWeapon.Mode)_param2;
			break;
		}
	}
}
