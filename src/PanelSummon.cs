/*
 * Builds and manages the row of name panels for the party. Initialize creates one PanelSummonChara
 * for each active or helper-summon player, parents it under a slot holder and gives all of them
 * one shared tween adjuster. The selection calls decide which panels are highlighted by matching
 * each panel's target character. SetPanelAbove moves slot holders between this panel's GUI layer
 * and the battle GUI's ability root.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelSummon : BaseObject
{

	[SerializeField]
	GameObject[] _nullCharas;

	[SerializeField]
	GameObject _nullHelper;
	PanelSummonChara[] _panelSummonCharas;

	NGUITweenAdjuster adjuster;

	void Awake()
	{
		// One adjuster, set to wait for a start, is created here and cleared and handed to every
		// panel on each Initialize.
		adjuster = gameObject.AddComponent<NGUITweenAdjuster>();
		adjuster.isWaitStart = true;
	}


	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		// Panels from an earlier Initialize are destroyed first, so calling it again rebuilds the
		// row instead of stacking panels.
		if (_panelSummonCharas != null)
		{
			foreach (var panel in _panelSummonCharas)
			{
				if (panel != null)
					GameObject.Destroy(panel.gameObject);
			}
			_panelSummonCharas = null;
		}

		adjuster.Clear();

		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		// The array is sized for all players but filled compactly, so any slots past the last
		// counted player stay null. This is why every loop here checks for null.
		_panelSummonCharas = new PanelSummonChara[players.Count];
		int i = 0;
		foreach (var item in players)
		{
			if (item.IsActive() || item.IsHelperSummon)
			{
				// A helper summon uses _nullHelper; any other counted player takes the _nullCharas
				// slot at the compacted index. For example, with an inactive A and an active B, B
				// uses _nullCharas[0].
				_panelSummonCharas[i] = PanelSummonChara.Create(item.IsHelperSummon ? _nullHelper : _nullCharas[i]);
				_panelSummonCharas[i].Initialize(item, adjuster);
				i++;
			}
		}
	}

	/// <summary>
	/// 指定キャラを選択状態にします
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="additive">現在の選択状態を残して加える場合はtrueを渡してください</param>
    /// <param name="apeal">reset code for result scene fix</param>
    public void SelectChara(CharaBehavior chara, bool additive = false, bool apeal = true)
	{
		if (_panelSummonCharas != null)
		{

			for (int i = 0; i < _panelSummonCharas.Length; i++)
			{
				PanelSummonChara panel = _panelSummonCharas[i];
				if (panel != null)
				{
					bool isTarget = (panel.targetChara == chara);
					// When not additive, every panel is set, with only the target selected. When
					// additive, only the target panel is touched and other selections stay.
					if (!additive || isTarget)
					{
						panel.SetSelect(isTarget, apeal);
					}
				}
			}
		}
	}

	/// <summary>
	/// swapping instance panel behavior
	/// </summary>
	/// <param name="chara"></param>
	public void SetPanelAbove( CharaBehavior chara )
	{
		// reset lock on the panel have been set above the field
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().ResetCutInGUI( );

		if ( _panelSummonCharas != null )
		{
			for ( int i = 0; i < _panelSummonCharas.Length; i++ )
			{
				PanelSummonChara panel = _panelSummonCharas[ i ];
				if ( panel == null )
				{
					continue;
				}
				GameObject nullTarget = null;
				// The holder is chosen by the same rule as in Initialize, so index i maps to the
				// same slot.
				if ( panel.targetChara.IsHelperSummon )
				{
					nullTarget = _nullHelper;
				}
				else
				{
					nullTarget = _nullCharas[ i ];
				}

				// With no character given, every holder is returned under this panel.
				if ( chara == null )
				{
					//１体（ボス）、のはずなので、まるごと入れちゃう
					SetPanelUnder( nullTarget );
				}
				else
				{
					if ( panel != null && panel.targetChara == chara )
					{
						SetPanelAbove( nullTarget );
					}
				}
			}
		}
	}

	/// <summary>
	/// change panel root ( over field )
	/// </summary>
	/// <param name="nullObj"></param>
	void SetPanelAbove(GameObject nullObj)
	{
		InterfaceManager IM = SingletonMonoBehaviour<InterfaceManager>.Instance;
		// The layer check skips holders that are already in the ability layer, and SetPanelUnder
		// does the same for the GUI layer.
		if ( nullObj != null && nullObj.layer != IM.AbilityLayer )
		{
			IM.ChangeParent( nullObj, IM.GetBattleGUI()._abilityRoot.transform, IM.AbilityLayer );
		}
	}
	void SetPanelUnder(GameObject nullObj)
	{
		InterfaceManager IM = SingletonMonoBehaviour<InterfaceManager>.Instance;
		if ( nullObj != null && nullObj.layer != IM.GuiLayer )
		{
			IM.ChangeParent( nullObj, cachedTransform, IM.GuiLayer );
		}
	}
	/// <summary>
	/// Deselects every panel whose target is this character, passing true for the appeal flag.
	/// </summary>
	public void UnselectChara(CharaBehavior chara)
	{
		if (_panelSummonCharas != null)
		{
			foreach (var panel in _panelSummonCharas)
			{
				if (panel != null && panel.targetChara == chara)
				{
					panel.SetSelect(false, true);
				}
			}
		}
	}

	/// <summary>
	/// 指定キャラの画面下部に表示される名前パネルの参照
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	public PanelSummonChara GetCharaPanel(CharaBehavior chara)
	{
		// Returns the first panel whose target matches, or null when none match or before
		// Initialize has run.
		if (_panelSummonCharas != null)
		{
			for (int i = 0; i < _panelSummonCharas.Length; i++)
			{
				PanelSummonChara panel = _panelSummonCharas[i];
				if (panel != null && panel.targetChara == chara)
				{
					return panel;
				}
			}
		}

		return null;
	}
}
