// Stands in for the phone's haptics: a vibration is logged and counted.
using UnityEngine;

namespace HyperCasual.Vibration {
  public class VibrationManager : SettingsObject<VibrationManager> {
    public enum VibrationType { ImpactLight, ImpactMedium, ImpactHeavy, NotificationFailure }

    public VibrationType Last;
    public int Count;

    public void Vibrate(VibrationType type) {
      Last = type;
      Count++;
      Debug.Log("Vibrate " + type);
    }
  }
}
