using UnityEngine;
using System;
using UnityEngine.Purchasing;
using Tapjoy;

/// <summary>
/// Unity IAP listener for the cash shop. It registers the consumable products, fills the price
/// labels once the store is ready, and grants gold, NoAds and, for the larger packs, a random
/// unlock when a purchase is processed.
/// </summary>
public class CashShop : MonoBehaviour, IStoreListener {

  public static CashShop Instance;

  public GameObject CashShop_HUD;
  public GameObject CashShop_Window;

  /// <summary>
  /// These are static and assigned only in OnInitialized. Both must be non-null before buying or
  /// restoring; see IsInitialized.
  /// </summary>
  private static IStoreController storeController;
  private static IExtensionProvider extensionProvider;



  public const string productId_Gold_100 = "gold_100";
  public const string productId_StarterPackage = "starterpackage";
  public const string productId_Gold_200 = "gold_200";
  public const string productId_Gold_400 = "gold_400";
  public const string productId_Gold_1600 = "gold_1600";
  public const string productId_Gold_3800 = "gold_3800";
  public const string productId_Gold_7700 = "gold_7700";

  public UILabel Gold_100_Price;
  public UILabel StarterPackage_Price;
  public UILabel Gold_200_Price;
  public UILabel Gold_400_Price;
  public UILabel Gold_1600_Price;
  public UILabel Gold_3800_Price;
  public UILabel Gold_7700_Price;

  public GameObject Reward_Ob;
  public UISprite Human;
  public UISprite Zombie;
  public UISprite Weapon;

  void Awake()
  {
    Instance = this;
  }

  void Start()
  {
    InitializePurchasing();
  }
  public void InitializePurchasing()
  {
    var module = StandardPurchasingModule.Instance();

    // Create a builder, first passing in a suite of Unity provided stores.
    var builder = ConfigurationBuilder.Instance(module);

    // Each product uses the same id on both stores, so ProcessPurchase can switch on definition.id
    // using the constants above.
    builder.AddProduct(productId_StarterPackage, ProductType.Consumable, new IDs{ 
      { productId_StarterPackage, AppleAppStore.Name },
      { productId_StarterPackage, GooglePlay.Name }});
    builder.AddProduct(productId_Gold_200, ProductType.Consumable, new IDs{ 
      { productId_Gold_200, AppleAppStore.Name },
      { productId_Gold_200, GooglePlay.Name }});
    builder.AddProduct(productId_Gold_400, ProductType.Consumable, new IDs{ 
      { productId_Gold_400, AppleAppStore.Name },
      { productId_Gold_400, GooglePlay.Name }});
    builder.AddProduct(productId_Gold_1600, ProductType.Consumable, new IDs{ 
      { productId_Gold_1600, AppleAppStore.Name },
      { productId_Gold_1600, GooglePlay.Name }});
    builder.AddProduct(productId_Gold_3800, ProductType.Consumable, new IDs{ 
      { productId_Gold_3800, AppleAppStore.Name },
      { productId_Gold_3800, GooglePlay.Name }});
    builder.AddProduct(productId_Gold_7700, ProductType.Consumable, new IDs{ 
      { productId_Gold_7700, AppleAppStore.Name },
      { productId_Gold_7700, GooglePlay.Name }});

    // Initialization is asynchronous. The result arrives later in OnInitialized or
    // OnInitializeFailed.
    UnityPurchasing.Initialize(this, builder);
  }
  private bool IsInitialized()
  {
    // Only say we are initialized if both the Purchasing references are set.
    return storeController != null && extensionProvider != null;
  }
  public void Button_Buy_Gold_100()
  {
    BuyProductID(productId_Gold_100);
  }
  /// <summary>
  /// A repeat starter purchase is refused only when Bought_StarterPackage exists and is true. A
  /// missing key counts as not bought. ProcessPurchase writes this flag.
  /// </summary>
  public void Button_Buy_StarterPackage()
  {

    if(ES2.Exists("Bought_StarterPackage"))
    {
      if(!ES2.Load<bool>("Bought_StarterPackage"))
      {
        BuyProductID(productId_StarterPackage);
      }
      else
      {
        UI_HUDCombat.Instance.Do_CenterMassage_Up("Already purchase");
      }
    }
    else
    {
      BuyProductID(productId_StarterPackage);
    }


  }
  public void Button_Buy_Gold_200()
  {
    BuyProductID(productId_Gold_200);
  }
  public void Button_Buy_Gold_400()
  {
    BuyProductID(productId_Gold_400);
  }
  public void Button_Buy_Gold_1600()
  {
    BuyProductID(productId_Gold_1600);
  }
  public void Button_Buy_Gold_3800()
  {
    BuyProductID(productId_Gold_3800);
  }
  public void Button_Buy_Gold_7700()
  {
    BuyProductID(productId_Gold_7700);
  }

  /// <summary>
  /// Returns true unless the device reports no reachability at all; a carrier or wifi connection
  /// both count as online.
  /// </summary>
  public bool Check_Network()
  {
    if(Application.internetReachability == NetworkReachability.NotReachable)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// storeController is read without a null check, so call this only after OnInitialized has stored
  /// it. Every id read here must be one added in InitializePurchasing.
  /// </summary>
  public void Set_Text()
  {
    StarterPackage_Price.text = storeController.products.WithID(productId_StarterPackage).metadata.localizedPriceString;
    Gold_200_Price.text = storeController.products.WithID(productId_Gold_200).metadata.localizedPriceString;
    Gold_400_Price.text = storeController.products.WithID(productId_Gold_400).metadata.localizedPriceString;
    Gold_1600_Price.text = storeController.products.WithID(productId_Gold_1600).metadata.localizedPriceString;
    Gold_3800_Price.text = storeController.products.WithID(productId_Gold_3800).metadata.localizedPriceString;
    Gold_7700_Price.text = storeController.products.WithID(productId_Gold_7700).metadata.localizedPriceString;
  }
  /// <summary>
  /// This only starts the purchase; the outcome comes later through ProcessPurchase or
  /// OnPurchaseFailed. Failures here are only logged, and the caller gets no result.
  /// </summary>
  public void BuyProductID(string productId)
  {
    // If Purchasing has been initialized ...
    try
    {
      if (IsInitialized())
      {
        // ... look up the Product reference with the general product identifier and the Purchasing 
        // system's products collection.
        Product product = storeController.products.WithID(productId);

        // If the look up found a product for this device's store and that product is ready to be sold ... 
        if (product != null && product.availableToPurchase)
        {
          Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
          // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
          // asynchronously.
          storeController.InitiatePurchase(product);
        }
        // Otherwise ...
        else
        {
          // ... report the product look-up failure situation  
          Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }

        

      }
      // Otherwise ...
      else
      {
        // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
        // retrying initiailization.
        Debug.Log("BuyProductID FAIL. Not initialized.");
      }
    }
    catch (Exception e)
    {
      Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
    }
  }
  // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
  // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
  public void RestorePurchase()
  {

    // If Purchasing has not yet been set up ...
    if (!IsInitialized())
    {
      // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
      Debug.Log("RestorePurchases FAIL. Not initialized.");
      return;
    }
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.OSXPlayer)
    {
      // ... begin restoring purchases
      Debug.Log("RestorePurchases started ...");

      // Fetch the Apple store-specific subsystem.
      var apple = extensionProvider.GetExtension<IAppleExtensions>();
      // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
      // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
      apple.RestoreTransactions((result) => {
        // The first phase of restoration. If no more responses are received on ProcessPurchase then 
        // no purchases are available to be restored.
        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
      });
    }
    // Otherwise ...
    else {
      // We are not running on an Apple device. No work is necessary to restore purchases.

      Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }
  }


  //  
  // --- IStoreListener
  //

  public void OnInitialized(IStoreController sc, IExtensionProvider ep)
  {
    // Purchasing has succeeded initializing. Collect our Purchasing references.
    Debug.Log("OnInitialized : PASS");

    // Overall Purchasing system, configured with products for this application.
    storeController = sc;
    // Store specific subsystem, for accessing device-specific store features.
    extensionProvider = ep;

    // Prices can be filled only here, once the controller holds the store's product metadata.
    Set_Text();



  }


  public void OnInitializeFailed(InitializationFailureReason reason)
  {
    // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
    Debug.Log("OnInitializeFailed InitializationFailureReason:" + reason);
  }


  /// <summary>
  /// Every grant is saved before Complete is returned, because Complete tells the store the
  /// consumable has been delivered and it will not be sent again. Gold is read once, raised by the
  /// pack amount and written back. An id with no case grants nothing but is still completed.
  /// </summary>
  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
  {
    // A consumable product has been purchased by this user.
    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));




    int Gold_CashShop = ES2.Load<int>("Gold");
    switch (args.purchasedProduct.definition.id)
    {
      case productId_StarterPackage:
        Gold_CashShop += 1500;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");
        ES2.Save(true, "Bought_StarterPackage");
        ModuleMaster.Instance.Close_Window();
        UI_OutGame.Instance.Status_Ini();
        break;


      case productId_Gold_200:
        Gold_CashShop += 200;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");
        ModuleMaster.Instance.Close_Window();
        UI_OutGame.Instance.Status_Ini();
        break;

      case productId_Gold_400:
        Gold_CashShop += 400;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");
        ModuleMaster.Instance.Close_Window();
        UI_OutGame.Instance.Status_Ini();
        break;

      case productId_Gold_1600:
        Gold_CashShop += 1600;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");

        // The int overload excludes the upper bound, so Reward is 7 to 14, giving keys such as
        // Human_Own_9.
        int Reward = UnityEngine.Random.RandomRange(7, 15);
        string RewardIndexKey = "Human_Own_" + string.Format("{0}", Reward);
        ES2.Save(true, RewardIndexKey);
        Human.spriteName = "Character_" + string.Format("{0}", Reward);
        Human.gameObject.SetActive(true);
        Zombie.gameObject.SetActive(false);
        Weapon.gameObject.SetActive(false);
        // The shop panel is swapped for the reward panel that shows the unlocked sprite.
        UI_OutGame.Instance.CashShop_Ob.SetActive(false);
        UI_OutGame.Instance.CashShop_Reward.SetActive(true);
        UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
        UI_OutGame.Instance.Status_Ini();
        break;

      case productId_Gold_3800:
        Gold_CashShop += 3800;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");

        // Same rule as above: Reward is 23 to 30, shown on the Zombie sprite.
        Reward = UnityEngine.Random.RandomRange(23, 31);
        RewardIndexKey = "Human_Own_" + string.Format("{0}", Reward);
        ES2.Save(true, RewardIndexKey);
        Zombie.spriteName = "Character_" + string.Format("{0}", Reward);
        Human.gameObject.SetActive(false);
        Zombie.gameObject.SetActive(true);
        Weapon.gameObject.SetActive(false);
        UI_OutGame.Instance.CashShop_Ob.SetActive(false);
        UI_OutGame.Instance.CashShop_Reward.SetActive(true);
        UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
        UI_OutGame.Instance.Status_Ini();
        break;

      case productId_Gold_7700:
        Gold_CashShop += 7700;
        ES2.Save(Gold_CashShop, "Gold");
        ES2.Save(true, "NoAds");


        // Reward is 1 to 3, then multiplied by 4, so the weapon index is 4, 8 or 12.
        Reward = UnityEngine.Random.RandomRange(1, 4);
        Reward *= 4;
        RewardIndexKey = "Weapon_Own_" + string.Format("{0}", Reward);
        ES2.Save(true, RewardIndexKey); 
        Weapon.spriteName = "Weapon_" + string.Format("{0}", Reward);
        // The sprite is shown at half its atlas height; for example, a sprite 200 pixels tall gets
        // a height of 100. The width is left unchanged.
        int Height = Weapon.gameObject.GetComponent<UISprite>().atlas.GetSprite("Weapon_" + string.Format("{0}", Reward)).height;
        Weapon.height = Height / 2;
        Human.gameObject.SetActive(false);
        Zombie.gameObject.SetActive(false);
        Weapon.gameObject.SetActive(true);
        UI_OutGame.Instance.CashShop_Ob.SetActive(false);
        UI_OutGame.Instance.CashShop_Reward.SetActive(true);
        UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
        UI_OutGame.Instance.Status_Ini();
        break;

    }





    // Return a flag indicating whether this product has completely been received, or if the application needs 
    // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
    // saving purchased products to the cloud, and when that save is delayed. 
    return PurchaseProcessingResult.Complete;





  }


  /// <summary>
  /// This logs the store-specific id, which can differ from the definition.id used elsewhere.
  /// </summary>
  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
  {
    // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
    // this reason with the user to guide their troubleshooting actions.
    Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
  }
  /// <summary>
  /// Other popups are closed first; then the backdrop and the shop window are turned on.
  /// </summary>
  public void Open_CashShop_Window()
  {
    UI_OutGame.Instance.Close_PopUp();
    UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
    CashShop_Window.SetActive(true);
  }


}
