/*
 * Queues asset-bundle loads for a live or hero party member, and later builds the body, weapons,
 * optional horse and animation clips from the loaded assets. The Load methods have to run before
 * the matching Create methods, because Create only fetches objects that were already requested,
 * through AssetBundleManager.Instance.GetObject. LoadMotion and SetAnimations build clip paths and
 * names from a CharaMotionList row in the same way, so the two must stay in step. Each Create
 * method returns an array with the body in slot 0.
 */
using UnityEngine;

public class PartyFactory : MonoBehaviour 
{
	/// <summary>
	/// Every asset request in this class goes through this single forwarder to the shared manager.
	/// </summary>
	private static void LoadRequest( System.Type fileType, string filePath, string fileName)
	{
		AssetBundleManager.Instance.LoadRequest( fileType, filePath, fileName);
	}

	/// <summary>
	/// The motion ID comes from the weapon, as if for an Attacker. LoadMotion is then passed
	/// JobType.Max, so no switch case matches and no attack clip is requested: only the walk, win,
	/// stun and guard clips are.
	/// </summary>
	public static void LoadLive(int liveId, int weaponId)
	{
		liveCharaParameter param = DataManager.live.get(liveId);
		int motionID = CharacterFactory.GetMotionID(weaponId, JobType.Attacker);

		if (param != null)
		{
			LoadRequest(typeof(GameObject), "Bundle/Character", param.model_name);
			LoadMotion(JobType.Max, param.sex, motionID, false);
		}
		// The voice is requested even when no live row was found.
		Sound.Voice.LoadVoice( liveId );
	}
	
	public static void LoadHero(int heroId, CardInfo.WeaponData[] weapons)
	{
		heroCharaParameter param = DataManager.hero.get( heroId );
		int motionID = 0;

		if (param != null)
		{
			// Falls back to weapon ID 0 when the array is null or empty, or when its first entry
			// is null.
			int firstWeaponId = (weapons != null && weapons.Length > 0 && weapons[0] != null) ? weapons[0].wid : 0;
			motionID = CharacterFactory.GetMotionID(firstWeaponId, param.job_type);
			// A positive motion_id in the hero data overrides the motion derived from the weapon.
			if (param.motion_id > 0)
			{
				motionID = param.motion_id;
			}
			LoadRequest(typeof(GameObject), "Bundle/Character", param.model_name);
			LoadMotion(param.job_type, param.sex, motionID, false);
		}

		// Riders also get a horse model and horse clips. These use the same motionID, but with
		// isHorse true the "horse" prefix replaces the bone type.
		if (param != null && IsNeedHorseByJob(param.job_type))
		{ 
			LoadRequest(typeof(GameObject), "Bundle/Character", CharacterFactory.GetHorseModel(param.horse_id));
			LoadMotion(param.job_type, param.sex, motionID, true);
		}

		// Every non-null weapon is requested, not only the first one used for the motion.
		if (weapons != null)
		{
			for( int i = 0; i < weapons.Length; ++i )
			{
				if( weapons[ i ] != null )
				{
					CharacterFactory.LoadWeapon( weapons[ i ].wid );
				}
			}
		}

		// A sub weapon is requested only when its ID is positive.
		if( param != null && param.sub_weapon_id > 0 )
		{
			CharacterFactory.LoadWeapon( param.sub_weapon_id );
		}

		Sound.Voice.LoadVoice( heroId );
	}
	
	public static GameObject[] CreateLive(int liveId, int weaponId, Transform parent)
	{
		liveCharaParameter param = DataManager.live.get(liveId);
		int motionID = CharacterFactory.GetMotionID(weaponId, JobType.Attacker);
		GameObject model = AssetBundleManager.Instance.GetObject(typeof(GameObject), param.model_name) as GameObject;

		// Body
		GameObject[] comalePartyObj = new GameObject[3];
		comalePartyObj[0] = GameObject.Instantiate(model) as GameObject;
		Transform work = comalePartyObj[0].transform;
		work.parent = parent; 
		work.localPosition = Vector3.zero;
		work.localScale = Vector3.one;
		// The animations use JobType.Max, matching LoadLive, so the body gets no Attack state.
		Animation bodyanim = comalePartyObj[0].GetComponent<Animation>();
		// body animation
		SetAnimations(JobType.Max, param.sex, motionID, bodyanim, false);

		// main weapon
		Transform weapon = CharacterFactory.CreateWeapon(weaponId);
		if (weapon != null)
		{
			// The weapon hangs from the main weapon node of the new body. It is not stored in the
			// returned array, so only slot 0 is filled.
			Transform socket = CharacterFactory.GetMainWeaponNode(CharaType.Player, comalePartyObj[0].transform);
			weapon.parent = socket;
			weapon.localPosition = Vector3.zero;
			weapon.localScale = Vector3.one;
			weapon.localRotation = Quaternion.identity;
		}

		return comalePartyObj;
	}
	
	public static GameObject[] CreateHero(int heroId, CardInfo.WeaponData[] weapons, Transform parent)
	{
		heroCharaParameter param = DataManager.hero.get( heroId );
		// Unlike LoadHero, this reads weapons.Length directly, so weapons must not be null here.
		int motionID = CharacterFactory.GetMotionID((weapons.Length > 0 && weapons[0] != null) ? weapons[0].wid : 0, param.job_type);
		if (param != null)
		{
			if (param.motion_id > 0)
			{
				motionID = param.motion_id;
			}	
		}
		GameObject model = AssetBundleManager.Instance.GetObject(typeof(GameObject), param.model_name) as GameObject;

		
		// Body
		GameObject[] comalePartyObj = new GameObject[5];
		comalePartyObj[0] = GameObject.Instantiate(model) as GameObject;
		Transform work = comalePartyObj[0].transform;
		work.parent = parent;
		work.localPosition = Vector3.zero;
		work.localScale = Vector3.one;
		Animation bodyanim = comalePartyObj[0].GetComponent<Animation>();
		
		// body animation
		SetAnimations(param.job_type, param.sex, motionID, bodyanim, false);
		
		// main weapon
		for( int i = 0; i < weapons.Length; ++i )
		{
			// Uses this class's CreateWeapon, which returns a GameObject built from the model-name
			// pattern, not CharacterFactory's Transform version.
			GameObject currentWeapon = (weapons[ i ] != null) ? CreateWeapon( weapons[ i ].wid ) : null;
			
			if (currentWeapon != null)
			{
				Transform socket = CharacterFactory.GetMainWeaponNode(CharaType.Player, comalePartyObj[0].transform);

				currentWeapon.transform.parent = socket;
				currentWeapon.transform.localPosition = Vector3.zero;
				currentWeapon.transform.localScale = Vector3.one;
				currentWeapon.transform.localRotation = Quaternion.identity;

				// Weapon i goes to slot i + 1. A null entry leaves its slot empty.
				comalePartyObj[ i + 1 ] = currentWeapon;
			}
		}

		if (param != null)
		{
			// The sub weapon goes on the sub weapon node and is not kept in the returned array.
			Transform subweapon = CharacterFactory.CreateWeapon(param.sub_weapon_id);
			if (subweapon != null)
			{
				Transform socket = CharacterFactory.GetSubWeaponNode(CharaType.Player, comalePartyObj[0].transform);
				subweapon.parent = socket;
				subweapon.localPosition = Vector3.zero;
				subweapon.localScale = Vector3.one;
				subweapon.localRotation = Quaternion.identity;
			}
		}
		
		// The horse is parented under the body and kept in slot 4, with clips taken from the
		// "horse" bundle path.
		if(IsNeedHorseByJob(param.job_type))
		{
			GameObject hModel = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), CharacterFactory.GetHorseModel(param.horse_id));

			comalePartyObj[4] = (GameObject)GameObject.Instantiate(hModel);
			comalePartyObj[4].transform.parent = comalePartyObj[0].transform;
			comalePartyObj[4].transform.localPosition = Vector3.zero;
			comalePartyObj[4].transform.localScale = Vector3.one;
			Animation HorseAnim = comalePartyObj[4].GetComponent<Animation>();
			SetAnimations(param.job_type, param.sex, motionID, HorseAnim, true);
		}
		
		return comalePartyObj;
	}
	
	public static GameObject CreateWeapon(int weaponid)
	{
		// IDs of zero or below, and prefabs that are not loaded, both give null.
		if( weaponid > 0 )
		{
			// D5 zero-pads the ID to five digits; for example, ID 42 gives "wac_weapon00042_body".
			string model = string.Format("wac_weapon{0:D5}_body", weaponid);
			GameObject gameObject = (GameObject)AssetBundleManager.Instance.GetObject(typeof(GameObject), model);
		
			if (gameObject != null)
			{
				return GameObject.Instantiate(gameObject) as GameObject;
			}
		}
		
		return null;
	}
	
	
	private static void SetAnimations(JobType jobType, GenderType genderType, int motionid, Animation bodyanim, bool isHorse)
	{
		CharaMotionList param = DataManager.motionlist.Get(motionid);
		
		// The culling type is set before the row check, so the component always animates even when
		// the motion row is missing.
		bodyanim.cullingType = AnimationCullingType.AlwaysAnimate;
		if (param == null)
		{
			return;
		}
		// For example, bone type "xx" gives the path "Bundle/Motion/xx_r" and the clip prefix
		// "xx_r-r_"; for a horse these become "horse_r" and "horse_r-r_".
		string path = "Bundle/Motion/" + (isHorse ? "horse" : param._boneType) + "_r";
		string anim = (isHorse? "horse" : param._boneType) + "_r-r_";
		SetAnimation(bodyanim, path, anim + param._walk, ePartyMotion.Walk.ToString());
		// Only Attacker, Rider and Shooter add an Attack state, each from a different clip field.
		// Any other job type gets none.
		switch (jobType)
		{
			case JobType.Attacker: 
				SetAnimation(bodyanim, path, anim + param._ex1, ePartyMotion.Attack.ToString());
				break;
				
			case JobType.Rider: 
				SetAnimation(bodyanim, path, anim + param._atk, ePartyMotion.Attack.ToString());
				break;
				
			case JobType.Shooter: 
				SetAnimation(bodyanim, path, anim + param._shot, ePartyMotion.Attack.ToString());
				break;
		}
		
		// Any gender other than Male uses the female win clip.
		if (genderType == GenderType.Male)
		{
			SetAnimation(bodyanim, path, anim + param._win_male, ePartyMotion.Win.ToString());
		}
		else
		{
			SetAnimation(bodyanim, path, anim + param._win_female, ePartyMotion.Win.ToString());
		}

		SetAnimation(bodyanim, path, anim + param._stun, ePartyMotion.Stun.ToString());
		SetAnimation(bodyanim, path, anim + param._guard, ePartyMotion.Guard.ToString());
	}
	
	/// <summary>
	/// A clip that is not loaded is replaced by Resources "Motion/dummy", so each state name is
	/// still added to the Animation.
	/// </summary>
	private static void SetAnimation(Animation anim, string path, string file, string name)
	{
		AnimationClip clip = AssetBundleManager.Instance.GetObject(typeof(AnimationClip), file, path) as AnimationClip;
		if (clip != null)
		{
			anim.AddClip(clip, name);
		}
		else
		{
			clip = (AnimationClip)Resources.Load("Motion/dummy");
			anim.AddClip(clip, name);
		}
	}

	/// <summary>
	/// Requests the same clips that SetAnimations later fetches. It returns without requesting
	/// anything if the motion table or the row is missing.
	/// </summary>
	private static void LoadMotion(JobType jobType, GenderType genderType, int motionId, bool isHorse)
	{
		daCharaMotion motionlist = DataManager.motionlist;
		if (motionlist == null)
		{
			return;
		}

		CharaMotionList param = motionlist.Get(motionId);
		if( param == null )
		{
			return;
		}

		string path = "Bundle/Motion/" + (isHorse ? "horse" : param._boneType) + "_r";
		string anim = (isHorse? "horse" : param._boneType) + "_r-r_";

		LoadRequest(typeof(AnimationClip), path, anim + param._walk);
		switch (jobType)
		{
			case JobType.Attacker: 
				LoadRequest(typeof(AnimationClip), path, anim + param._ex1);
				break;
				
			case JobType.Rider: 
				LoadRequest(typeof(AnimationClip), path, anim + param._atk);
				break;
				
			case JobType.Shooter: 
				LoadRequest(typeof(AnimationClip), path, anim + param._shot);
				break;
		}

		if (genderType == GenderType.Male)
		{
			LoadRequest(typeof(AnimationClip), path, anim + param._win_male);
		}
		else
		{
			LoadRequest(typeof(AnimationClip), path, anim + param._win_female);
		}

		LoadRequest(typeof(AnimationClip), path, anim + param._stun);
		LoadRequest(typeof(AnimationClip), path, anim + param._guard);
	}
	
	/// <summary>
	/// True only for LANCE or BLADE weapons; a weapon ID with no row gives false.
	/// </summary>
	private static bool IsNeedHorseByWeapon(int weaponId)
	{
		bool isNeedHorse = false;
		weaponParameter param = DataManager.weapon.get(weaponId);
		if(param != null) {			
			if(param.type == WeaponType.LANCE || param.type == WeaponType.BLADE) {
				isNeedHorse = true;	
			}
		}
		return isNeedHorse;
	}
	
	/// <summary>
	/// Only the Rider job needs a horse.
	/// </summary>
	private static bool IsNeedHorseByJob(JobType jobType)
	{
		bool isNeedHorse = false;
		if(jobType == JobType.Rider) {
			isNeedHorse = true;	
		}	
		return isNeedHorse;
	}
}
