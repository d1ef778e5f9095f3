/*
 * Shows one SSR row of the box gacha summary: a name, a remaining count and a job icon chosen from
 * the job type and main weapon.
 */
using UnityEngine;

public class LotteryPromotionEraBoxElem : BaseObject
{
	[SerializeField] private  UILabel _labelName    = null;
	[SerializeField] private  UILabel _labelLeft    = null;
	[SerializeField] private  UISprite _spriteJob   = null;

	public  void Refresh( string name, int left, JobType job, int mainWeaponID )
	{
		WidgetUtil.SafeSetLabel( this._labelName, name );

		WidgetUtil.SafeSetLabel( this._labelLeft, left.ToString() );

		WidgetUtil.SafeSetSpriteName( this._spriteJob, MapUtil.GetJobIconName(job, mainWeaponID) );
	}


	// ============================================================

	void Reset()
	{
		// Wired by child names when Unity runs Reset in the editor.
		this._labelName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Label_chara name");
		this._labelLeft = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Label_number");
		this._spriteJob = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Sprite_jobicon");
	}
}
