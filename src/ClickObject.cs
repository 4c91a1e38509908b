/*
 * Bridges the game UI to an ad and channel service reached through MarReceive. Awake stores the
 * instance and maps the channel code string to AndroidChannelName, and Start registers this
 * component as listener, shows a banner and toggles channel-specific objects. A rewarded video
 * request sets AddLife or Roulette before ShowReward, and the service's RewardVideo callback
 * routes to SuccessVideo or FailVideo, which act on whichever flag is set and clear it. Update
 * handles the Escape key and hides AddText after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickObject : ADListener {

    /// <summary>
    /// Set in Awake; TitleUI reaches this component through it.
    /// </summary>
    public static ClickObject instance;
    /// <summary>
    /// Written only by IsVideo, so it holds the video availability from the last IsVideo call;
    /// TitleUI reads it to decide whether to show the reward button.
    /// </summary>
    public static bool hasaVedio = false;

    public GameObject LianXi;
    public GameObject RouletteSet;
    public GameObject AddText;
    public GameObject ResText;
    public GameObject Resoult;
    public GameObject OppoMoreGame;

    /// <summary>
    /// Seconds AddText has been visible; reset to zero when it reaches two.
    /// </summary>
    float time = 0;
    /// <summary>
    /// AddLife and Roulette record which reward a pending video is for; SuccessVideo checks AddLife
    /// first, so if both were set only the life is granted and Roulette stays set.
    /// </summary>
    bool AddLife = false;
    bool Roulette = false;

    public enum AndroidChannelName
    {
        /// <summary>
        /// Member values equal the channel code strings parsed in GetChannelName; Test is
        /// implicitly 0.
        /// </summary>
        Test, XiaoMi = 1005, Oppo = 1007, Vivo = 1008, HuaWei = 1012, ESS = 1238
    }

    public static AndroidChannelName ChannelName = AndroidChannelName.Test;

    private void Awake()
    {
        instance = this;
        // Runs in Awake so ChannelName is set before this component's Start reads it.
        GetChannelName();
    }

    void Start() {
        // Registering as listener is what lets RewardVideo receive video results.
        MarReceive.GetInstance().initADListener(this);
        InvokeRepeating("SucceedClockAds", 10, 10);
        ShowBanner();

        if (ChannelName == AndroidChannelName.Oppo)
        {
            OppoMoreGame.SetActive(true);
        }
        else
        {
            OppoMoreGame.SetActive(false);
        }
        if (ChannelName == AndroidChannelName.XiaoMi)
        {
            LianXi.SetActive(false);
        }
        else
        {
            LianXi.SetActive(true);
        }
    }

    public void GetChannelName()
    {
        // Any unrecognised code, including null, falls to the default and becomes Test.
        switch (MarReceive.GetInstance().getChannelName())
        {
            case "1005":
                ChannelName = AndroidChannelName.XiaoMi;
                break;
            case "1007":
                ChannelName = AndroidChannelName.Oppo;
                break;
            case "1008":
                ChannelName = AndroidChannelName.Vivo;
                break;
            case "1012":
                ChannelName = AndroidChannelName.HuaWei;
                break;
            case "1238":
                ChannelName = AndroidChannelName.ESS;     
                break;
            default:
                ChannelName = AndroidChannelName.Test;
                break;
        }
    }

    public void SuccessVideo()
    {
        if (AddLife)
        {
            AddLife = false;
            // GetInt returns 0 for a missing key, so the first reward stores 1; TitleUI.Update
            // re-reads this key every frame.
            PlayerPrefs.SetInt("Life", PlayerPrefs.GetInt("Life") + 1);
        }
        else if (Roulette)
        {
            Roulette = false;
            // Hides the result panel and shows the roulette set so the roulette can be played.
            Resoult.SetActive(false);
            RouletteSet.SetActive(true);
        }
    }

    public void FailVideo()
    {
        if (AddLife)
        {
            AddText.SetActive(true);
            AddLife = false;
            AddText.GetComponent<Text>().text = "观看视频失败！";
        }
        if (Roulette)
        {
            Roulette = false;
            ResText.SetActive(true);
            ResText.GetComponent<Text>().text = "观看视频失败！";
        }
    }

    // 平台原生广告
    //返回 boolean
    public bool GetNativeCanShow() 
    {
        return MarReceive.GetInstance().getBigNativeFlag();
    }

    //展示原生广告
    public void ShowNativeAd()
    {
        if (MarReceive.GetInstance().getBigNativeFlag())
        {
            MarReceive.GetInstance().showBigNative();
        }
    }

    public void ClickNativeAd()
    {
        if (MarReceive.GetInstance().getBigNativeFlag())
        {
            MarReceive.GetInstance().checkBigNative();
        }
    }

    public void HideNativeAd()
    {
        MarReceive.GetInstance().hideBigNative();
    }
    public void OpenMoreGame()
    {
        MarReceive.GetInstance().OpenMoreGame();
    }

    public void ShowBanner()
    {
        MarReceive.GetInstance().ShowBanner("0");
    }

    public void ShowSplash()
    {
        MarReceive.GetInstance().ShowSplash();
    }

    public void HideBanner()
    {
        MarReceive.GetInstance().HideBanner();
    }

    public void IsVideo()
    {
        if (MarReceive.GetInstance().getVideoFlag()) 
        {
            hasaVedio = true;
        }
        else 
        {
            hasaVedio = false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MarReceive.GetInstance().isSupportExit())
            {
                MarReceive.GetInstance().Exit();
            }
            else
            {
                Application.Quit();
            }
        }
        // Only AddText auto-hides: time accumulates while it is visible and resets at 2 seconds;
        // ResText has no such timer.
        if (AddText.activeSelf)
        {
            time += Time.deltaTime;
            if(time >= 2)
            {
                time = 0;
                AddText.SetActive(false);
            }
        }
    }

    //插屏广告
    public void OnIntersClick(string index) {
        Debug.Log("ShowInters");
        if (MarReceive.GetInstance().getIntersFlag()) {
            MarReceive.GetInstance().ShowInters();
        }
    }
    //加一条命
    public void AddLiftCount() {
        // The flag is set before ShowReward so the later RewardVideo callback knows which reward
        // to grant; it is cleared again when no video is available.
        AddLife = true;
        if (MarReceive.GetInstance().getVideoFlag())
        {
            MarReceive.GetInstance().ShowReward();
        }
        else {
            AddLife = false;
            AddText.SetActive(true);
            AddText.GetComponent<Text>().text = "当前暂无视频，请稍后...";
        }
    }
    public void RouletteStart() {
        Roulette = true;

        if (MarReceive.GetInstance().getVideoFlag())
        {
            MarReceive.GetInstance().ShowReward();
        }
        else
        {
            Roulette = false;
            ResText.SetActive(true);
            ResText.GetComponent<Text>().text = "当前暂无视频，请稍后...";
        }
    }

    /// <summary>
    /// Code "1" means success; any other code is handled as failure.
    /// </summary>
    public override void RewardVideo(string code) 
    {
        if (code == "1")
        {
            SuccessVideo();
        }
        else
        {
            FailVideo();
        }
    }

    
}
