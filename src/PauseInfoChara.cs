/*
 * Shows a copy of a battle character in a UI viewport on the pause screen. Initialize clones the
 * body and shadow under this object on the BattleEvent layer and poses them. Update then moves
 * looping motions forward by real time, because the battle's own animation is not relied on here.
 */
using UnityEngine;
using System.Linq;

public class PauseInfoChara : MonoBehaviour
{
	float preTime;
	AnimationState[] animStates;

	public void Initialize(CharaBehavior player, UIViewport view, string motname, Vector3 modelPos, float roty, Vector3 shadowPos)
	{
		var guiCam = CameraManager.Instance.GetGuiCamera();
		view.sourceCamera = guiCam;

		var cam = CameraManager.Instance.GetCamera();
		view.transform.rotation = cam.transform.rotation;

		// プレイヤーモデルのコピー
		GameObject modelCopy = Instantiate(player._bodyTransform.gameObject) as GameObject;
		Transform trModelCopy = modelCopy.transform;
		trModelCopy.parent = transform;
		trModelCopy.localPosition = modelPos;
		trModelCopy.localRotation = Quaternion.Euler(0.0f, roty, 0.0f);
		trModelCopy.localScale = player._bodyTransform.localScale;

		// レイヤー設定
		modelCopy.SetLayerRecursively(LayerMask.NameToLayer("BattleEvent"));

		// 影のコピー
		Transform shadow = player._transform.FindChild("shadow_chara");
		Transform trShadowCopy = (Instantiate(shadow) as Transform).transform;
		trShadowCopy.parent = transform;
		trShadowCopy.localPosition = shadowPos;
		trShadowCopy.localScale = shadow.localScale;
		trShadowCopy.gameObject.layer = LayerMask.NameToLayer("BattleEvent");

		// The weapon node's first child has its rotation reset on the copy.
		Transform nodeRight = CharacterFactory.GetMainWeaponNode(CharaType.Player, trModelCopy);
		Transform nodeLeft = nodeRight.GetChild(0);
		if (nodeLeft != null)
		{
			// リセット (ファクトリで入れているので)
			nodeLeft.localRotation = Quaternion.identity;
		}

		var animations = trModelCopy.GetComponentsInChildren<Animation>();
		// A state is kept for each Animation on the copy. The Dead motion is sampled at its last
		// frame and its state dropped to null, so it stays frozen. Other motions are played, and
		// Update moves them forward.
		animStates = animations.Select(anim =>
		{
			var state = anim[motname];
			if (state != null)
			{
				if (motname == CharaMotion.GetMotionName(CharaMotionType.Dead))
				{
					// 終了位置をサンプリング
					state.time = state.length;
					anim.Sample();
					state = null;
				}
				else
				{
					anim.Play(motname);
				}
			}
			return state;
		}).ToArray();

		// This sets the starting point for the real-time delta measured in the first Update.
		preTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		// Time.realtimeSinceStartup is not affected by Time.timeScale, so the preview keeps moving
		// even when game time is scaled to zero.
		float delta = Time.realtimeSinceStartup - preTime;

		foreach (var state in animStates)
		{
			UpdateAnim(state, delta);
		}

		preTime = Time.realtimeSinceStartup;
	}

	void UpdateAnim(AnimationState state, float elapsed)
	{
		if (state != null)
		{
			var t = state.time + elapsed;
			// Wraps the time so it loops: length 1.0 with t 2.3 gives 1.3, then 0.3. A zero-length
			// state is not wrapped.
			while (state.length > 0.0f && state.length < t)
			{
				t -= state.length;
			}

			state.time = t;
		}
	}
}
