/*
 * Builds a player model from the prefab named by the live data for the given id. It forces the
 * Animation to always animate, fits the weapon to the main weapon node, and sets the _Depth shader
 * value to 2 on the materials of the body and the weapon.
 */
using UnityEngine;

public class GreatBattlePlayerBodyView : BaseObject
{
	// 主人公ライバー生成用
	public static GameObject Create(int rewriterId, int weaponId)
	{
		// モデル生成
		var obj = Instantiate(GreatBattle.ResourceManager.GetInstance().GetPrefabFromAssetBundle(
			DataManager.live.get(rewriterId).model_name)) as GameObject;
		obj.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate; // 常に描画

		// 武器生成
		var root = CharacterFactory.GetMainWeaponNode(CharaType.Player, obj.transform);
		var weapon = CharacterFactory.CreateWeapon(weaponId);
		if(weapon != null) {
			weapon.SetParent(root);
			weapon.localPosition = Vector3.zero;
			SetWeaponDepth(weapon);
		}
		SetDepth(obj.transform);
		return obj;
	}

	/// <summary>
	/// Covers the weapon's MeshRenderers, which SetDepth skips because it reads only
	/// SkinnedMeshRenderers.
	/// </summary>
	static void SetWeaponDepth(Transform trs)
	{
		var rendererList = trs.GetComponentsInChildren<MeshRenderer>(true);
		if(rendererList != null) {
			foreach(var renderer in rendererList) {
				if(renderer == null) {
					continue;
				}
				// Reading materials gives this renderer its own material instances, so the change
				// does not reach the shared material assets.
				foreach(var material in renderer.materials) {
					if(material == null) {
						continue;
					}
					material.SetInt("_Depth", 2);
				}
			}
		}
	}

	static void SetDepth(Transform trs)
	{
		var rendererList = trs.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		if(rendererList != null) {
			foreach(var renderer in rendererList) {
				if(renderer == null) {
					continue;
				}
				foreach(var material in renderer.materials) {
					if(material == null) {
						continue;
					}
					material.SetInt("_Depth", 2);
				}
			}
		}
	}
}
