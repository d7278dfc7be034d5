// The start: plays the engine's and a game's part, and prints what the SDK reports.
using AdServer;

using Evmera;
using Evmera.Checks;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UnityEngine;
using UnityEngine.EventSystems;

// The server accepts only this key, and sends the two numbers with each session as timeoutDuration
// 1.5 and heartbeatDelay 0.5 seconds.
Server server = new Server(new string[] { "example-key" }, 1.5f, 0.5f);
// Settings go in before any unit is added, since the first subscribing unit reads debugMode and
// every request starts with serverUrl, which ends in a slash.
SettingsData.Instance = new SettingsData() { environment = Evmera.Environment.SANDBOX, sandboxApplicationKey = "example-key", serverUrl = server.url, debugMode = true };
// TargetsManager finds the camera by this tag each frame; at the origin it looks along +Z, so
// units at z 5 can pass and the one at z -5 never does.
new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
Unit[] units = { AddUnit(UnitType.Image, Ratio.Landscape, 0f, 5f), AddUnit(UnitType.Image, Ratio.Square, -2f, 5f), AddUnit(UnitType.Video, Ratio.Square, 2f, 5f), AddUnit(UnitType.Image, Ratio.Landscape, 0f, -5f) };
units[1].configuration.bend = true;
units[1].configuration.radius = 1f;
int shown = 0;
int views = 0;
Unit.OnActivated += (string id, GameObject gameObject) => shown += Print("activated", id, gameObject);
Unit.OnUpdated += (string id, GameObject gameObject) => shown += Print("updated", id, gameObject);
Unit.onOpen += (GameObject gameObject) => Console.WriteLine("video opened");
Unit.onVideoDone += (GameObject gameObject) => Console.WriteLine("video done");
Unit.onClose += (GameObject gameObject) => Console.WriteLine("video closed");
// One frame runs Start on every behaviour before the view handler is attached.
Engine.Frame(0.1f);
ResultsManager.OnViewRegistered += (string id, int count) => {
    views += count;
    Console.WriteLine(String.Format("views of {0}: {1}, colour {2}", id, count, units.First(u => u.id == id).GetComponent<MeshRenderer>().material.color));
};
Run(() => views >= 3);

units[2].OnPointerClick(new PointerEventData());
Console.WriteLine("the server ends its sessions");
server.EndSessions();
Run(() => shown >= 8);
Console.WriteLine("pause, and resume past the session's window");
Engine.Send("OnApplicationPause", true);
Thread.Sleep(1200);
Engine.Send("OnApplicationPause", false);
Run(() => shown >= 12);
Engine.Send("OnApplicationQuit");
server.Dispose();

static Unit AddUnit(UnitType unitType, Ratio ratio, float x, float z) {
    GameObject gameObject = new GameObject("Unit");
    // Inactive while configuring, so Awake runs only at SetActive(true), once the tag indexes and
    // size are set.
    gameObject.SetActive(false);
    gameObject.transform.position = new Vector3(x, 0f, z);
    Unit unit = gameObject.AddComponent<Unit>();
    unit.configuration.tagsIndexies = new List<int>() { (int)unitType, (int)ratio };
    unit.configuration.size = 1f;
    gameObject.SetActive(true);
    return unit;
}

static int Print(string what, string id, GameObject gameObject) {
    Texture2D texture = gameObject.GetComponent<MeshRenderer>().material.mainTexture;
    Vector3[] vertices = gameObject.GetComponent<MeshFilter>().mesh.vertices;
    Console.WriteLine(String.Format("{0} {1}: {2}, texture {3} x {4}, mesh {5:0.00} x {6:0.00}", gameObject.GetComponent<Unit>().configuration.groupId, what, id, texture.width, texture.height, vertices.Max(v => v.x) - vertices.Min(v => v.x), vertices.Max(v => v.y) - vertices.Min(v => v.y)));
    // Returns 1 so each handler adds one to shown per event.
    return 1;
}

static void Run(Func<bool> until) {
    // Gives up after 2000 frames even if the condition never holds; the 5 ms sleep lets HTTP tasks
    // finish, since coroutines poll them once a frame.
    for (int i = 0; i < 2000 && until() == false; i++) {
        Engine.Frame(0.1f);
        Thread.Sleep(5);
    }
}
