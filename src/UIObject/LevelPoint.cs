/*
 * Serializable level marker with a scene id and a list of channels, each pairing a level point
 * with an array of points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UIObject
{
    public class LevelPoint : MonoBehaviour
    {
        [System.Serializable]
        public struct ChannelInfo
        {
            public LevelPoint levelPoint;
            public Vector3[] points;

            public ChannelInfo(LevelPoint levelPoint, Vector3[] points)
            {
                this.levelPoint = levelPoint;
                this.points = points;
            }
        }

        [HideInInspector]
        public List<ChannelInfo> channelsInfo;

        public int sceneId;

        /// <summary>
        /// Set at runtime. NonSerialized keeps it out of saved data.
        /// </summary>
        [System.NonSerialized]
        public SceneConfig conf;
    }
}
