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
    }
}
