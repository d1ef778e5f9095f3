/*
 * Shows a character's unique abilities as rows in an NGUI table and resizes the background, frame
 * and collider to fit. Initialize adds one row, or two when the character id is neither 1 nor 2.
 * It then repositions the table and sizes the box from the last row's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewriterAbilityListBox : MonoBehaviour
{
	public UITable 				_uiTable;
	public UISprite 			_spriteBg;
	public UISprite 			_spriteFrame;
	public BoxCollider 			_collider;
	private GameObject 			_objPrefab;
	/// <summary>
	/// Rows are only appended; a second Initialize adds rows without removing earlier ones.
	/// </summary>
	private List<RewriterAbilityListItem> _abilityItemList;

	private void Awake()
	{
		_abilityItemList = new List<RewriterAbilityListItem>();
		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/RewriterAbilityListItem") as GameObject;
		
	}

	private void OnDestroy()
	{
		_objPrefab = null;
	}

	public void Initialize(CharaInfo info)
	{
		Transform lastTr = null;

		// 固有アビリティ1
		{
			int index = 0;
			// ability_lv is read at index 0 and, for the second row, at index 1, so it needs two
			// entries in that case.
			int abilityId = DataManager.liveAbility.GetAbilityId(info.ID, index, info.ability_lv[index]);

			var obj = NGUITools.AddChild(_uiTable.gameObject, _objPrefab);
			var item = obj.GetComponent<RewriterAbilityListItem>();
			
			_abilityItemList.Add( item );
			
			item.Initialize(index, abilityId, info.ability_lv[index], info.ID);

			lastTr = item.transform;
		}
		
		// アンナとルシアの場合は固有アビリティ2は存在しない
		if (info.ID != 1 && info.ID != 2) {
			int index = 1;
			int abilityId = DataManager.liveAbility.GetAbilityId(info.ID, index, info.ability_lv[index]);
			
			var obj = NGUITools.AddChild(_uiTable.gameObject, _objPrefab);
			var item = obj.GetComponent<RewriterAbilityListItem>();
			
			_abilityItemList.Add( item );
			
			item.Initialize(index, abilityId, info.ability_lv[index], info.ID);
		
			lastTr = item.transform;
		}

		// リストアイテムを再配置する
		_uiTable.Reposition(); /* uiTable.RepositionNow() じゃ更新されない・・・ */

		// 下地を拡縮
		if (lastTr != null)
		{
			// The box grows taller as the last row sits lower; a row at y -50 gives height 204 and
			// a collider 216 tall centred at y 8.
			float height = 154f - lastTr.localPosition.y; /* 最初のオブジェクトの h=154 */

			int width = _spriteBg.width;
			int h = (int)height;
			_spriteBg.SetDimensions(width, h);

			_spriteFrame.SetDimensions(width, h);

			Vector3 size = _collider.size;
			_collider.size = new Vector3(size.x, h + 12, size.z);
			
			Vector3 center = _collider.center;
			_collider.center = new Vector3(center.x, 110f - h / 2f, center.z);
		}
	}
}
