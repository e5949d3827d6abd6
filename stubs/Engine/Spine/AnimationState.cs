// Plain stand-in of the Spine 3.4 runtime animations (Spine): timelines, events, tracks and their Start/Event/Complete/End callbacks.
using System;

namespace Spine
{
    public class Event
    {
        public readonly EventData Data;
        public readonly float Time;
        public int Int;
        public float Float;
        public string String;

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
    }

    public abstract class CurveTimeline : Timeline
    {
        public const float LINEAR = 0, STEPPED = 1, BEZIER = 2;
        // Per frame: type, cx1, cy1, cx2, cy2.
        readonly float[] curves;

        protected CurveTimeline(int frameCount) { curves = new float[(frameCount - 1) * 5]; }

        public void SetStepped(int frameIndex) { curves[frameIndex * 5] = STEPPED; }

        public void SetCurve(int frameIndex, float cx1, float cy1, float cx2, float cy2)
        {
            int i = frameIndex * 5;
            curves[i] = BEZIER;
            curves[i + 1] = cx1;
            curves[i + 2] = cy1;
            curves[i + 3] = cx2;
            curves[i + 4] = cy2;
        }

        /// <summary>
        /// The Spine runtime samples each Bézier into a few straight segments when SetCurve is
        /// called and interpolates between them. This stub keeps the control points and finds the
        /// curve's x by 24 bisection steps, so eased values can differ slightly from the runtime's.
        /// </summary>
        public float GetCurvePercent(int frameIndex, float percent)
        {
            percent = Math.Max(0, Math.Min(1, percent));
            int i = frameIndex * 5;
            if (curves[i] == LINEAR) return percent;
            if (curves[i] == STEPPED) return 0;
            float lo = 0, hi = 1, t = percent;
            for (int n = 0; n < 24; n++)
            {
                t = (lo + hi) / 2;
                if (Bezier(t, curves[i + 1], curves[i + 3]) < percent) lo = t; else hi = t;
            }
            return Bezier(t, curves[i + 2], curves[i + 4]);
        }

        static float Bezier(float t, float p1, float p2)
        {
            float u = 1 - t;
            return 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t;
        }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha);
    }

    public class TranslateTimeline : CurveTimeline
    {
        public const int ENTRIES = 3;
        public const int PREV_TIME = -3, PREV_X = -2, PREV_Y = -1;
        public const int X = 1, Y = 2;

        public int BoneIndex;
        public float[] Frames;

        public TranslateTimeline(int frameCount) : base(frameCount) { Frames = new float[frameCount * ENTRIES]; }

        public void SetFrame(int frameIndex, float time, float x, float y)
        {
            frameIndex *= ENTRIES;
            Frames[frameIndex] = time;
            Frames[frameIndex + X] = x;
            Frames[frameIndex + Y] = y;
        }

        public override void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            float[] frames = Frames;
            if (time < frames[0]) return;
            Bone bone = skeleton.Bones.Items[BoneIndex];
            float x, y;
            if (time >= frames[frames.Length - ENTRIES])
            {
                x = frames[frames.Length + PREV_X];
                y = frames[frames.Length + PREV_Y];
            }
            else
            {
                int frame = Animation.BinarySearch(frames, time, ENTRIES);
                x = frames[frame + PREV_X];
                y = frames[frame + PREV_Y];
                float frameTime = frames[frame];
                float percent = GetCurvePercent(frame / ENTRIES - 1, 1 - (time - frameTime) / (frames[frame + PREV_TIME] - frameTime));
                x += (frames[frame + X] - x) * percent;
                y += (frames[frame + Y] - y) * percent;
            }
            bone.X += (bone.Data.X + x - bone.X) * alpha;
            bone.Y += (bone.Data.Y + y - bone.Y) * alpha;
        }
    }

    public class AttachmentTimeline : Timeline
    {
        public int SlotIndex;
        public float[] Frames;
        public string[] AttachmentNames;

        public AttachmentTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            AttachmentNames = new string[frameCount];
        }

        public void SetFrame(int frameIndex, float time, string attachmentName)
        {
            Frames[frameIndex] = time;
            AttachmentNames[frameIndex] = attachmentName;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            float[] frames = Frames;
            if (time < frames[0])
            {
                if (lastTime > time) Apply(skeleton, lastTime, int.MaxValue, null, 0);
                return;
            }
            if (lastTime > time) lastTime = -1;
            int frameIndex = (time >= frames[frames.Length - 1] ? frames.Length : Animation.BinarySearch(frames, time)) - 1;
            if (frames[frameIndex] < lastTime) return;
            string name = AttachmentNames[frameIndex];
            skeleton.Slots.Items[SlotIndex].Attachment = name == null ? null : skeleton.GetAttachment(SlotIndex, name);
        }
    }

    public class EventTimeline : Timeline
    {
        public float[] Frames;
        public Event[] Events;

        public EventTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            Events = new Event[frameCount];
        }

        public void SetFrame(int frameIndex, Event e)
        {
            Frames[frameIndex] = e.Time;
            Events[frameIndex] = e;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> firedEvents, float alpha)
        {
            if (firedEvents == null) return;
            if (lastTime > time)
            {
                Apply(skeleton, lastTime, int.MaxValue, firedEvents, alpha);
                lastTime = -1;
            }
            for (int i = 0; i < Frames.Length; i++)
                if (Frames[i] > lastTime && Frames[i] <= time) firedEvents.Add(Events[i]);
        }
    }

    public class Animation
    {
        public string Name { get; private set; }
        public ExposedList<Timeline> Timelines;
        public float Duration;

        public Animation(string name, ExposedList<Timeline> timelines, float duration)
        {
            Name = name;
            Timelines = timelines;
            Duration = duration;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events)
        {
            if (loop && Duration != 0)
            {
                time %= Duration;
                if (lastTime > 0) lastTime %= Duration;
            }
            foreach (var timeline in Timelines) timeline.Apply(skeleton, lastTime, time, events, 1);
        }

        // The index of the first record (of step floats) whose time is greater than target.
        internal static int BinarySearch(float[] values, float target, int step = 1)
        {
            int low = 0, high = values.Length / step - 2;
            if (high <= 0) return step;
            int current = (int)((uint)high >> 1);
            while (true)
            {
                if (values[(current + 1) * step] <= target) low = current + 1; else high = current;
                if (low == high) return (low + 1) * step;
                current = (int)((uint)(low + high) >> 1);
            }
        }
    }

    /// <summary>
    /// Unlike the runtime's, this holds no mix durations. SetAnimation therefore swaps a track's
    /// animation at once, firing End then Start, with no crossfade from the previous entry.
    /// </summary>
    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; private set; }

        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
    }

    /// <summary>
    /// Holds timing state only, with none of the runtime's per-entry Start, Event, Complete or End
    /// callbacks, delay, mix or queued next entry. Only AnimationState's own events fire, and a
    /// finished non-looping track is simply cleared by Update.
    /// </summary>
    public class TrackEntry
    {
        public Animation Animation;
        public bool Loop;
        public float Time, LastTime = -1, EndTime, TimeScale = 1;
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start, End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        public AnimationStateData Data { get; private set; }
        public float TimeScale = 1;
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        readonly ExposedList<Event> events = new ExposedList<Event>();

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            Data = data;
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null) continue;
                float time = current.Time + delta * current.TimeScale;
                float endTime = current.EndTime;
                current.Time = time;
                if (current.Loop ? (endTime > 0 && current.LastTime % endTime > time % endTime) : (current.LastTime < endTime && time >= endTime))
                {
                    int count = endTime > 0 ? (int)(time / endTime) : 1;
                    if (Complete != null) Complete(this, i, count);
                }
                if (tracks.Items[i] == current && !current.Loop && current.LastTime >= current.EndTime) ClearTrack(i);
            }
        }

        public void Apply(Skeleton skeleton)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null) continue;
                events.Clear();
                float time = current.Time;
                if (!current.Loop && time > current.EndTime) time = current.EndTime;
                current.Animation.Apply(skeleton, current.LastTime, time, current.Loop, events);
                for (int ii = 0; ii < events.Count; ii++)
                    if (Event != null) Event(this, i, events.Items[ii]);
                current.LastTime = current.Time;
            }
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count || tracks.Items[trackIndex] == null) return;
            tracks.Items[trackIndex] = null;
            if (End != null) End(this, trackIndex);
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            var entry = new TrackEntry { Animation = animation, Loop = loop, EndTime = animation.Duration };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry current = tracks.Items[trackIndex];
            tracks.Items[trackIndex] = entry;
            if (current != null && End != null) End(this, trackIndex);
            if (Start != null) Start(this, trackIndex);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= tracks.Count ? null : tracks.Items[trackIndex];
        }
    }
}
