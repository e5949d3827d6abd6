using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Builds the small prefabs the scene and action tests need, in the bundle format (AssetLoader), with ' for ".
    /// </summary>
    public static class SceneKit
    {
        public static string J(string json) { return json.Replace('\'', '"'); }

        public static GameObject Make(string prefab) { return (GameObject)Object.Instantiate(AssetLoader.Load(J(prefab))); }

        // An object with one PlayMakerFSM "main": states as JSON ('Name', 'Actions', 'Transitions'), optional variables.
        public static PlayMakerFSM Fsm(string states, string variables = "", string components = "", string children = "")
        {
            return Make("{'name': 'fsm', 'components': [" + components + "{'type': 'PlayMakerFSM', 'Fsm': {'Name': 'main', " +
                "'States': [" + states + "], 'GlobalTransitions': [{'EventName': 'again', 'ToState': 'start'}], " +
                "'Variables': {" + variables + "}}}], 'children': [" + children + "]}").GetComponent<PlayMakerFSM>();
        }

        public static string State(this PlayMakerFSM fsm) { return fsm.Fsm.ActiveStateName; }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.RunFrame();
        }

        public static void Seconds(float s) { Frames(Mathf.RoundToInt(s * 60)); }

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
