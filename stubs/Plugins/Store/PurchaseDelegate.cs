// Stand-in for the store plug-in's receiver (PurchaseDelegate): keeps the purchase status, the product list and the
// count of transactions being committed; each open transaction is handed to the parent object as the message
// "FinishPurchase" with its transaction id, and the parent reports back through SetPurchaseStatus.
using System.Collections.Generic;
using UnityEngine;

public class PurchaseDelegate : MonoBehaviour
{
	public enum ePurchaseStatus
	{
		NONE,
		PURCHASE,
		PURCHASE_USER_OK,
		PURCHASE_USER_CANCEL,
		PURCHASE_USER_COMMIT_END,
		PURCHASE_USER_GAMESERVER_ERR,
		SUCCEEDED,
		FAILED_SERVER,
		eSTATUS_FINISTED,
	}

	private static GameObject _parent;
	private static ePurchaseStatus _status = ePurchaseStatus.NONE;
	private static int _commitingNum;
	private static readonly HashSet<string> _products = new HashSet<string>();
	private static bool _downloadComplete;

	public static void SetParent(GameObject parent)
	{
		_parent = parent;
	}

	/// <summary>
	/// The store lists every product it is asked about, under its id and with no price.
	/// </summary>
	public static void DownloadProducts(string[] productIds)
	{
		_products.UnionWith(productIds);
		_downloadComplete = true;
	}

	public static bool IsDownloadComplete()
	{
		return _downloadComplete;
	}

	public static string GetTitle(string productId)
	{
		return _products.Contains(productId) ? productId : null;
	}

	public static string GetPrice(string productId)
	{
		return _products.Contains(productId) ? string.Empty : null;
	}

	public static void Buy(string productId)
	{
		_status = PurchasePlugin.Purchase(productId);
	}

	public static void ExecTransactionCommit()
	{
		List<string> transactions = PurchasePlugin.GetTransactions();
		_commitingNum = transactions.Count;
		foreach (string transactionId in transactions) {
			_parent.SendMessage("FinishPurchase", transactionId);
		}
	}

	public static int GetCommitingNum()
	{
		return _commitingNum;
	}

	public static ePurchaseStatus GetPurchaseStatus()
	{
		return _status;
	}

	/// <summary>
	/// The parent's answer for one committed transaction: SUCCEEDED ends it as COMMIT_END, FAILED_SERVER as
	/// GAMESERVER_ERR.
	/// </summary>
	public static void SetPurchaseStatus(ePurchaseStatus status)
	{
		if (status == ePurchaseStatus.SUCCEEDED || status == ePurchaseStatus.FAILED_SERVER) {
			_commitingNum--;
			status = (status == ePurchaseStatus.SUCCEEDED) ? ePurchaseStatus.PURCHASE_USER_COMMIT_END : ePurchaseStatus.PURCHASE_USER_GAMESERVER_ERR;
		}
		_status = status;
	}
}
