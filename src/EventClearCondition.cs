/*
 * Event clear requirements: None at 0 or SRank at 1, by declaration order.
 */
using UnityEngine;

public enum EventClearCondition
{
	None,
	SRank,
};
