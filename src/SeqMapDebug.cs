/*
 * Holds the static map position kept across SeqMap instances: which MapType the next Initialize
 * builds, plus the area and place IDs used by Past and the time-leap states.
 */
using UnityEngine;

public partial class SeqMap 
{
	///////// static area ************************
	public static MapType _currentMapType = MapType.Home;
	public static int _currentAreaID = 1;
	public static int _currentPlaceID = -1;

	public static bool IsInSearch()
	{
		return _currentMapType == MapType.Search;
	}

	public static void SetBondQuestStaticValues()
	{
		_currentMapType = MapType.TimeDrive;
		DataManager.localMap.SetTimeDrivePage(SeqTimeDrive.PageType.BondQuest);
	}

	public static void ClearMapStaticValues()
	{
		_currentMapType = MapType.Home;
		_currentAreaID = 1;
		_currentPlaceID = -1;
		// Resetting also saves a default last partner when no positive ID is stored.
		int charID = MapLocalSave.GetInt(MapLocalSave.Key.LastPartnerCharID);
		if(charID <= 0) {
			charID = 3;
			MapLocalSave.SetInt(MapLocalSave.Key.LastPartnerCharID, charID);
		}
	}
}
