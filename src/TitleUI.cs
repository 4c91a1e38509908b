/*
 * Runs the title screen. Start loads the life count from PlayerPrefs, picks a random player name
 * and subscribes to state changes: entering Title shows the title, refreshes the video flag, skin
 * badge, life display and reward button, and chooses between a native ad and a banner by channel;
 * Matching hides this UI and CountDown hides the title scene. Update keeps the life counter and
 * reward button in step with PlayerPrefs every frame, and button handlers start matching, open
 * skins, toggle music and save the edited name.
 */
using DG.Tweening;
using HyperCasual;
using HyperCasual.Storages;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TitleUI : SingletonMonoBehaviour<TitleUI> {

  public GameObject VideoBtn;

  [SerializeField]
  BallHolderController Player;

  [SerializeField]
  InputField PlayerNameField;

  [SerializeField]
  Image Blind;
  [SerializeField]
  GameObject TitleScene;
  [SerializeField]
  GameObject hasNewSkinIcon;

  [SerializeField]
  Button PreviousRewardButton;
  [SerializeField]
  GameObject ExtendLifeViewer;

  public GameObject LifeCount;

  public GameObject settingBtn;

  public Sprite[] icon = new Sprite[2];
  private int index = 0;
  private KeyValueStore dataStore;
  bool show = false;

  void Start() {
    Player.LifeCount = PlayerPrefs.GetInt("Life");
    Blind.gameObject.SetActive(true);
    TitleScene.SetActive(true);
    dataStore = KeyValueStore.Get("DefaultKVS");
    // Integer Range excludes 120, so indices 1 to 119 are used and index 0 is never picked.
    Player.PlayerName = GameRuleController.nameList[UnityEngine.Random.Range(1, 120)];
    PlayerNameField.text = Player.PlayerName;
    StateManager.Title.OnStart.Subscribe(_ => {
      TitleScene.SetActive(true);
      Blind.gameObject.SetActive(false);

      // IsVideo refreshes ClickObject.hasaVedio before the reward button reads it below; the
      // ClickObject must be on the parent.
      transform.parent.GetComponent<ClickObject>().IsVideo();

      gameObject.SetActive(true);
      
      hasNewSkinIcon.SetActive(SkinUI.Instance.HasUnusedSkin);


      bool hasLife = Player.LifeCount > 0;
      // The reward button appears only when the player has no life, the setting allows it and a
      // video is available.
      PreviousRewardButton.gameObject.SetActive(!hasLife && SettingManager.Instance.EnablePrevLifeSaverReward && ClickObject.hasaVedio);
      ExtendLifeViewer.SetActive(hasLife);
      if(hasLife) {
        Vector3 pos = ExtendLifeViewer.transform.position;
        // The viewer is lifted one unit and tweened back to its resting height with an elastic
        // ease, so it drops into place.
        ExtendLifeViewer.transform.position = pos + Vector3.up * 1;
        ExtendLifeViewer.transform.DOMoveY(pos.y, 1.2f).SetEase(Ease.OutElastic);
      }

      // Only these two channels try a native ad, hiding the banner while it shows; every other
      // case falls back to the banner.
      if(ClickObject.ChannelName == ClickObject.AndroidChannelName.Oppo || ClickObject.ChannelName == ClickObject.AndroidChannelName.XiaoMi) {
              //原生广告
              if( ClickObject.instance.GetNativeCanShow()) {
                ClickObject.instance.HideBanner();
                ClickObject.instance.ShowNativeAd();
                VideoBtn.SetActive(true);

              } else { //原生广告没有
                VideoBtn.SetActive(false);
                ClickObject.instance.ShowBanner();
              }

            } else {//原生广告没有
                VideoBtn.SetActive(false);
                ClickObject.instance.ShowBanner();

            }
    });
    

    StateManager.Matching.OnStart.Subscribe(_ => {
      gameObject.SetActive(false);
    });

    StateManager.CountDown.OnStart.Subscribe(_ =>
    {
      TitleScene.SetActive(false);
    });
  }
  public void ClickNativeAd() {
    ClickObject.instance.ClickNativeAd();
    VideoBtn.SetActive(false);
  }
        //切换图片调节音量大小
  public void onMusicClick() {
     // index alternates 0, 1, 0, choosing between the two icons, while the volume flips from v to
     // 1 - v, so from 1 it goes to 0 and back.
     index = (++index) % 2;
     settingBtn.GetComponent<Image>().sprite = icon[index];

     GameObject.Find("Music").GetComponent<AudioSource>().volume = 1 - GameObject.Find("Music").GetComponent<AudioSource>().volume;
  }

  void Update() {
    // Reading PlayerPrefs every frame picks up lives granted by ClickObject after a rewarded
    // video.
    Player.LifeCount = PlayerPrefs.GetInt("Life");
    if (Player.LifeCount > 0)
    {
      LifeCount.SetActive(true);
      LifeCount.transform.Find("Text").GetComponent<Text>().text = "X " + Player.LifeCount;
    }
    else
    {
      LifeCount.SetActive(false);
      PreviousRewardButton.gameObject.SetActive(
        SettingManager.Instance.EnablePrevLifeSaverReward &&
          ClickObject.hasaVedio);
    }
    // When a life arrives while the button shows, the button hides and the viewer drops in once;
    // later frames skip this block because the button is then inactive.
    if(PreviousRewardButton.gameObject.activeSelf) {
      bool hasLife = Player.LifeCount > 0;
      PreviousRewardButton.gameObject.SetActive(SettingManager.Instance.EnablePrevLifeSaverReward && !hasLife);
      ExtendLifeViewer.SetActive(hasLife);
      if(hasLife) {
        Vector3 pos = ExtendLifeViewer.transform.position;
        ExtendLifeViewer.transform.position = pos + Vector3.up * 1;
        ExtendLifeViewer.transform.DOMoveY(pos.y, 1.2f).SetEase(Ease.OutElastic);
      }
    }
  }

  public void OnClickStartButton() {
    // The state shift runs first; the Matching subscription in Start then deactivates this object.
    StateManager.Instance.ShiftTo(StateManager.Matching);

    //关闭原生广告
    //原生广告
    if(ClickObject.ChannelName == ClickObject.AndroidChannelName.Oppo || ClickObject.ChannelName == ClickObject.AndroidChannelName.XiaoMi)
    {
      ClickObject.instance.HideNativeAd();
      ClickObject.instance.ShowBanner();
      VideoBtn.SetActive(false);

    }
    
  }


  public void OnChangedName() {
    Player.PlayerName = PlayerNameField.text;
    // Persisted under the PlayerName key of the DefaultKVS store.
    dataStore.Set("PlayerName", Player.PlayerName);
  }

  public void OnClickSkinButton() {
    StateManager.Instance.ShiftTo(StateManager.SkinUI);

  }
}
