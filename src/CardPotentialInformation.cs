/*
 * Shows the potential-ability slots of a character card. Each slot has an ability icon, a level
 * label, an item count and a core texture for slots that can still be unlocked or upgraded.
 * Refresh resets every slot and calls SetData once per entry of the hero's potential list, passing
 * a matching slot index. SetData fills the slot and may start the LoadCoreTexture poll. The poll
 * and the slots share texName and bLoadFinished, so Refresh stops any running poll before it
 * clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラデータ表示
/// </summary>
public class CardPotentialInformation : BaseObject
{
	const string kResPath = "2D_WC/Prefab/Party/PotentialAbilityCardItem";

	/// <summary>
	/// Per-slot view widgets plus the load state the poll reads: texName is the core file to apply,
	/// and bLoadFinished stays false until that file has been applied.
	/// </summary>
	[System.Serializable]
	public class _Potential
	{
		[HideInInspector]
		public string	texName;
		[HideInInspector]
		public bool		bLoadFinished;
		public GameObject	obj;
		public UITexture	core;
		public UISprite		ability;
		public UILabel		level;
		public UILabel		num;
	}

	public _Potential[]		_potentials;

	public UISprite			_frame;

	private bool			_bOwnedPotential = false;
		
	public static CardPotentialInformation Create(GameObject objParent)
	{
		// プレハブ取得
		var obj = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return obj.GetComponent<CardPotentialInformation>();
	}

	public void Refresh(CardInfo info, string spriteName)
	{
		// Stops every running poll by name before the slots are reset, so an earlier load cannot
		// apply a stale core to a reused slot.
		StopCoroutines();
		
		_frame.spriteName = spriteName;

		for( int i = 0; i < _potentials.Length; i++ )
		{
			_potentials[i].obj.SetActive(false);
			_potentials[i].level.text = string.Empty;
			_potentials[i].num.text = string.Empty;
			// Marking every slot finished lets the poll end once only the slots that SetData
			// started are loaded.
			_potentials[i].bLoadFinished = true;
		}

		var charaParam = DataManager.hero.get(info.ID);
		if(charaParam == null ) return;

		_bOwnedPotential = false;

		int index = 0;
		var potentialDataList = charaParam.potentialDataList;
		if(potentialDataList != null)
		{
			for( int i = 0; i < potentialDataList.Length; i++ )
			{
				SetData(info, potentialDataList[i], index);
				index++;
			}
		}
	}

	private void SetData(CardInfo info, potentialData data, int index)
	{
        if(data.ability_id <= 0 )
        {
			return;
        }

		var ability = DataManager.ability.GetAbility(data.ability_id);
		bool bCoreTexture = false;
        if (ability != null)
		{
			// Set as soon as any entry maps to a known ability, even one at level 0.
			_bOwnedPotential = true;
			
			_potentials[index].obj.gameObject.SetActive(true);
			int lv = info.GetPotentialLv(index);
			// Level 0 means locked: the slot shows the unlock item count and the locked icon
			// variant (last argument true). Below max_lv it shows the upgrade item count. At
			// max_lv or above it shows only the level, in red through NGUI colour markup, and
			// loads no core texture.
			if(lv > 0)
			{
				_potentials[index].ability.spriteName = GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(), DataManager.ability.GetAbility(data.ability_id), true, false);
				_potentials[index].ability.gameObject.SetActive(true);
                if (lv < data.max_lv)
				{
					bCoreTexture = true;
					_potentials[index].num.text = data.upgrade_item_cnt.ToString();
					_potentials[index].level.text = "LV" + lv.ToString();
				}
				else
				{
					_potentials[index].level.text = "[ff4b4b]LV" + lv.ToString() + "[-]";
				}
			}
			else
			{
				bCoreTexture = true;
				_potentials[index].num.text = data.unlock_item_cnt.ToString();
                _potentials[index].ability.spriteName = GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(), DataManager.ability.GetAbility(data.ability_id), true, true);
			}
		}

		
		// The core is reset for every entry that passed the id check, so a slot without a core
		// shows the default texture.
		PartyTextureUtil.Default(_potentials[index].core, null);

		if (bCoreTexture)
        {
			_potentials[index].texName = TextureManager.GetCoreSmallFileName(data.color_id);
			_potentials[index].bLoadFinished = false;

			TextureManager.LoadCoreTexture(_potentials[index].texName);
            // Each slot that needs a core starts another instance by name. All instances poll the
            // same slots, and StopCoroutines stops them together.
            StartCoroutine("LoadCoreTexture");
        }
	}

	private void StopCoroutines()
	{
		StopCoroutine( "LoadCoreTexture" );
	}
	/// <summary>
	/// Polls each frame until every slot reports loaded. A slot that needed no core is marked
	/// loaded by Refresh, and a texture that never becomes available keeps the loop
	/// running until StopCoroutines.
	/// </summary>
	IEnumerator LoadCoreTexture()
	{
		bool exists = false;
		while( !exists )
		{
			foreach(var data in _potentials )
			{
				if(!data.bLoadFinished)
				{
					if(PartyTextureUtil.ApplyTo(data.core, data.texName))
					{
						data.bLoadFinished = true;
					}
				}
			}

			exists = true;
			foreach(var data in _potentials )
			{
				if(!data.bLoadFinished)
				{
					exists = false;
				}
			}

			yield return null;
		}
		yield return null;
	}

    #region 所持アビリティチェック
	public	bool	IsOwnedPotential()
	{
		return _bOwnedPotential;
	}
	#endregion
}
