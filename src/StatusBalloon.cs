/*
 * Shows a balloon beside a character that cycles through the entries of its status's balloon info.
 * Each time the animation finishes, it switches to the next status key and sets that key's icon
 * and message. The balloon hides while there are no entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StatusBalloon : BaseObject
{
	public GameObject rootObject;
	public Animation rootAnim;
	public Transform windowTrans;

	public UISprite sprIcon;
	public UILabel labelMessage;

	private CharaStatus myStatus;

	private CharaStatus.StatusType currentType;

	/// <summary>
	/// This must be called before the first `Update`, which reads `myStatus`.
	/// </summary>
	public void Initialize(CharaStatus parent)
	{
		myStatus = parent;
		currentType = CharaStatus.StatusType.None;

		transform.localPosition = new Vector3(160f, -62f, 0f);

		rootObject.SetActive(false);
	}

	private void Update()
	{
		Dictionary<CharaStatus.StatusType,string> BalloonInfo = myStatus.GetBalloonInfo();
		if(BalloonInfo.Count > 0)
		{
			rootObject.SetActive(true);
			if(rootAnim.isPlaying)
			{
				string str = null;
				// If the status being shown has disappeared, its animation is cut short so the
				// next one is shown at once.
				if(!BalloonInfo.TryGetValue(currentType, out str))
				{
					rootAnim.Stop();
				}
			}
			if(!rootAnim.isPlaying)
			{
				List<CharaStatus.StatusType> TypeList = BalloonInfo.Keys.ToList<CharaStatus.StatusType>();
				// `IndexOf` returns -1 for an absent type such as None, which gives index 0. With
				// keys [A, B] and B showing, (1 + 1) % 2 selects A.
				int index = (TypeList.IndexOf(currentType)+1) % TypeList.Count;
				currentType = TypeList[index];
				sprIcon.spriteName = CharaStatus.GetStatusSpriteName(currentType, false);
				labelMessage.text = BalloonInfo[currentType];
				rootAnim.Play();
			}
		}
		else
		{
			rootObject.SetActive(false);
		}
	}

	public void UpdatePosition(Vector3 localpos)
	{
		// With x = 200 the result is 0, with 400 it is -100, and with 500 it clamps to -163.
		float local_x = Mathf.Clamp(300f - localpos.x, -163, 0);
		windowTrans.SetLocalPositionX(local_x);
	}
}
