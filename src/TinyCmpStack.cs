/*
 * Shares a fixed pool of TinyCmp instances across a longer list of slots, so only visible slots
 * hold a component. Init resets the state, fills the hidden stack with the premade components and
 * sizes the flag array to totalCount. UpdateVisibility compares each slot's old and new flag in
 * index order. It returns components from slots that turned invisible to the stack, gives popped
 * components to slots that turned visible and fills them through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TinyCmpStack<T> where T : TinyCmp {
    public bool[] visiblility;
    public Dictionary<int, T> visible = new Dictionary<int, T>();
    public Stack<T> hidden = new Stack<T>();
    public void Init(List<T> preMade, int totalCount) {
        visible.Clear();
        hidden.Clear();
        visiblility = new bool[totalCount];
        for (int i = 0; i < preMade.Count; i++) {
            hidden.Push(preMade[i]);
        }
    }
    public void UpdateVisibility(List<bool> newVisiblity, List<Bounds> finalBounds, Action<int, Bounds, T> onVisibleNowSetContent) {
        // On a length mismatch it logs and changes nothing.
        if (visiblility.Length != newVisiblity.Count) {
            Debug.LogError("TinyCmpStack ==> Wrong Length");
            return;
        }
        for (int i = 0; i < visiblility.Length; i++) {
            var _old = visiblility[i];
            var _new = newVisiblity[i];
            bool changeState = _old != _new;
            T comp = default(T);
            if (changeState) {
                if (_old/*old is true so we are going in to false now */) {
                    // The flag is updated only if the slot had a component, so an unmapped slot
                    // keeps trying on later calls.
                    if (visible.TryGetValue(i, out comp)) {
                        visible.Remove(i);
                        comp.gameObject.SetActive(false);
                        visiblility[i] = _new;
                        hidden.Push(comp);
                    }
                } else {
                    // With the pool empty, the slot's flag stays false and it retries on the next
                    // call. Example: 3 premade, 4 newly visible slots: the fourth waits. A
                    // component freed at a lower index can serve a higher one in the same call.
                    if (hidden.Count > 0) {
                        comp = hidden.Pop();
                        comp.gameObject.SetActive(true);
                        visiblility[i] = _new;
                        visible.Add(i, comp);
                        onVisibleNowSetContent.Invoke(i, finalBounds[i], comp);
                    }
                }
            }
        }
    }
}
