// Stand-in for the store plug-in (PurchasePlugin): a store that takes no payment. A purchase request ends cancelled
// unless a test sets TestAnswer; only an approved request leaves a transaction open until FinishTransaction.
using System.Collections.Generic;

public static class PurchasePlugin
{
	/// <summary>
	/// How the store answers a purchase request. Test-only: nothing in the game or the host sets it.
	/// </summary>
	public static PurchaseDelegate.ePurchaseStatus TestAnswer = PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_CANCEL;

	private static readonly Dictionary<string, string> _transactions = new Dictionary<string, string>();
	private static int _lastTransaction;

	public static void Install(string receiverName)
	{
	}

	/// <summary>
	/// Answers a request for productId; an approved one opens a transaction whose receipt names the product.
	/// </summary>
	internal static PurchaseDelegate.ePurchaseStatus Purchase(string productId)
	{
		if (TestAnswer == PurchaseDelegate.ePurchaseStatus.PURCHASE_USER_OK) {
			_transactions[(++_lastTransaction).ToString()] = productId;
		}
		return TestAnswer;
	}

	internal static List<string> GetTransactions()
	{
		return new List<string>(_transactions.Keys);
	}

	public static int GetPurchaseItemNum()
	{
		return _transactions.Count;
	}

	public static void FinishTransaction(string transactionId)
	{
		_transactions.Remove(transactionId);
	}

	public static string GetReceipt(string transactionId)
	{
		string productId;
		return _transactions.TryGetValue(transactionId, out productId) ? productId : null;
	}

	public static string GetSignature(string transactionId)
	{
		return string.Empty;
	}

	public static bool isIAPError()
	{
		return false;
	}

	public static string getIAPErrorMessage()
	{
		return string.Empty;
	}

	public static int getIAPErrorCode()
	{
		return 0;
	}

	public static int getIAPErrorCodeResponse()
	{
		return 0;
	}

	public static int getIAPErrorTotal()
	{
		return 0;
	}

	public static void clearIAPError()
	{
	}
}
