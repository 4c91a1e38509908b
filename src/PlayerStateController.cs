/*
 * Ties the local player's BallHolderController to the game state machine and to haptic feedback.
 * Awake subscribes to state events: Matching assigns rank and a fallback name, CountDown reparents
 * the player, unfreezes its rigidbody and gives a snowball, Game drives physics ticks, Result
 * clears lives and Back freezes the body again. Player events map to vibration strengths, and
 * ChangeSkin swaps the skin model.
 */
using HyperCasual;
using HyperCasual.Vibration;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(BallHolderController))]
public class PlayerStateController : SingletonMonoBehaviour<PlayerStateController> {
  BallHolderController player;
  Model skinModel;

  void Awake() {
    player = GetComponent<BallHolderController>();
    // Kinematic until CountDown, so physics does not move the player during title and matching.
    player.GetComponent<Rigidbody>().isKinematic = true;

    StateManager.Matching.OnStart.Subscribe(_ => {
      player.Rank = ScoreManager.Instance.Rank;
      if(string.IsNullOrEmpty(player.PlayerName)) {
        // Integer Range excludes 1000, so names run from Player 1 to Player 999.
        player.PlayerName = string.Format("Player {0}", UnityEngine.Random.Range(1, 1000));
      }
    });

    StateManager.CountDown.OnStart.Subscribe(_ => {
      transform.SetParent(GameRuleController.Instance.transform);
      player.GetComponent<Rigidbody>().isKinematic = false;

      player.initAttitude();
      player.SetSnowBall();
    });

    StateManager.Game.OnFixedUpdate.Subscribe(_ => {
      // The player's physics step runs only while the Game state emits FixedUpdate.
      player._FixedUpdate();
    });
    StateManager.Result.OnEnd.Subscribe(_ => {
      player.LifeCount = 0;
    });
    StateManager.Back.OnEnd.Subscribe(_ => {
      player.initAttitude();
      player.GetComponent<Rigidbody>().isKinematic = true;
    });

    player.OnJumping += (Vector3 dir) => {
      float power = dir.magnitude;
      // Jump strength picks the vibration: above 3000 heavy, above 1500 up to 3000 medium, else
      // light; a magnitude of 2000 gives medium.
      if(power > 3000) {
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
      } else if(power > 1500) {
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactMedium);
      } else {
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
      }
    };
    player.OnHitSnowballToPlayer += () => {
      SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
    };
    player.OnHitSnowballToSnowball += () => {
      SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
    };
    player.OnDead += () => {
      SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.NotificationFailure);
    };
  }

  public void ChangeSkin(Model newModel) {
    if(skinModel != null) {
      // The previous skin's GameObject is destroyed before the new one is registered, so the old
      // skin does not linger.
      Destroy(skinModel.gameObject);
    }
    skinModel = newModel;
    skinModel.RegisterController(player);
  }
}
