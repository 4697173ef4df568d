/*
 * Connects the game to a purchasing layer in the current Android activity. It receives string
 * callbacks whose fields are split by '#' and '!', updates static purchase state, GlobalVariables
 * and PlayerPrefs, and calls the activity through JNI to start a purchase or remove ads.
 * OnInAppLoad sets canBuyInApp, which BuyInApp checks before sending a request. InAppBought and
 * the price handlers record purchases and prices.
 */
using UnityEngine;

public class ZenvirixAndroidInApps : MonoBehaviour
{
    #region Singleton

    static ZenvirixAndroidInApps instance;

    public static ZenvirixAndroidInApps Instance
    {
        get
        {
            // Awake assigns the instance directly, so this lookup runs only if Instance is read
            // before Awake.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(ZenvirixAndroidInApps)) as ZenvirixAndroidInApps;
            }

            return instance;
        }
    }

    #endregion

    /// <summary>
    /// False until OnInAppLoad receives identifier 1; while it is false, BuyInApp shows a popup
    /// instead of calling Android.
    /// </summary>
    public static bool canBuyInApp = false; //da li moze da se kupuje ili ne

    /// <summary>
    /// Raw text of the last PriceForAllInApps message, stored without parsing.
    /// </summary>
    public static string inAppsPrices = string.Empty;

    void Awake()
    {
        instance = this;
        // Gives the object a fixed name whatever it was called in the scene; DontDestroyOnLoad
        // keeps it, with its static state, across scene changes.
        transform.name = "ZenvirixAndroidInApps";
        DontDestroyOnLoad(gameObject);
    }

    //povratna fja kada je inapp load
    void OnInAppLoad(string fullsg)
    {
        Debug.Log("ON INAPP LOAD: " + fullsg);
        // The message must contain a '#'; with none, messages[1] is out of range and the handler
        // throws before changing anything.
        string[] messages = fullsg.Split(new[] { '#' });
        string inappIdentifier = messages[0];
        string status = messages[1];

        if (inappIdentifier.Equals("1"))
        {
            canBuyInApp = true;
        }
    }

    // povratna fja - sta da se desi nakon bought inapp
    public void InAppBought(string message)
    {
        Debug.Log("IN APP BOUGHT: " + message);
        string[] messages = message.Split(new[] { '#' });
        string inappIdentifier = messages[0];
        string status = messages[1];

        // Status 0 is the success path, and only the remove_ads identifier has an effect there.
        if (status == "0")
        {
            switch (inappIdentifier)
            {
                case "remove_ads":
                    // The purchase is saved and flagged before the UI and native calls, so an
                    // exception in those still leaves RADSForever stored.
                    PlayerPrefs.SetInt("RADSForever", 1);
                    PlayerPrefs.Save();
                    GlobalVariables.removeAdsBought = true;
                    MainScene.Instance.RemoveAdsBought();

                    try
                    {
                        // Asks the current Android activity, through JNI, to run its RemoveAds
                        // method; any exception, such as when running outside Android, is
                        // swallowed.
                        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                jo.Call("RemoveAds");
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
            }
        }
        else
        {
            // Each listed status has an empty case and unlisted ones match none, so every non-zero
            // status leaves all state unchanged.
            switch (status)
            {
                //else - dobio je odredjenu gresku
                case "-1":
                    break;
                case "-2":
                    break;
                case "-3":
                    break;
                case "-4":
                    break;
                case "-5":
                    break;
                case "-6":
                    break;
                case "-7":
                    break;
                case "-8":
                    break;
                case "-9":
                    break;
                case "-10":
                    break;
                case "1":
                    break;
                case "2":
                    break;
                case "3":
                    break;
                case "4":
                    break;
                case "5":
                    break;
                case "6":
                    break;
                case "7":
                    break;
                case "8":
                    break;
                case "-1000":
                    break;
                case "-1001":
                    break;
                case "-1002":
                    break;
                case "-1003":
                    break;
                case "-1004":
                    break;
                case "-1005":
                    break;
                case "-1006":
                    break;
                case "-1007":
                    break;
                case "-1008":
                    break;
                case "-1009":
                    break;
                case "-1010":
                    break;
            }
        }
    }

    //povratna fja za sve inapps
    void PriceForAllInApps(string fullmsg)
    {
        Debug.Log("full msg: " + fullmsg);
        inAppsPrices = fullmsg;
        // Example: "remove_ads#0.99#true!other#1.49#false" splits into two entries; the first sets
        // the price to 0.99 and marks ads as removed, and the second matches no case. Each entry
        // needs two '#' separators, or the indexing throws.
        string[] messages = fullmsg.Split(new[] { '!' });

        for (int i = 0; i < messages.Length; i++)
        {
            string[] singleInApp = messages[i].Split(new[] { '#' });

            string inappIdentifier = singleInApp[0];
            string priceStr = singleInApp[1];
            string boughtBefore = singleInApp[2];

            switch (inappIdentifier)
            {
                case "remove_ads":
                    GlobalVariables.priceRemoveAds = priceStr;

                    if (boughtBefore.Equals("true"))
                    {
                        GlobalVariables.removeAdsBought = true;

                        // The key is written only if it is absent, but Save runs either way.
                        if (!PlayerPrefs.HasKey("RADSForever"))
                        {
                            PlayerPrefs.SetInt("RADSForever", 1);
                        }
                        
                        PlayerPrefs.Save();
                    }
                    break;
            }
        }
    }

    //povratna fja za pojedinacne inapps
    void PriceInApp(string message)
    {
        // Expects identifier#price; only remove_ads updates a stored price.
        string[] messages = message.Split(new[] { '#' });

        string inappIdentifier = messages[0];
        string priceStr = messages[1];

        switch (inappIdentifier)
        {
            case "remove_ads":
                GlobalVariables.priceRemoveAds = priceStr;
                break;
        }
    }

    //pop up za obavestenje da on ne moze da kupi in-app
    void CantBuyPopUp()
    {
        MainScene.Instance.ShowNoInAppPopup();
    }

    //funkcija za kupovinu inapp-a
    public void BuyInApp(string ID)
    {
        // When purchasing is allowed, the ID goes to the activity's BuyInApp method and a JNI
        // failure is only logged; otherwise MainScene shows its no-purchase popup.
        if (canBuyInApp)
        {
            try
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jo.Call("BuyInApp", ID.ToString());
                    }
                }
            }
            catch
            {
                Debug.Log("Error Contacting Android - BuyInApp! " + ID);
            }
        }
        else
        {
            CantBuyPopUp();
            Debug.Log("Can't buy in-app! " + ID);
        }
    }

}
