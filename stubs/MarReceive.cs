// Stands in for the channel ad SDK: AD_CHANNEL gives the channel code, AD_FILL=0 means no ad is loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ADListener : MonoBehaviour {
  public virtual void RewardVideo(string code) {}
  public virtual void SucceedClockAds() => Debug.Log("SucceedClockAds");
}

public class QueryGameDataListener : MonoBehaviour {
  public virtual void onResourceResult(string msg) {}
}

public class MarReceive {
  static MarReceive instance;
  public static MarReceive GetInstance() => instance ??= new MarReceive();

  public bool videoReady, nativeReady, intersReady;
  public HashSet<string> Shown = new HashSet<string>();
  ADListener listener;
  QueryGameDataListener dataListener;

  MarReceive() {
    videoReady = nativeReady = intersReady = Environment.GetEnvironmentVariable("AD_FILL") != "0";
  }

  void Show(string ad, bool on) {
    Debug.Log((on ? "Show " : "Hide ") + ad);
    if(on) Shown.Add(ad); else Shown.Remove(ad);
  }

  public void initADListener(ADListener l) => listener = l;
  public void initQueryGameDataListener(QueryGameDataListener l) => dataListener = l;
  public string getChannelName() => Environment.GetEnvironmentVariable("AD_CHANNEL") ?? "";
  public bool getBigNativeFlag() => nativeReady;
  public bool getVideoFlag() => videoReady;
  public bool getIntersFlag() => intersReady;
  public void showBigNative() => Show("native", true);
  public void hideBigNative() => Show("native", false);
  public void checkBigNative() => Debug.Log("Native ad clicked");
  public void ShowBanner(string position) => Show("banner", true);
  public void HideBanner() => Show("banner", false);
  public void ShowSplash() => Show("splash", true);
  public void ShowInters() => Show("interstitial", true);
  public void OpenMoreGame() => Debug.Log("OpenMoreGame");
  public void ShowReward() => listener.RewardVideo("1");
  public bool isSupportExit() => Array.IndexOf(new[] { "1005", "1007", "1008", "1012", "1238" }, getChannelName()) >= 0;
  public void Exit() => Application.Quit();

  public void queryGameData(string url) {
    Debug.Log("queryGameData " + url);
    dataListener.onResourceResult(url);
  }
}
