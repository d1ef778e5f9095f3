/*
 * Shows the chosen event's banner, title image, event message and remaining time. Refresh caches
 * the setting and fills every field at once. Update then recomputes the remaining-time label about
 * once a second from the cached setting and server time. Until Refresh is called with a setting,
 * Update only counts down.
 */
using UnityEngine;

public class SubjugationDetail : BaseObject
{
	private const float kUpdateInterval = 1f;

	[SerializeField]
	private UILabel _labelEventMsg;

	[SerializeField]
	private UILabel _labelHoldingTime;

	[SerializeField]
	private TextureController _texCtrMainBanner;

	[SerializeField]
	private TextureController _texCtrTitle;

	private SubjugationSetting _cachedSubjuSetting;

	/// <summary>
	/// Reset to exactly one second rather than carrying the overshoot, so the interval stretches by
	/// up to a frame each time.
	/// </summary>
	private float _updateDuration = 1f;

	private void Update()
	{
		_updateDuration -= Time.deltaTime;
		if (_updateDuration <= 0f && _cachedSubjuSetting != null)
		{
			_updateDuration = 1f;
			QDFlagTime qdftime = _cachedSubjuSetting.FindActiveHoldingTime(DataManager.getServerTime());
			SetHoldingTime(qdftime);
		}
	}

	public void Refresh(SubjugationSetting setting)
	{
		if (setting == null)
		{
			return;
		}
		_cachedSubjuSetting = setting;
		SetMainBannerTex(setting.main_img);
		SetTitleTex(setting.info_img);
		QDFlagTime qdftime = setting.FindActiveHoldingTime(DataManager.getServerTime());
		SetHoldingTime(qdftime);
		WidgetUtil.SafeSetLabel(_labelEventMsg, MapUtil.GetEventMessage((int)setting.sub_type));
	}

	/// <summary>
	/// The old texture is cleared first so it isn't shown while the new one loads.
	/// </summary>
	private void SetMainBannerTex(string sz)
	{
		if (_texCtrMainBanner != null)
		{
			TextureManager.LoadSubjugationTexture(sz);
			_texCtrMainBanner.SetMainTexture(null);
			_texCtrMainBanner.LoadWaitAndSet(sz, null);
		}
	}

	private void SetTitleTex(string sz)
	{
		if (_texCtrTitle != null)
		{
			TextureManager.LoadSubjugationTexture(sz);
			_texCtrTitle.SetMainTexture(null);
			_texCtrTitle.LoadWaitAndSet(sz, null);
		}
	}

	/// <summary>
	/// A null time, meaning no holding period is active at server time, empties the label.
	/// </summary>
	private void SetHoldingTime(QDFlagTime time)
	{
		if (_labelHoldingTime != null)
		{
			if (time != null)
			{
				_labelHoldingTime.text = DataManager.getDiffTime(time.end, true);
			}
			else
			{
				_labelHoldingTime.text = null;
			}
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; it fills the
	/// serialized references from fixed child paths.
	/// </summary>
	private void Reset()
	{
		_labelEventMsg = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_TopLeft/PanelTitle/Label_Massege");
		_labelHoldingTime = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_Right/PanelTimeAnd/null_LeftTime/LabelLimitTime");
		_texCtrMainBanner = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_Left/PanelSubjugationDetail/TextureBanner");
		_texCtrTitle = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_TopLeft/PanelTitle/Texture_title");
	}
}
