// Plain stand-in of the Spine runtime skeleton (Spine): setup data, bones with world transforms, slots, skins and attachments.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class BoneData
    {
        public int Index;
        public string Name;
        public BoneData Parent;
        public float X, Y, Rotation, ScaleX = 1, ScaleY = 1;

        public BoneData(int index, string name, BoneData parent)
        {
            Index = index;
            Name = name;
            Parent = parent;
        }
    }

    public class SlotData
    {
        public int Index;
        public string Name;
        public BoneData BoneData;
        public string AttachmentName;

        public SlotData(int index, string name, BoneData boneData)
        {
            Index = index;
            Name = name;
            BoneData = boneData;
        }
    }

    public class EventData
    {
        public string Name;
        public int Int;
        public float Float;
        public string String;

        public EventData(string name) { Name = name; }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }

        protected Attachment(string name) { Name = name; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name) { }
    }

    public class BoundingBoxAttachment : Attachment
    {
        public float[] Vertices = new float[0];

        public BoundingBoxAttachment(string name) : base(name) { }
    }

    public class Skin
    {
        public string Name { get; private set; }
        public readonly Dictionary<(int, string), Attachment> Attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name) { Name = name; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            Attachments[(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            Attachments.TryGetValue((slotIndex, name), out a);
            return a;
        }

        internal void AttachAll(Skeleton skeleton, Skin oldSkin)
        {
            foreach (var pair in oldSkin.Attachments)
            {
                var slot = skeleton.Slots.Items[pair.Key.Item1];
                if (slot.Attachment != pair.Value) continue;
                var attachment = GetAttachment(pair.Key.Item1, pair.Key.Item2);
                if (attachment != null) slot.Attachment = attachment;
            }
        }
    }

    /// <summary>
    /// A placeholder (no skeleton JSON) names whatever is asked of it: any bone, slot, skin or
    /// animation (1 s, no timelines) is made on first request and kept.
    /// </summary>
    public class SkeletonData
    {
        public string Name;
        public float Width, Height;
        public readonly bool IsPlaceholder;
        public ExposedList<BoneData> Bones = new ExposedList<BoneData>();
        public ExposedList<SlotData> Slots = new ExposedList<SlotData>();
        public ExposedList<Skin> Skins = new ExposedList<Skin>();
        public Skin DefaultSkin;
        public ExposedList<EventData> Events = new ExposedList<EventData>();
        public ExposedList<Animation> Animations = new ExposedList<Animation>();

        public SkeletonData(bool placeholder = false)
        {
            IsPlaceholder = placeholder;
            if (placeholder) Bones.Add(new BoneData(0, "root", null));
        }

        public BoneData FindBone(string name)
        {
            int i = FindBoneIndex(name);
            return i < 0 ? null : Bones.Items[i];
        }

        /// <summary>
        /// Unlike the runtime, which throws ArgumentNullException on a null name, a null name gives
        /// -1 here, as do FindSlotIndex and FindBone, while FindSkin, FindEvent and FindAnimation
        /// give null. The runtime never adds an entry for an unknown name, but a placeholder does
        /// here. FindEvent makes no event even in a placeholder.
        /// </summary>
        public int FindBoneIndex(string name)
        {
            for (int i = 0; i < Bones.Count; i++)
                if (Bones.Items[i].Name == name) return i;
            if (!IsPlaceholder || name == null) return -1;
            Bones.Add(new BoneData(Bones.Count, name, Bones.Items[0]));
            return Bones.Count - 1;
        }

        public int FindSlotIndex(string name)
        {
            for (int i = 0; i < Slots.Count; i++)
                if (Slots.Items[i].Name == name) return i;
            if (!IsPlaceholder || name == null) return -1;
            Slots.Add(new SlotData(Slots.Count, name, Bones.Items[0]));
            return Slots.Count - 1;
        }

        public Skin FindSkin(string name)
        {
            foreach (var skin in Skins)
                if (skin.Name == name) return skin;
            if (!IsPlaceholder || name == null) return null;
            var made = new Skin(name);
            Skins.Add(made);
            return made;
        }

        public EventData FindEvent(string name)
        {
            foreach (var e in Events)
                if (e.Name == name) return e;
            return null;
        }

        public Animation FindAnimation(string name)
        {
            foreach (var a in Animations)
                if (a.Name == name) return a;
            if (!IsPlaceholder || name == null) return null;
            var made = new Animation(name, new ExposedList<Timeline>(), 1);
            Animations.Add(made);
            return made;
        }
    }

    public class Bone
    {
        public readonly BoneData Data;
        public readonly Skeleton Skeleton;
        public readonly Bone Parent;
        public float X, Y, Rotation, ScaleX, ScaleY;
        public float A, B, C, D, WorldX, WorldY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            Data = data;
            Skeleton = skeleton;
            Parent = parent;
            SetToSetupPose();
        }

        public float WorldRotationX { get { return (float)(Math.Atan2(C, A) * 180 / Math.PI); } }

        public void SetToSetupPose()
        {
            X = Data.X;
            Y = Data.Y;
            Rotation = Data.Rotation;
            ScaleX = Data.ScaleX;
            ScaleY = Data.ScaleY;
        }

        /// <summary>
        /// There is no shear and no inherit-rotation or inherit-scale setting, unlike the runtime's
        /// bones. Every child takes its parent's full matrix, and the skeleton's flips are applied
        /// at the root only.
        /// </summary>
        public void UpdateWorldTransform()
        {
            double r = Rotation * Math.PI / 180, ry = (Rotation + 90) * Math.PI / 180;
            float la = (float)Math.Cos(r) * ScaleX, lb = (float)Math.Cos(ry) * ScaleY;
            float lc = (float)Math.Sin(r) * ScaleX, ld = (float)Math.Sin(ry) * ScaleY;
            if (Parent == null)
            {
                float x = X, y = Y;
                if (Skeleton.FlipX) { x = -x; la = -la; lb = -lb; }
                if (Skeleton.FlipY) { y = -y; lc = -lc; ld = -ld; }
                A = la; B = lb; C = lc; D = ld;
                WorldX = x + Skeleton.X;
                WorldY = y + Skeleton.Y;
                return;
            }
            Bone p = Parent;
            WorldX = p.A * X + p.B * Y + p.WorldX;
            WorldY = p.C * X + p.D * Y + p.WorldY;
            A = p.A * la + p.B * lc;
            B = p.A * lb + p.B * ld;
            C = p.C * la + p.D * lc;
            D = p.C * lb + p.D * ld;
        }
    }

    public class Slot
    {
        public readonly SlotData Data;
        public readonly Bone Bone;
        public Attachment Attachment;

        /// <summary>
        /// The runtime's Slot constructor puts the slot in setup pose. This one leaves Attachment
        /// null, so slots added later by Sync stay empty until SetToSetupPose is called on them or
        /// on the skeleton.
        /// </summary>
        public Slot(SlotData data, Bone bone)
        {
            Data = data;
            Bone = bone;
        }

        public void SetToSetupPose()
        {
            Attachment = Data.AttachmentName == null ? null : Bone.Skeleton.GetAttachment(Data.Index, Data.AttachmentName);
        }
    }

    public class Skeleton
    {
        public readonly SkeletonData Data;
        public readonly ExposedList<Bone> Bones = new ExposedList<Bone>();
        public readonly ExposedList<Slot> Slots = new ExposedList<Slot>();
        public Skin Skin;
        public float R = 1, G = 1, B = 1, A = 1;
        public float Time, X, Y;
        public bool FlipX, FlipY;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            Data = data;
            Sync();
            SetToSetupPose();
            UpdateWorldTransform();
        }

        public Bone RootBone { get { return Bones.Count == 0 ? null : Bones.Items[0]; } }

        // A placeholder's data grows on request; the skeleton catches up.
        void Sync()
        {
            for (int i = Bones.Count; i < Data.Bones.Count; i++)
            {
                var bd = Data.Bones.Items[i];
                var parent = bd.Parent == null ? null : Bones.Items[bd.Parent.Index];
                var bone = new Bone(bd, this, parent);
                Bones.Add(bone);
                bone.UpdateWorldTransform();
            }
            for (int i = Slots.Count; i < Data.Slots.Count; i++)
            {
                var sd = Data.Slots.Items[i];
                Slots.Add(new Slot(sd, Bones.Items[sd.BoneData.Index]));
            }
        }

        public void Update(float delta) { Time += delta; }

        public void UpdateWorldTransform()
        {
            for (int i = 0; i < Bones.Count; i++) Bones.Items[i].UpdateWorldTransform();
        }

        public void SetToSetupPose()
        {
            for (int i = 0; i < Bones.Count; i++) Bones.Items[i].SetToSetupPose();
            for (int i = 0; i < Slots.Count; i++) Slots.Items[i].SetToSetupPose();
        }

        public Bone FindBone(string boneName)
        {
            int i = FindBoneIndex(boneName);
            return i < 0 ? null : Bones.Items[i];
        }

        /// <summary>
        /// Unlike the runtime, which searches only the skeleton's existing bones, a lookup on
        /// placeholder data can add the bone to the data. Sync then adds it to this skeleton with
        /// its world transform already computed. FindSlotIndex works the same way for slots.
        /// </summary>
        public int FindBoneIndex(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException("boneName");
            int i = Data.FindBoneIndex(boneName);
            Sync();
            return i;
        }

        public int FindSlotIndex(string slotName)
        {
            if (slotName == null) throw new ArgumentNullException("slotName");
            int i = Data.FindSlotIndex(slotName);
            Sync();
            return i;
        }

        public void SetSkin(string skinName)
        {
            Skin skin = Data.FindSkin(skinName);
            if (skin == null) throw new ArgumentException("Skin not found: " + skinName, "skinName");
            SetSkin(skin);
        }

        public void SetSkin(Skin newSkin)
        {
            if (newSkin != null)
            {
                if (Skin != null)
                    newSkin.AttachAll(this, Skin);
                else
                {
                    for (int i = 0; i < Slots.Count; i++)
                    {
                        string name = Slots.Items[i].Data.AttachmentName;
                        if (name == null) continue;
                        var attachment = newSkin.GetAttachment(i, name);
                        if (attachment != null) Slots.Items[i].Attachment = attachment;
                    }
                }
            }
            Skin = newSkin;
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (attachmentName == null) throw new ArgumentNullException("attachmentName");
            if (Skin != null)
            {
                var attachment = Skin.GetAttachment(slotIndex, attachmentName);
                if (attachment != null) return attachment;
            }
            return Data.DefaultSkin == null ? null : Data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
        }
    }
}
