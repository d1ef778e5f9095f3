// The host's part: the start-up scenes' wiring (boot, data check, title).
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterStartUp()
	{
		// The title scene holds one debug button slot, which SetDebugButtonsActive reads.
		Wire<SeqTitle>(title => title._debugButtons = new GameObject[1]);
	}
}
