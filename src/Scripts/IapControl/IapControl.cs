/*
 * Wraps Unity IAP as a lazily created singleton. The static BuyDog, BuyPoint and Restore calls
 * forward to one instance, whose Start begins store initialization with twelve dog products and a
 * point product, all consumable. Each call stores the caller's result delegate in a shared field,
 * so ProcessPurchase, OnPurchaseFailed and the failure paths of BuyProductID report to whichever
 * delegate was stored last. Purchases attempted before OnInitialized has stored the controller
 * fail at once with a false result. The controller and extension provider are static, so a later
 * instance skips initialization once the store is ready.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class IapControl : MonoBehaviour, IStoreListener
{
    public static string productPrefix = "spacedog.buydog_";
    private string[] productIds = {"buydog_wolly", "buydog_jjiny", "buydog_bull", "buydog_hao", "buydog_pompom", "buydog_corgi", "buydog_hiro", "buydog_daisy", "buydog_bella", "buydog_max", "buydog_chao", "buydog_coon"};
    private string productIdPoint = "spacedog.buy_point";

    public delegate void ResultDelegate(bool result, PurchaseEventArgs args);
    public delegate void ResultDelegateRestoreEnd();

    private static IStoreController m_StoreController = null;
    private static IExtensionProvider m_StoreExtensionProvider = null;

    private ResultDelegate resultDelegate;
    private ResultDelegateRestoreEnd resultDelegateRestoreEnd;

    private static IapControl inst = null;
    private static UnityEngine.Object lockObj = new UnityEngine.Object();

    private bool isInit = false;

    /// <summary>
    /// The instance is created on first use through Factory.MakeIapControlDontDestroy, and the null
    /// check is repeated inside the lock so this getter makes only one instance.
    /// </summary>
    private static IapControl Inst
    {
        get
        {
            if (inst == null)
            {
                lock (lockObj)
                {
                    if (inst == null)
                    {
                        inst = Factory.MakeIapControlDontDestroy();
                    }
                }
            }

            return inst;
        }
    }

    public static void Init()
    {
        // Apart from setting the flag, calling Init makes Inst create the instance.
        if (Inst.isInit == false)
        {
            Inst.isInit = true;
        }
    }

    public static void BuyDog(int charIndex, ResultDelegate _resultDelegate)
    {
        int index = 0;

        // charIndex 1 maps to the first product, and other indexes are offset by 4. So 4 also maps
        // to index 0 and 5 maps to buydog_jjiny, while 2, 3 or anything above 15 return without
        // calling the delegate.
        if (charIndex == 1)
        {
            index = 0;
        }
        else
        {
            index = charIndex - 4;

            if (index < 0 || index >= Inst.productIds.Length)
            {
                return;
            }

        }

        // This overwrites any delegate from an earlier call, and the store's later callbacks go to
        // this one.
        Inst.resultDelegate = _resultDelegate;
        Inst.BuyProductID(Inst.productIds[index]);
    }

    public static void BuyPoint(ResultDelegate _resultDelegate)
    {
        Inst.resultDelegate = _resultDelegate;
        Inst.BuyProductID(Inst.productIdPoint);
    }


    public static void Restore(ResultDelegate _resultDelegate, ResultDelegateRestoreEnd _resultDelegateRestoreEnd)
    {
        Inst.RestorePurchases(_resultDelegate, _resultDelegateRestoreEnd);
    }

    void Start()
    {
        if (IsInitialized() == false)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Both are set together in OnInitialized and stay null if initialization fails.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private void InitializePurchasing()
    {
        var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
        builder.Configure<IGooglePlayConfiguration> ().SetPublicKey ("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        
		for (int index = 0; index < productIds.Length; ++index)
		{
			// Dog products are registered as consumables, the same as the point product.
			builder.AddProduct(productIds[index], ProductType.Consumable);
		}

        builder.AddProduct(productIdPoint, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }



    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: SUCCESS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitialize: FAIL[" + error + "]");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    /// <summary>
    /// Buy the specified productId.
    /// </summary>
    private void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                // Unknown ids, and products the store marks unavailable, fall to the failure
                // branch.
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing Product:{0}", product.definition.id));
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    ExcuteResultDelegate(false, "BuyProductID: FAIL. Not purchasing product");
                }
            }
            else
            {
                ExcuteResultDelegate(false, "BuyProductID: FAIL. Not initialized");
            }
        }
        catch (Exception e)
        {
            ExcuteResultDelegate(false, "BuyProductID: FAIL. Exception during purchase" + e);
        }
    }

    /// <summary>
    /// リストア
    /// </summary>
    /// <param name="_resultDelegate">結果が返ってくるたびに呼ばれる</param>
    /// <param name="_resultDelegateRestoreEnd">全ての結果が返ってきた時に呼ばれる</param>
    public void RestorePurchases(ResultDelegate _resultDelegate, ResultDelegateRestoreEnd _resultDelegateRestoreEnd)

    {
        resultDelegate = _resultDelegate;
        resultDelegateRestoreEnd = _resultDelegateRestoreEnd;

        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            ExcuteResultDelegateRestoreEnd();
            return;
        }

        // Only Apple platforms run a restore. Restored purchases come back through ProcessPurchase
        // to resultDelegate, and the end delegate runs when RestoreTransactions reports back.
        // Other platforms only signal the end.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                ExcuteResultDelegateRestoreEnd();
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            ExcuteResultDelegateRestoreEnd();
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Success goes to the stored delegate with the full event args, then Complete is returned
        // so the store treats the purchase as finished.
        ExcuteResultDelegate(true, "ProcessPurchase: Success Receipt:"  + args.purchasedProduct.receipt.ToString(), args);

		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
		// Failures pass null args, so a delegate must check result before reading args.
		ExcuteResultDelegate(false, string.Format("OnPurchaseFailed: FAIL." + 
			"Product: '{0}'," + 
			"PurchaseFailureReason: {1}",
			product.definition.storeSpecificId,
			failureReason)
        );
	}


    public void ExcuteResultDelegate(bool result, string resultString, PurchaseEventArgs args = null)
    {
        // Without a delegate the outcome is only logged, and the message text is never passed to a
        // delegate.
        if (resultDelegate != null)
        {
            resultDelegate(result, args);
        }
        else
        {
            Debug.Log("ExcuteResultDelegate:" + resultString);
        }
    }

    public void ExcuteResultDelegateRestoreEnd()
    {
        // A missing end delegate is skipped silently, not logged.
        if (resultDelegateRestoreEnd != null)
        {
            resultDelegateRestoreEnd();
        }
    }
}
