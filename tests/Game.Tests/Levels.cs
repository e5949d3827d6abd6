using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Small test levels in the bundle format (stubs/Engine/UnityEngine/AssetLoader.cs; FSMs as in
    /// stubs/Engine/PlayMaker/Fsm.cs), played through the game's own level flow. Inside World.Run:
    ///   using (Levels.Content())                                  // a copy of the content folder that the game reads from now on
    ///   {
    ///       Levels.Put("huoyanshan", Levels.Room("a", "right", Levels.Goal(5, 0)));
    ///       Levels.Put("huoyanshan", Levels.Room("b", "left"));   // more assets: Levels.Put(bundle, prefab), J("{...}") for any JSON
    ///       Levels.Put("player", Levels.Player());                // the blank player + a trigger box, dies on FSM event "dead"
    ///       Host.Start();
    ///       Levels.Level(1, 2, "a", "b", "a", "b");                // level 1: 2 columns, start a, end b, rooms row by row (null = none)
    ///       Levels.Enter(1);                                      // title, map point 1, card's battle button: the room is on
    ///       Levels.MovePlayer(19.5f, 0);                          // into a's right exit: room b
    ///   }
    /// A room is 40 x 10 around its origin, with the PolyNav area, spawn points and exits on the named sides
    /// ("left right up down") and an FSM that starts the camera (SceneInit), on event "lock" locks it to the child
    /// "lockArea" (SceneLock) and on "focus" turns it to the child "focus" (SetCameraFollow). Exits are trigger boxes
    /// whose FSM runs SceneSwitch.
    /// </summary>
    public static class Levels
    {
        static readonly string[] Sides = { "left", "right", "up", "down" };
        static readonly float[][] Spawns = { new[] { -17f, 0f }, new[] { 17f, 0f }, new[] { 0f, 3f }, new[] { 0f, -3f } };
        static readonly float[][] Exits = { new[] { -19.5f, 0f, 1f, 10f }, new[] { 19.5f, 0f, 1f, 10f }, new[] { 0f, 4.5f, 40f, 1f }, new[] { 0f, -4.5f, 40f, 1f } };

        public static JObject J(string json) { return JObject.Parse(json); }

        /// <summary>Copies the build's content folder and points UNITY_STREAMING_ASSETS_PATH at the copy until disposed.</summary>
        public static IDisposable Content()
        {
            var from = Application.streamingAssetsPath;
            var to = Path.Combine(World.NewDataFolder(), "StreamingAssets");
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", to);
            return new Restore();
        }

        sealed class Restore : IDisposable
        {
            public void Dispose() { Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null); }
        }

        /// <summary>Adds (or replaces) a prefab, named by its "name", in a bundle of the content copy.</summary>
        public static void Put(string bundle, JObject prefab)
        {
            var path = Path.Combine(Application.streamingAssetsPath, "AssetBundles", bundle + ".u3d");
            var file = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : J("{assets: {}}");
            file["assets"][(string)prefab["name"]] = prefab;
            File.WriteAllText(path, file.ToString());
        }

        public static JObject Room(string name, string exits, params JObject[] children)
        {
            var scene = J("{type: 'GameScene', defaultPos: [-15, 0]}");
            var room = J("{components: [], children: [{name: 'PolyNav', components: [{type: 'PolyNav2D'}, {type: 'BoxCollider2D', size: [40, 10]}]}]}");
            room["name"] = name;
            ((JArray)room["components"]).Add(scene);
            Func<string, string, string> ifChild = (n, json) => children.Any(c => (string)c["name"] == n) ? json : "{}";
            ((JArray)room["components"]).Add(Fsm("main", "init",
                State("init", new[] { Action("SceneInit") }, "FINISHED", "idle"),
                State("idle", new JObject[0], "lock", "lock", "focus", "focus"),
                State("lock", new[] { Action("SceneLock", ifChild("lockArea", "{BoxCollider2: {Value: '#lockArea'}}")) }, "FINISHED", "idle"),
                State("focus", new[] { Action("SetCameraFollow", ifChild("focus", "{cameraFollow: {Name: 'cameraFollow'}, target: {Value: '#focus'}}")) }, "FINISHED", "idle"))["components"][0]);
            for (int i = 0; i < Sides.Length; i++)
            {
                if (!exits.Contains(Sides[i])) continue;
                scene[Sides[i] + "Pos"] = new JArray(Spawns[i]);
                var exit = Trigger("exit_" + Sides[i], Exits[i][0], Exits[i][1], Exits[i][2], Exits[i][3],
                    Action("SceneSwitch", "{Direction: '" + Sides[i].ToUpperInvariant() + "'}"));
                ((JArray)room["children"]).Add(exit);
            }
            foreach (var child in children) ((JArray)room["children"]).Add(child);
            return room;
        }

        /// <summary>A trigger box that wins the level when the player enters it.</summary>
        public static JObject Goal(float x, float y)
        {
            return Trigger("goal", x, y, 1, 1, Action("SceneLevelComplete", "{isComplete: {Value: true}}"));
        }

        /// <summary>A trigger box at (x, y) of size (w, h) whose FSM runs the action once the player enters.</summary>
        public static JObject Trigger(string name, float x, float y, float w, float h, JObject action)
        {
            var box = Fsm("main", "wait",
                State("wait", new[] { Action("MyTrigger2dEvent", "{trigger: 'OnTriggerEnter2D', collideTags: [{Value: 'Player'}], sendEvent: {Name: 'enter'}}") }, "enter", "run"),
                State("run", new[] { action }));
            box["name"] = name;
            ((JArray)box["components"]).AddFirst(new JObject { ["type"] = "Transform", ["localPosition"] = new JArray(x, y, 0) });
            ((JArray)box["components"]).Add(new JObject { ["type"] = "BoxCollider2D", ["isTrigger"] = true, ["size"] = new JArray(w, h) });
            return box;
        }

        /// <summary>The blank player of the build plus a 1 x 1 trigger box and an FSM: event "dead" loses the level, "relive" (sent by Player.Relive) revives it.</summary>
        public static JObject Player()
        {
            var player = J(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AssetBundles", "player.u3d")))["assets"]["player"] as JObject;
            var fsm = Fsm("main", "alive", State("alive", new JObject[0]),
                State("dead", new[] { Action("SceneLevelComplete", "{isComplete: {Value: false}}") }));
            fsm["components"][0]["Fsm"]["GlobalTransitions"] = J("{a: [{EventName: 'dead', ToState: 'dead'}, {EventName: 'relive', ToState: 'alive'}]}")["a"];
            ((JArray)player["components"]).Add(J("{type: 'BoxCollider2D', isTrigger: true, size: [1, 1]}"));
            ((JArray)player["components"]).Add(fsm["components"][0]);
            return player;
        }

        /// <summary>An object holding one PlayMakerFSM (its component is ["components"][0]).</summary>
        public static JObject Fsm(string name, string start, params JObject[] states)
        {
            var fsm = J("{Variables: {GameObjectVariables: [{Name: 'mainCamera'}, {Name: 'cameraFollow'}]}}");
            fsm["Name"] = name;
            fsm["StartState"] = start;
            fsm["States"] = new JArray(states);
            return new JObject { ["name"] = name, ["components"] = new JArray(new JObject { ["type"] = "PlayMakerFSM", ["Fsm"] = fsm }) };
        }

        /// <summary>A state with its actions and transitions given as event, target pairs.</summary>
        public static JObject State(string name, JObject[] actions, params string[] transitions)
        {
            var list = new JArray();
            for (int i = 0; i + 1 < transitions.Length; i += 2)
                list.Add(new JObject { ["EventName"] = transitions[i], ["ToState"] = transitions[i + 1] });
            return new JObject { ["Name"] = name, ["Actions"] = new JArray(actions), ["Transitions"] = list };
        }

        public static JObject Action(string type, string fields = "{}")
        {
            var action = J(fields);
            action.AddFirst(new JProperty("$type", type));
            return action;
        }

        /// <summary>Makes level `id` (keeping its name, so its map point opens it) a grid of rooms, row by row from the top.</summary>
        public static SceneConfig Level(int id, int columns, string start, string end, params string[] rooms)
        {
            var configs = GameManager.Instance.config.SceneConfigs;
            var level = configs.First(c => c.id == id);
            level.boxPos = new ScenePos { x = columns, y = (rooms.Length + columns - 1) / columns };
            level.SceneMap = rooms.Select((r, i) => new { r, i }).Where(p => p.r != null)
                .Select(p => new SceneMap { mapNames = new[] { p.r }, probabilitys = new[] { 100 }, x = p.i % columns + 1, y = p.i / columns + 1 }).ToArray();
            level.startPos = Cell(level, start);
            level.endPos = Cell(level, end);
            return level;
        }

        static ScenePos Cell(SceneConfig level, string room)
        {
            var map = level.SceneMap.First(m => m.mapNames[0] == room);
            return new ScenePos { x = map.x, y = map.y };
        }

        /// <summary>From the title: the map, level point `point`, its card's battle button.</summary>
        public static void Enter(int point)
        {
            Host.Run("click UIRoot/Initialscreen(Clone)/bg");
            Host.Run("click UIRoot/LevelScreen(Clone)/chapters/level" + point);
            Host.Run("wait 3");
            Host.Run("click UIRoot/LevelScreen(Clone)/LevelSelectUI(Clone)/battleBtn");
            Host.Run("wait 0.5");
        }

        /// <summary>Puts the player at (x, y) of its room and runs a few frames (trigger boxes fire).</summary>
        public static void MovePlayer(float x, float y)
        {
            SceneDataMgr.Player.transform.localPosition = new Vector3(x, y, 0);
            Host.Run("wait 0.1");
        }
    }
}
