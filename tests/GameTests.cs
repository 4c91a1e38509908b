/*
 * xUnit tests that drive the game scene through a host: each test reloads the scene, seeds
 * PlayerPrefs, triggers UI handlers by object name through SendMessage, advances time with
 * Scene.Frame or Scene.Wait, and then checks StateManager, PlayerPrefs and scene objects. The
 * scene, PlayerPrefs, Input and the singletons are static and shared, so parallel test runs are
 * turned off at assembly level. Every test starts with LoadTitle. Tests that need a match then
 * call StartMatch, and only after that can they use Rivals or advance past the countdown.
 */
using System;
using System.Linq;
using HyperCasual;
using HyperCasual.Vibration;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Vibration = HyperCasual.Vibration.VibrationManager.VibrationType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
  /// <summary>
  /// First throws when no host object has this name, so a renamed scene object fails the test here
  /// and not at the assertion.
  /// </summary>
  static GameObject Find(string name) => Host.objects.First(g => g.name == name);
  static void Click(string name, string method) => Find(name).SendMessage(method);
  static string TextOf(string name) => Find(name).GetComponent<Text>().text;
  /// <summary>
  /// Resolved through the singleton on every access, so it always points at the player of the scene
  /// loaded most recently.
  /// </summary>
  static BallHolderController Player => PlayerStateController.Instance.GetComponent<BallHolderController>();
  static StateManager.State Current => StateManager.Instance.Current;
  /// <summary>
  /// Queried again on every access; once a match has gone back to the title, this array is expected
  /// to be empty.
  /// </summary>
  static AIInputWrapper[] Rivals => Host.All<AIInputWrapper>().ToArray();

  /// <summary>
  /// Life is set after Scene.Load, and one frame then runs so the title screen reads the value.
  /// With lives 0, the life counter and the video button stay hidden.
  /// </summary>
  static void LoadTitle(int lives = 0) {
    Scene.Load();
    PlayerPrefs.SetInt("Life", lives);
    Scene.Frame();
  }

  /// <summary>
  /// The 1.1 s wait takes the match past Matching into CountDown, so the rivals exist by then.
  /// Switching them all to Stay stops them from moving, which would upset the later position
  /// checks.
  /// </summary>
  static void StartMatch() {
    Click("TitleUI", "OnClickStartButton");
    Scene.Wait(1.1f);
    Array.ForEach(Rivals, r => r.ChangeAI(AIInputWrapper.AiType.Stay));
  }

  /// <summary>
  /// Rents two pooled balls and sends each one a collision with the other, contact normal forward.
  /// It returns whether each ball is still active, in order ball, other; for example, sizes 1.6
  /// against 1 give {true, false}.
  /// </summary>
  static bool[] Clash(float size, float otherSize) {
    SnowBall ball = PoolManager.Instance.snowballPool.Rent(), other = PoolManager.Instance.snowballPool.Rent();
    ball.Size = size;
    other.Size = otherSize;
    // The message is sent both ways because each ball's handler only decides its own side of the
    // clash.
    foreach((SnowBall from, SnowBall to) in new[] { (ball, other), (other, ball) }) {
      from.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = to.gameObject, contacts = new[] { new ContactPoint { normal = Vector3.forward } } });
    }
    return new[] { ball.gameObject.activeSelf, other.gameObject.activeSelf };
  }

  [Fact]
  public void AfterOneFrameTheTitleHoldsANameFromTheList() {
    LoadTitle();
    Assert.Equal(StateManager.Title, Current);
    Assert.Contains(Find("PlayerNameField").GetComponent<InputField>().text, GameRuleController.nameList);
  }

  [Fact]
  public void TitleScreenShowsLivesKeepsTheNameTogglesMusicAndStarts() {
    LoadTitle();
    Assert.False(Find("Blind").activeSelf || Find("LifeCount").activeSelf || Find("VideoBtn").activeSelf);
    Assert.True(Find("PreviousRewardButton").activeSelf);
    PlayerPrefs.SetInt("Life", 1);
    Scene.Frame();
    Assert.Equal("X 1", Find("LifeCount").transform.Find("Text").GetComponent<Text>().text);
    Find("PlayerNameField").GetComponent<InputField>().text = "Bob";
    Click("TitleUI", "OnChangedName");
    Assert.Equal("Bob", PlayerPrefs.GetString("DefaultKVS.PlayerName"));
    Click("TitleUI", "onMusicClick");
    Assert.Equal(0, Find("Music").GetComponent<AudioSource>().volume);
    Click("TitleUI", "OnClickStartButton");
    Assert.Equal(StateManager.Matching, Current);
    Assert.False(Find("TitleUI").activeSelf);
    Assert.Equal("Bob", Player.PlayerName);
  }

  [Fact]
  public void OppoChannelShowsTheNativeAdRewardsLivesAndExits() {
    // Set before LoadTitle and cleared in finally, because the variable belongs to the process and
    // later tests must load without it.
    Environment.SetEnvironmentVariable("AD_CHANNEL", "1007");
    try {
      LoadTitle();
      Assert.True(Find("OppoMoreGame").activeSelf && Find("VideoBtn").activeSelf);
      Click("TitleUI", "ClickNativeAd");
      Assert.False(Find("VideoBtn").activeSelf);
      Click("ClickObject", "AddLiftCount");
      Click("ClickObject", "AddLiftCount");
      Assert.Equal(2, PlayerPrefs.GetInt("Life"));
      // An Escape press followed by one frame makes the application quit.
      Input.key = KeyCode.Escape;
      Scene.Frame();
      Assert.True(Application.hasQuit);
    } finally {
      Environment.SetEnvironmentVariable("AD_CHANNEL", null);
    }
  }

  [Fact]
  public void RewardSucceedsOnlyWithCodeOne() {
    LoadTitle();
    var ads = Find("ClickObject").GetComponent<ClickObject>();
    // Restored in finally so that the tests after this one see a ready video.
    MarReceive.GetInstance().videoReady = false;
    try {
      ads.AddLiftCount();
      Assert.Equal("当前暂无视频，请稍后...", TextOf("AddText"));
    } finally {
      MarReceive.GetInstance().videoReady = true;
    }
    ads.RouletteStart();
    Assert.False(Find("Resoult").activeSelf);
    Assert.True(Find("RouletteSet").activeSelf);
    // With a listener registered, result code "0" counts as a failed view: Life stays at 0, and
    // the failure text hides again after about 2 s.
    MarReceive.GetInstance().initADListener(new ADListener());
    ads.AddLiftCount();
    ads.RewardVideo("0");
    Assert.Equal("观看视频失败！", TextOf("AddText"));
    Assert.Equal(0, PlayerPrefs.GetInt("Life"));
    Scene.Wait(2.1f);
    Assert.False(Find("AddText").activeSelf);
  }

  [Fact]
  public void MatchRunsToResultAndBackAndAWinRaisesTheRank() {
    LoadTitle(1);
    // An empty name falls back to a generated name that starts with "Player ".
    Find("PlayerNameField").GetComponent<InputField>().text = "";
    Click("TitleUI", "OnChangedName");
    StartMatch();
    Assert.StartsWith("Player ", Player.PlayerName);
    Assert.Contains(Rivals[0].GetComponent<BallHolderController>().PlayerName, GameRuleController.nameList);
    Assert.Equal(StateManager.CountDown, Current);
    Assert.Equal(GameRuleController.Instance.transform, Player.transform.parent);
    // The countdown lasts about 3 s, so 3.1 s lands in the Game state.
    Scene.Wait(3.1f);
    Assert.Equal(StateManager.Game, Current);

    Input.held = true;
    // Holding the pointer 100 px left of centre moves the player toward negative x and grows its
    // ball past 0.5 within 0.5 s. Releasing it detaches the ball, and a second ball is then owned
    // by the player.
    Input.mousePosition = new Vector3(Screen.width / 2 - 100, Screen.height / 2);
    Scene.Wait(0.5f);
    SnowBall ball = Host.All<SnowBall>().First(b => b.owner == Player);
    Assert.True(Player.transform.position.x < -1 && ball.Size > 0.5f);
    Input.held = false;
    Scene.Wait(0.1f);
    Assert.Null(ball.HolderAnchor);
    Assert.Equal(2, Host.All<SnowBall>().Count(b => b.owner == Player));

    // Leaving the field at x = 20 with one life costs that life and puts the player back at x = 0.
    // Doing it again with no lives left ends the match in Result, and 4.2 s later the game is back
    // at Title.
    Player.transform.position = new Vector3(20, 0, 0);
    Scene.Frame();
    Assert.Equal(0, PlayerPrefs.GetInt("Life"));
    Assert.Equal(0, Player.transform.position.x);
    Player.transform.position = new Vector3(20, 0, 0);
    Scene.Wait(0.1f);
    Assert.Equal(StateManager.Result, Current);
    Scene.Wait(4.2f);
    Assert.Equal(StateManager.Title, Current);
    Assert.True(Player.GetComponent<Rigidbody>().isKinematic);
    Assert.Empty(Rivals);

    StartMatch();
    Scene.Wait(3.1f);
    // Every rival is moved out to z = 20 so the player is left to win; the next StartMatch then
    // reports rank 2.
    Array.ForEach(Rivals, r => r.transform.position = new Vector3(0, 0, 20));
    Scene.Wait(4.2f);
    StartMatch();
    Assert.Equal(2, Player.Rank);
  }

  [Fact]
  public void HitsVibrateByStrength() {
    LoadTitle();
    VibrationManager phone = SettingsObject<VibrationManager>.Instance;
    // The push is passed as a force vector: 3001 gives heavy, 1501 gives medium and exactly 1500
    // gives light, so a medium pulse needs more than 1500.
    foreach((float power, Vibration expected) in new[] { (3001f, Vibration.ImpactHeavy), (1501f, Vibration.ImpactMedium), (1500f, Vibration.ImpactLight) }) {
      Player.OnHitBySnowBall(new Vector3(power, 0, 0), 1, null);
      Assert.Equal(expected, phone.Last);
    }
    Player.HitSnowballToEnemy();
    Assert.Equal(Vibration.ImpactHeavy, phone.Last);
  }

  [Fact]
  public void MarkerParksOnScreenRivalsAndClampsOffScreenOnes() {
    LoadTitle();
    StartMatch();
    DirectionGuide guide = Host.All<DirectionGuide>().First();
    Transform rival = Rivals[0].transform;
    // A rival that is on screen parks the marker at x = -1000. At x = 30 it is off screen, so the
    // marker clamps to the right edge at half height and turns so that its up axis points right. A
    // dead rival moves it to -10000.
    guide.UpdatePosition();
    Assert.Equal(-1000, guide.transform.position.x);
    rival.position = new Vector3(30, 0, 0);
    guide.UpdatePosition();
    Assert.Equal(new Vector2(Screen.width, Screen.height / 2), (Vector2)guide.transform.position);
    Assert.Equal(1, (guide.transform.rotation * Vector3.up).x, 3);
    rival.GetComponent<BallHolderController>().isDead = true;
    guide.UpdatePosition();
    Assert.Equal(-10000, guide.transform.position.x);
  }

  [Fact]
  public void RivalsFollowTheirAIDuringTheGameOnly() {
    LoadTitle(100);
    StartMatch();
    AIInputWrapper ai = Rivals[0];
    // The rival starts at x = 6, on the positive side of the player, so its direction points
    // toward -x. After one frame it has not moved yet, and by x = 2 it stops steering.
    ai.ChangeAI(AIInputWrapper.AiType.AttackPlayer);
    Scene.Frame();
    Assert.Equal(-1, ai.Direction.x, 3);
    Assert.Equal(6, ai.transform.position.x);
    Scene.Wait(3);
    Assert.True(ai.transform.position.x < 6);
    ai.transform.position = new Vector3(2, 0, 0);
    Scene.Frame();
    Assert.Equal(Vector3.zero, ai.Direction);
    ai.ChangeAI(AIInputWrapper.AiType.Stay);
    Vector3 position = ai.transform.position;
    Scene.Wait(1);
    Assert.Equal(position, ai.transform.position);
    ai.ChangeAI(AIInputWrapper.AiType.RandomWalk);
    bool walked = false;
    // The lambda ORs into walked, so a single call that sees a unit-length, flat direction is
    // enough to pass.
    Scene.Wait(20, () => walked |= ai.Direction.magnitude > 0.99f && ai.Direction.y == 0);
    Assert.True(walked);
  }

  [Fact]
  public void BallGrowsKnocksARivalBackAndGoesBackToItsPool() {
    LoadTitle();
    StartMatch();
    Scene.Wait(3.1f);
    SnowBall ball = Host.All<SnowBall>().First(b => b.owner == Player);
    float size = ball.Size;
    ball.UpdateSize(0.28f);
    // Growth is SizeUpRatio × dt / (size + 0.1). For example, a ball of size 0.4 with dt 0.28
    // gains 0.56 × SizeUpRatio.
    Assert.Equal(size + ball.SizeUpRatio * 0.28f / (size + 0.1f), ball.Size, 5);
    int trails = Host.All<TrailForPool>().Count();
    // A rival placed 0.6 ahead in z is hit within one frame: the ball returns to its pool, the
    // rival is pushed and one particle appears. The next frame adds a trail, and after 1.1 s both
    // pooled effects are gone.
    Rivals[0].transform.position = ball.transform.position + new Vector3(0, 0, 0.6f);
    Scene.Frame();
    Assert.False(ball.gameObject.activeSelf);
    Assert.True(Rivals[0].GetComponent<Rigidbody>().velocity.magnitude > 0);
    Assert.Single(Host.All<ParticleForPool>());
    Scene.Frame();
    Assert.Equal(trails + 1, Host.All<TrailForPool>().Count());
    Scene.Wait(1.1f);
    Assert.Empty(Host.All<ParticleForPool>());
    Assert.Equal(trails, Host.All<TrailForPool>().Count());
  }

  [Fact]
  public void BallsOnBallsFollowTheBounceSetting() {
    LoadTitle();
    Assert.Equal(new[] { true, false }, Clash(1.6f, 1));
    Assert.Equal(new[] { true, true }, Clash(1.4f, 1));
    // Only the two balls from the bounce-on clash should be moving upward at this point.
    Assert.Equal(2, Host.All<Rigidbody>().Count(body => body.velocity.y > 0));
    // With bounce off, 1.3 against 1 keeps the larger ball, while 1.1 against 1 deactivates both.
    SettingManager.Instance.EnableSnowballBounce = false;
    Assert.Equal(new[] { true, false }, Clash(1.3f, 1));
    Assert.Equal(new[] { false, false }, Clash(1.1f, 1));
    Scene.Wait(1);
    Assert.Empty(Host.All<ParticleForPool>());
  }

  [Fact]
  public void ChosenSkinsAreWornAndMarkedUsed() {
    LoadTitle();
    Click("TitleUI", "OnClickSkinButton");
    Assert.True(Find("panel").activeSelf);
    // Choosing skin 0 closes the panel, keeps the state at Title, puts the model at child index 1
    // at the local origin and shows the new-skin icon.
    SkinUI.Instance.OnClickSkin(0);
    Assert.Equal(StateManager.Title, Current);
    Assert.False(Find("panel").activeSelf);
    Model first = Player.transform.GetChild(1).GetComponent<Model>();
    Assert.Equal(Vector3.zero, first.transform.localPosition);
    Assert.True(Find("hasNewSkinIcon").activeSelf);
    SkinUI.Instance.OnClickSkin(1);
    // Unity's overloaded == reports a destroyed object as null, so this shows that choosing skin 1
    // destroyed the first model.
    Assert.True(first == null);
    Assert.NotNull(Player.transform.GetChild(1).GetComponent<Model>());
    Assert.False(Find("hasNewSkinIcon").activeSelf);
  }
}
