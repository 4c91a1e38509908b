/*
 * Drives the scene from standard input, one command a line, chosen by its first space-separated
 * word; only wait and key run frames. Report prints the name of the StateManager field holding the
 * current state each time that state changes, after every waited frame and after each command once
 * a state exists.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Loads the scene and reads one user action a line: wait SECONDS, click OBJECT METHOD [ARG],
// type OBJECT TEXT, key KEYCODE, drag X Y, release, show OBJECT.
Scene.Load();
StateManager.State reported = null;
void Report() {
  StateManager.State state = StateManager.Instance.Current;
  if(state != reported) {
    reported = state;
    Console.WriteLine("State: " + typeof(StateManager).GetFields().First(f => f.GetValue(null) == state).Name);
  }
}
GameObject Find(string name) => Host.objects.First(g => g.name == name);
void Texts(Transform t) {
  string text = t.GetComponent<Text>()?.text ?? t.GetComponent<InputField>()?.text;
  if(text != null) Console.WriteLine($"  {t.gameObject.name}: {text}");
  for(int i = 0; i < t.childCount; i++) Texts(t.GetChild(i));
}

string line;
while(!Application.hasQuit && (line = Console.ReadLine()) != null) {
  string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
  switch(w.FirstOrDefault()) {
  case "wait":
    Scene.Wait(float.Parse(w[1]), Report);
    break;
  case "click":
    Find(w[1]).SendMessage(w[2], w.Length > 3 ? w[3] : null);
    break;
  case "type":
    Find(w[1]).GetComponent<InputField>().text = string.Join(" ", w.Skip(2));
    break;
  case "key":
    // Host.Frame clears the key at the end of every frame, so waiting one deltaTime lets
    // GetKeyDown see it exactly once.
    Input.key = Enum.Parse<KeyCode>(w[1]);
    Scene.Wait(Time.deltaTime, Report);
    break;
  case "drag":
    Input.held = true;
    // Offsets are from screen centre: drag 100 0 puts the mouse at (460, 640), which PlayerInput
    // reads as heading along world x.
    Input.mousePosition = new Vector3(Screen.width / 2f + float.Parse(w[1]), Screen.height / 2f + float.Parse(w[2]));
    break;
  case "release":
    Input.held = false;
    break;
  case "show":
    Console.WriteLine($"{w[1]}: {(Find(w[1]).activeSelf ? "shown" : "hidden")}");
    Texts(Find(w[1]).transform);
    break;
  }
  if(StateManager.Instance.Current != null) Report();
}
