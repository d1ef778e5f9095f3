/*
 * Keeps a serialized list of animation entries, each pairing an animation name with its file
 * address, motion path, default wrap mode and length. setAnimationData appends entries, and the
 * getters find them by name with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;
// ファイルごとのアニメーション情報管理
public class AnimationFileData : MonoBehaviour
{
	[System.Serializable]
	public class cData
	{
		public string _AnimName = string.Empty;
		public string _Filename = string.Empty;
		public string _MotionPath = string.Empty;

		public WrapMode _bDefaultWrap;
		public float _fLength;
	}

	[SerializeField]
	private List<cData> _AnimationFileTable = new List<cData>();

	// アニメーション名、ファイルのアドレス(拡張子付き)、モーションのパスを渡す
	public void setAnimationData(string anim_name, string anim_file, string motion_path, WrapMode wrap, float length)
	{
		cData t_Work = new cData();

		t_Work._AnimName = anim_name;
		t_Work._Filename = anim_file;
		t_Work._MotionPath = motion_path;
		t_Work._bDefaultWrap = wrap;
		t_Work._fLength = length;

		_AnimationFileTable.Add(t_Work);
	}

	// cDataを返す
	public cData getAnimationData(string anim_name)
	{
		foreach (var container in _AnimationFileTable)
		{
			if (container._AnimName == anim_name)
			{
				return container;
			}
		}

		return null;
	}

	// ファイル名を返す
	public string getAnimationFilename(string anim_name)
	{
		foreach (var container in _AnimationFileTable)
		{
			if (container._AnimName == anim_name)
			{
				return container._Filename;
			}
		}

		return string.Empty;
	}

	// モーションのパスを返す
	public string getAnimationMotionPath(string anim_name)
	{
		foreach (var container in _AnimationFileTable)
		{
			if (container._AnimName == anim_name)
			{
				return container._MotionPath;
			}
		}

		return string.Empty;
	}
}
