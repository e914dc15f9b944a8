// Stand-in for the mobile plug-in's billing (UM_InAppPurchaseManager and its results): one product, never paid unless a test says so.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    private const string UNLOCK_APP_ID = "unlock_app";

    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    private UM_InAppProduct m_unlockApp = new UM_InAppProduct("$2.99");
    private List<string> m_paid = new List<string>();

    /// <summary>
    /// Connects to the store at once and answers through OnBillingConnectFinishedAction.
    /// </summary>
    public void Init()
    {
        OnBillingConnectFinishedAction?.Invoke(new UM_BillingConnectionResult(true, "Connected"));
    }

    /// <summary>
    /// Null for a product the store does not list.
    /// </summary>
    public UM_InAppProduct GetProductById(string id)
    {
        return id == UNLOCK_APP_ID ? m_unlockApp : null;
    }

    public bool IsProductPurchased(string id)
    {
        return m_paid.Contains(id);
    }

    /// <summary>
    /// No payment can be made here: the flow finishes unsuccessful (code 1, cancelled) unless a
    /// test marked the product paid.
    /// </summary>
    public void Purchase(string id)
    {
        bool paid = m_paid.Contains(id);
        OnPurchaseFlowFinishedAction?.Invoke(new UM_PurchaseResult(paid, paid ? 0 : 1));
    }

    /// <summary>
    /// For tests only (visible to the test assembly alone): the store answers that id was paid for.
    /// </summary>
    internal void SetPurchasedForTest(string id)
    {
        m_paid.Add(id);
    }
}

public class UM_InAppProduct
{
    public UM_InAppProduct(string localizedPrice)
    {
        LocalizedPrice = localizedPrice;
    }

    public string LocalizedPrice { get; private set; }
}

public class UM_BillingConnectionResult
{
    public readonly bool isSuccess;
    public readonly string message;

    public UM_BillingConnectionResult(bool isSuccess, string message)
    {
        this.isSuccess = isSuccess;
        this.message = message;
    }
}

public class UM_PurchaseResult
{
    public readonly bool isSuccess;
    public readonly int ResponceCode;

    public UM_PurchaseResult(bool isSuccess, int responceCode)
    {
        this.isSuccess = isSuccess;
        ResponceCode = responceCode;
    }
}
