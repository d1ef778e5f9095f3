/*
 * Keeps a group of UITweeners in step. Each frame it checks the tweeners on active objects, and
 * only when none of them is still enabled does it restart all of them together with PlayForward.
 * isWaitStart picks when a finished tweener is rewound: right away while others still run, or just
 * before the shared restart.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アニメーションの同期補正
/// </summary>
public class NGUITweenAdjuster : MonoBehaviour 
{
	struct AdjustInfo
	{
		public GameObject	obj;
		public UITweener	tweener;
	}
	
	public GameObject[] objTweeners;
	public bool isWaitStart;

	private	List<AdjustInfo> adjustList = new List<AdjustInfo>();

	private void Start()
	{
		if( objTweeners != null )
		{
			foreach( GameObject obj in objTweeners ) 
				AddObject( obj );
		}
	}
	
	private void Update()
	{
		bool bComplete = true;
		
		foreach( AdjustInfo info in adjustList )
		{
			// Tweeners on inactive objects neither hold back the restart nor join it.
			if( info.obj.activeInHierarchy == false ) continue;
			
			if( info.tweener.enabled )
			{
				bComplete = false;
			}
			else
			{
				if( isWaitStart )
					info.tweener.ResetToBeginning();
			}
		}
		
		if( bComplete )
		{
			foreach( AdjustInfo info in adjustList )
			{
				if( info.obj.activeInHierarchy == false ) continue;
				
				if( isWaitStart == false )
					info.tweener.ResetToBeginning();
				
				info.tweener.PlayForward();
			}
		}
	}
	
	// インスタンスの追加
	public void AddObject( GameObject obj )
	{
		UITweener[] tweeners = obj.GetComponentsInChildren<UITweener>();
		if( tweeners != null )
		{
			foreach( UITweener tweener in tweeners )
				AddTweener( obj, tweener );
		}
	}

	// tweenerの登録
	public void AddTweener( GameObject targetObj, UITweener targetTweener )
	{
		AdjustInfo	info		= new AdjustInfo();
		info.obj				= targetObj;
		info.tweener			= targetTweener;
		// Forced to play once so each tweener turns itself off at the end, which is what Update
		// reads as finished.
		info.tweener.style		= UITweener.Style.Once;

		adjustList.Add(info);
	}
	
	// クリア
	public void Clear()
	{
		adjustList.Clear();
	}
}
