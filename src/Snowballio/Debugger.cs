/*
 * Stores the latest message passed to Log, replacing any earlier one.
 */
using HyperCasual;

namespace Snowballio {
  public class Debugger : SingletonMonoBehaviour<Debugger> {
    string message;
    public void Log(string str) {
      message = str;
    }
  }
}
