/*
 * Builds the party status panel: Initialize creates one character view per placeholder in
 * _nullCharas, using the loop index as the party slot, reparents it to that placeholder at its
 * origin, and keeps it in _characterViews.
 */
using System.Collections.Generic;
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦のパーティステータス
/// </summary>
public class GreatBattlePartyStatusView : BaseObject
{
    [SerializeField] GameObject[] _nullCharas;

    List<GreatBattlePartyStatusCharacterView> _characterViews =
        new List<GreatBattlePartyStatusCharacterView>();

	public void Initialize(Player player)
    {
        var charNum = _nullCharas.Length;

        for (int i = 0; i < charNum; i++)
        {
            var charView = GreatBattlePartyStatusCharacterView.Create(player, i, base.gameObject);
            charView.gameObject.transform.parent = _nullCharas[i].transform;
            charView.gameObject.transform.localPosition = Vector3.zero;
            _characterViews.Add(charView);
        }
    }
}
