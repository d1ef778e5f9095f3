/*
 * Keeps references to a few home-screen objects in a singleton and exposes them through static
 * getters. The getters return null when no instance exists, so callers need not check the
 * singleton first. Reset fills the fields by searching the whole loaded scene, by object name or
 * by component type. What it finds therefore depends on what is loaded when it runs.
 */
using UnityEngine;

public class HomeCommonInterface : SingletonMonoBehaviour<HomeCommonInterface>
{
	[SerializeField] private GameObject mGoBtnSearch;
	[SerializeField] private GameObject mGoBtnTimeDrive;
	[SerializeField] private GameObject mGoBtnPresent;
	[SerializeField] private GameObject mGoMainEfParentForCity;
	[SerializeField] private HomeDailyMissionIcon mDialyMissionIcon;
	[SerializeField] private MapLiveCharaComment mLiveCharaComment;

	public static GameObject _btnSearch { get { return Exists() ? Instance.mGoBtnSearch : null; } }  // for tutorial
	public static GameObject _btnPresent { get { return Exists() ? Instance.mGoBtnPresent : null; } } // for tutorial
	public static GameObject _btnTimeDrive { get { return Exists() ? Instance.mGoBtnTimeDrive : null; } } // for tutorial
	public static GameObject _goMainEfParentForCity { get { return Exists() ? Instance.mGoMainEfParentForCity : null; } } // for MainScene
	public static HomeDailyMissionIcon _dailyMissionIcon { get { return Exists() ? Instance.mDialyMissionIcon : null; } }
	public static MapLiveCharaComment _liveCharaComment { get { return Exists() ? Instance.mLiveCharaComment : null; } }

	private void Reset()
	{
		// The search button field is filled from the object named PanelCity, and the present field
		// from null_btn_present.
		mGoBtnSearch = GameObject.Find( "PanelCity" );
		mGoBtnTimeDrive = GameObject.Find( "PanelTimeDrive" );
		mGoBtnPresent = GameObject.Find( "null_btn_present" );
		mGoMainEfParentForCity = GameObject.Find( "SpriteBtnCity" );
		// FindObjectOfType returns a single match, so the scene is expected to hold one icon and
		// one comment object.
		mDialyMissionIcon = FindObjectOfType<HomeDailyMissionIcon>();
		mLiveCharaComment = FindObjectOfType<MapLiveCharaComment>();
	}
}
