// Plain stand-in of the Spine JSON reader (Spine): reads Spine 3.4's export shape, keeping bones, slots, skins (region and bounding box attachments), events and the translate/attachment/event timelines.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class SkeletonJson
    {
        public float Scale = 1;

        public SkeletonData ReadSkeletonData(TextReader reader)
        {
            var root = JObject.Parse(reader.ReadToEnd());
            var data = new SkeletonData();
            var skeletonMap = root["skeleton"] as JObject;
            if (skeletonMap != null)
            {
                data.Width = Float(skeletonMap, "width", 0);
                data.Height = Float(skeletonMap, "height", 0);
            }

            foreach (JObject boneMap in Items(root["bones"]))
            {
                BoneData parent = null;
                var parentName = (string)boneMap["parent"];
                if (parentName != null)
                {
                    parent = data.FindBone(parentName);
                    if (parent == null) throw new Exception("Parent bone not found: " + parentName);
                }
                var bone = new BoneData(data.Bones.Count, (string)boneMap["name"], parent);
                bone.X = Float(boneMap, "x", 0) * Scale;
                bone.Y = Float(boneMap, "y", 0) * Scale;
                bone.Rotation = Float(boneMap, "rotation", 0);
                bone.ScaleX = Float(boneMap, "scaleX", 1);
                bone.ScaleY = Float(boneMap, "scaleY", 1);
                data.Bones.Add(bone);
            }

            foreach (JObject slotMap in Items(root["slots"]))
            {
                var boneName = (string)slotMap["bone"];
                var boneData = data.FindBone(boneName);
                if (boneData == null) throw new Exception("Slot bone not found: " + boneName);
                var slot = new SlotData(data.Slots.Count, (string)slotMap["name"], boneData);
                slot.AttachmentName = (string)slotMap["attachment"];
                data.Slots.Add(slot);
            }

            // Spine's reader also reads ik, transform and path constraints from this JSON. This
            // stub skips them, so no constraint data is kept.
            foreach (var skinPair in Pairs(root["skins"]))
            {
                var skin = new Skin(skinPair.Name);
                foreach (var slotPair in Pairs(skinPair.Value))
                {
                    int slotIndex = data.FindSlotIndex(slotPair.Name);
                    foreach (var attPair in Pairs(slotPair.Value))
                        skin.AddAttachment(slotIndex, attPair.Name, ReadAttachment(attPair.Name, (JObject)attPair.Value));
                }
                data.Skins.Add(skin);
                if (skin.Name == "default") data.DefaultSkin = skin;
            }

            foreach (var eventPair in Pairs(root["events"]))
            {
                var map = (JObject)eventPair.Value;
                var e = new EventData(eventPair.Name);
                e.Int = (int)Float(map, "int", 0);
                e.Float = Float(map, "float", 0);
                e.String = (string)map["string"];
                data.Events.Add(e);
            }

            foreach (var animPair in Pairs(root["animations"]))
                data.Animations.Add(ReadAnimation(animPair.Name, (JObject)animPair.Value, data));
            return data;
        }

        Attachment ReadAttachment(string name, JObject map)
        {
            name = (string)map["name"] ?? name;
            // Any type other than boundingbox, meshes and paths included, becomes a bare
            // RegionAttachment with no offset, size, colour or UVs. Spine's reader builds the
            // matching attachment kind and fills in those values.
            if ((string)map["type"] == "boundingbox")
            {
                var box = new BoundingBoxAttachment(name);
                var vertices = Items(map["vertices"]);
                box.Vertices = new float[vertices.Count];
                for (int i = 0; i < vertices.Count; i++) box.Vertices[i] = (float)vertices[i] * Scale;
                return box;
            }
            return new RegionAttachment(name);
        }

        Animation ReadAnimation(string name, JObject map, SkeletonData data)
        {
            var timelines = new ExposedList<Timeline>();
            float duration = 0;

            foreach (var bonePair in Pairs(map["bones"]))
            {
                int boneIndex = data.FindBoneIndex(bonePair.Name);
                if (boneIndex == -1) throw new Exception("Bone not found: " + bonePair.Name);
                // Only each bone's translate frames are read. Spine's reader also turns rotate,
                // scale and shear keys into timelines of their own, which this stub drops.
                var frames = Items(bonePair.Value["translate"]);
                if (frames.Count == 0) continue;
                var timeline = new TranslateTimeline(frames.Count) { BoneIndex = boneIndex };
                for (int i = 0; i < frames.Count; i++)
                {
                    var frame = (JObject)frames[i];
                    timeline.SetFrame(i, Float(frame, "time", 0), Float(frame, "x", 0) * Scale, Float(frame, "y", 0) * Scale);
                    if (i < frames.Count - 1) ReadCurve(timeline, i, frame["curve"]);
                }
                timelines.Add(timeline);
                duration = Math.Max(duration, timeline.Frames[timeline.Frames.Length - TranslateTimeline.ENTRIES]);
            }

            foreach (var slotPair in Pairs(map["slots"]))
            {
                int slotIndex = data.FindSlotIndex(slotPair.Name);
                if (slotIndex == -1) throw new Exception("Slot not found: " + slotPair.Name);
                // Only attachment keys are read. Spine's reader also makes colour timelines from a
                // slot's color keys, which are skipped here.
                var frames = Items(slotPair.Value["attachment"]);
                if (frames.Count == 0) continue;
                var timeline = new AttachmentTimeline(frames.Count) { SlotIndex = slotIndex };
                for (int i = 0; i < frames.Count; i++)
                    timeline.SetFrame(i, Float((JObject)frames[i], "time", 0), (string)frames[i]["name"]);
                timelines.Add(timeline);
                duration = Math.Max(duration, timeline.Frames[frames.Count - 1]);
            }

            var eventFrames = Items(map["events"]);
            if (eventFrames.Count > 0)
            {
                var timeline = new EventTimeline(eventFrames.Count);
                for (int i = 0; i < eventFrames.Count; i++)
                {
                    var frame = (JObject)eventFrames[i];
                    var eventData = data.FindEvent((string)frame["name"]);
                    if (eventData == null) throw new Exception("Event not found: " + frame["name"]);
                    var e = new Event(Float(frame, "time", 0), eventData);
                    e.Int = (int)Float(frame, "int", eventData.Int);
                    e.Float = Float(frame, "float", eventData.Float);
                    e.String = (string)frame["string"] ?? eventData.String;
                    timeline.SetFrame(i, e);
                }
                timelines.Add(timeline);
                duration = Math.Max(duration, timeline.Frames[eventFrames.Count - 1]);
            }
            return new Animation(name, timelines, duration);
        }

        static void ReadCurve(CurveTimeline timeline, int frameIndex, JToken curve)
        {
            if (curve == null) return;
            if (curve.Type == JTokenType.String && (string)curve == "stepped")
                timeline.SetStepped(frameIndex);
            else if (curve.Type == JTokenType.Array)
                timeline.SetCurve(frameIndex, (float)curve[0], (float)curve[1], (float)curve[2], (float)curve[3]);
        }

        static float Float(JObject map, string name, float defaultValue)
        {
            var token = map[name];
            return token == null || token.Type == JTokenType.Null ? defaultValue : (float)token;
        }

        static JArray Items(JToken token) { return token as JArray ?? new JArray(); }

        static System.Collections.Generic.IEnumerable<JProperty> Pairs(JToken token)
        {
            return token is JObject o ? o.Properties() : new JProperty[0];
        }
    }
}
