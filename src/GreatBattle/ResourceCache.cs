/*
 * Keeps a component that survives scene loads, loads animation clips from asset bundles and
 * remembers the last clip loaded under each name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	public class ResourceCache : SingletonMonoBehaviour<ResourceCache>
	{
		/// <summary>
		/// GreatBattle内共通で使用するモーション群
		/// 各クラス固有で使用するモーション群は各クラス側で管理してください
		/// </summary>
		private Dictionary<string, AnimationClip> _motions = new Dictionary<string, AnimationClip>();

		/// <summary>
		/// 初期処理
		/// </summary>
		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public AnimationClip GetMotion(string name, string path)
		{
			AnimationClip clip = AssetBundleManager.Instance.GetObject(typeof(AnimationClip), name, path) as AnimationClip;
			// Overwrites any earlier entry, even with null, so GetCacheMotion returns whatever the
			// latest GetMotion for that name produced.
			_motions[name] = clip;
			return clip;
		}

		public void ForceDestroy()
		{
			Destroy(gameObject);
		}

		public AnimationClip GetCacheMotion(string name, string path)
		{
			AnimationClip ret = null;
			// Looks up by name only; names never passed to GetMotion give null.
			_motions.TryGetValue(name, out ret);
			return ret;
		}
	}
}
