/*
 * Friend list that adds nothing to the base panel, so its rows get no click handlers.
 */
namespace Option
{
	public class PanelFriendListSearch : PanelFriendListBase
	{
	}
}
