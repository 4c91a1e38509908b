/*
 * Shows its panel while the SkinUI state runs and hides it when that state ends. Picking a skin
 * puts a copy of that skin template on the player, marks the skin used in PlayerPrefs and returns
 * to Title.
 */
using HyperCasual;
using UnityEngine;
using UniRx;

public class SkinUI : SingletonMonoBehaviour<SkinUI> {
  [SerializeField] Model[] skins;
  [SerializeField] GameObject panel;

  /// <summary>
  /// True while any skin index still has no nonzero UsedSkin pref; with two skins it turns false
  /// only after both have been picked.
  /// </summary>
  public bool HasUnusedSkin {
    get {
      for(int i = 0; i < skins.Length; i++) {
        if(PlayerPrefs.GetInt("UsedSkin" + i) == 0) {
          return true;
        }
      }
      return false;
    }
  }

  void Start() {
    StateManager.SkinUI.OnStart.Subscribe(_ => panel.SetActive(true));
    StateManager.SkinUI.OnEnd.Subscribe(_ => panel.SetActive(false));
  }

  public void OnClickSkin(int index) {
    Model model = Instantiate(skins[index]);
    model.gameObject.SetActive(true);
    PlayerStateController.Instance.ChangeSkin(model);
    PlayerPrefs.SetInt("UsedSkin" + index, 1);
    StateManager.Instance.ShiftTo(StateManager.Title);
  }
}
