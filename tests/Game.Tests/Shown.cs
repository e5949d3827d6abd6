using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the screen shows at a hierarchy path (as the host's `show` prints it).</summary>
    public static class Shown
    {
        public static GameObject Go(string path)
        {
            var go = GameObject.Find(path);
            Assert.True(go != null, "no active " + path);
            return go;
        }

        public static string Text(string path) { return Go(path).GetComponent<Text>().text; }
        public static string Sprite(string path) { return Go(path).GetComponent<Image>().sprite.name; }
        // What the game prints (Debug.Log, the Android stand-in's calls) while body runs.
        public static string Output(Action body)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { body(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        public static float Fill(string path) { return Go(path).GetComponent<Image>().fillAmount; }
    }
}
