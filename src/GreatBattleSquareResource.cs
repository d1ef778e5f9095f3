/*
 * A scene singleton that holds prefab references set in the inspector. One group covers the board
 * square kinds: branch, disabled, empty, enemy, event, force stop, goal, selectable, start and
 * treasure. The other group covers event markers: token, small and large heal, dice one to five,
 * and small and large star. Other code reads them through the singleton instance.
 */
using UnityEngine;

public class GreatBattleSquareResource : SingletonMonoBehaviour<GreatBattleSquareResource>
{
	// リソース
	// マス目
	[SerializeField] public GameObject _branch;
	[SerializeField] public GameObject _disabled;
	[SerializeField] public GameObject _empty;
	[SerializeField] public GameObject _enemy;
	[SerializeField] public GameObject _event;
	[SerializeField] public GameObject _forceStopAct;
	[SerializeField] public GameObject _forceStopInAct;
	[SerializeField] public GameObject _goal;
	[SerializeField] public GameObject _selectable;
	[SerializeField] public GameObject _start;
	[SerializeField] public GameObject _treasure;
	// イベント表示用
	[SerializeField] public GameObject _eventToken;
	[SerializeField] public GameObject _eventHealS;
	[SerializeField] public GameObject _eventHealL;
	[SerializeField] public GameObject _eventDice1;
	[SerializeField] public GameObject _eventDice2;
	[SerializeField] public GameObject _eventDice3;
	[SerializeField] public GameObject _eventDice4;
	[SerializeField] public GameObject _eventDice5;
	[SerializeField] public GameObject _eventStarS;
	[SerializeField] public GameObject _eventStarL;
}
