// Stand-in for the install-tracking SDK (FoxPlugin): offline, it reports nothing; calls are accepted and dropped.
public static class FoxPlugin
{
	public static void sendStartSession()
	{
	}

	public static void sendEndSession()
	{
	}

	public static void sendConversion(string url)
	{
	}

	public static void sendLtv(int cvId, string buid)
	{
	}

	public static void addParameter(string name, string value)
	{
	}

	public static void sendEvent(string eventName, string action, string label, int value)
	{
	}

	public static void sendEventPurchase(string eventName, string action, string label, string itemName, string sku,
		string category, double price, int quantity, string currency)
	{
	}
}
