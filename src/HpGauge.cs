/*
 * HP bar that shows a green gauge at a ratio of 0.3 or more and a red one below that. The visible
 * gauge is scaled horizontally by the HP ratio.
 */
using UnityEngine;

public class HpGauge : MonoBehaviour
{
	public GameObject _objHpGaugeRed;

	public GameObject _objHpGaugeGreen;

	private float _gaugeMinRate;

	private void Awake()
	{
		int width = _objHpGaugeRed.GetComponent<UISprite>().width;
		// This is one pixel's share of the red sprite's width, for example 0.01 for a width of
		// 100. A unit with any HP left therefore never gets a zero-width bar.
		_gaugeMinRate = 1f / (float)width;
	}

	public void Refresh(int currentHp, int maxHp)
	{
		// A max of zero gives a ratio of 0 instead of dividing by zero.
		float num = ((maxHp != 0) ? ((float)currentHp / (float)maxHp) : 0f);
		if (num < 0.3f)
		{
			if (currentHp > 0 && num < _gaugeMinRate)
			{
				num = _gaugeMinRate;
			}
			_objHpGaugeRed.transform.localScale = new Vector3(num, 1f, 1f);
			_objHpGaugeRed.SetActive(true);
			_objHpGaugeGreen.SetActive(false);
		}
		else
		{
			_objHpGaugeGreen.transform.localScale = new Vector3(num, 1f, 1f);
			_objHpGaugeGreen.SetActive(true);
			_objHpGaugeRed.SetActive(false);
		}
	}

	public void Hide(bool flag)
	{
		base.gameObject.SetActive(!flag);
	}
}
