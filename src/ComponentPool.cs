using System.Collections.Generic;
using UnityEngine;

public class ComponentPool<T> where T : Component {
  T template;
  Stack<T> returned = new Stack<T>();

  public ComponentPool(T template) {
    this.template = template;
  }

  public T Rent() {
    T item = returned.Count > 0 ? returned.Pop() : Object.Instantiate(template);
    item.gameObject.SetActive(true);
    return item;
  }

  public void Return(T item) {
    // Several owners may return the same item; only an active one goes back.
    if(!item.gameObject.activeSelf) {
      return;
    }
    item.gameObject.SetActive(false);
    returned.Push(item);
  }
}
