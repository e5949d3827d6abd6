using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Puts small prefabs made in the bundle format (Levels.J's lenient JSON) straight into the scene, for the
    /// scene and action tests that need a trap, an item or an FSM rather than a whole level.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Make(string prefab) { return (GameObject)Object.Instantiate(AssetLoader.Load(Levels.J(prefab).ToString())); }

        // An object with a PlayMakerFSM "main" whose states are given as JSON (the first is "start"), with a global
        // transition "again" back to "start"; optional variables, components before it, and children.
        public static PlayMakerFSM Fsm(string states, string variables = "", string components = "", string children = "")
        {
            var go = Levels.Fsm("main", "start", Levels.J("{s: [" + states + "]}")["s"].Cast<JObject>().ToArray());
            var fsm = (JObject)go["components"][0]["Fsm"];
            fsm["GlobalTransitions"] = Levels.J("{t: [{EventName: 'again', ToState: 'start'}]}")["t"];
            ((JObject)fsm["Variables"]).Merge(Levels.J("{" + variables + "}"));
            go["components"] = Levels.J("{c: [" + components + "]}")["c"];
            ((JArray)go["components"]).Add(fsm.Parent.Parent);
            go["children"] = Levels.J("{c: [" + children + "]}")["c"];
            return Make(go.ToString()).GetComponent<PlayMakerFSM>();
        }

        public static string State(this PlayMakerFSM fsm) { return fsm.Fsm.ActiveStateName; }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
        }

        public static void Seconds(float s) { Frames(Mathf.RoundToInt(s * 60)); }

        public static void Click(Component c)
        {
            UnityEngine.EventSystems.EventSystem.SimulateClick(c.gameObject);
            Frames(1);
        }

        // A walkable area: a nav box of the given size at the origin.
        public static PolyNav2D Nav(float w, float h)
        {
            var nav = new GameObject("nav");
            nav.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            return nav.AddComponent<PolyNav2D>();
        }
    }

    public class Near : IEqualityComparer<Vector2>
    {
        readonly float m_Tolerance;
        public Near(float tolerance) { m_Tolerance = tolerance; }
        public bool Equals(Vector2 a, Vector2 b) { return Vector2.Distance(a, b) <= m_Tolerance; }
        public int GetHashCode(Vector2 v) { return 0; }
    }
}
