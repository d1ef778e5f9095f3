/*
 * Declares an empty iOS binding class in the SmartBeat namespace.
 */
using UnityEngine;

namespace SmartBeat
{
	public class SmartBeatIOSBinding
	{
	}
}
