/*
 * Countdown timers kept in one static list, which a Timer component's Update ticks every frame.
 * AddItem queues an entry, and its callback receives the id once the time runs out.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Evmera {
    internal class Timer : MonoBehaviour {
        private class Item {
            public string id;
            public float timeleft;
            public event Action<string> OnElapsed;

            internal void TriggerCallback() {
                if (OnElapsed != null) {
                    OnElapsed.Invoke(id);
                }
            }
        }
        
        private static List<Item> items = new List<Item>();

        private void Update() {
            // Walking backwards lets RemoveAt drop an entry without skipping the next one. Items
            // added by a callback land beyond i and wait until the next frame.
            for (int i = items.Count - 1; i >= 0; i--) {
                items[i].timeleft -= Time.deltaTime;
            
                if (items[i].timeleft <= 0f) {
                    items[i].TriggerCallback();
                    items.RemoveAt(i);
                }
            }
        }

        public static void AddItem(float time, string id, Action<string> callback) {
            Item item = new Item();
            item.timeleft = time;
            item.id = id;
            item.OnElapsed += callback;
            items.Add(item);
        }

        
    }
}
