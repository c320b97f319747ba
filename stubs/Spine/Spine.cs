// Stand-in for Spine runtime (spine-csharp): skeletons carry no art; animations play on the frame clock and complete; the only art event is the "Hit" of work animations.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public Event(EventData data) { Data = data; }
    }

    public class Animation
    {
        public string Name { get; }
        public Animation(string name) { Name = name; }
    }

    public class Skin
    {
        public string Name { get; }
        public Skin(string name) { Name = name; }
        public void AddSkin(Skin skin) { }
    }

    public class SkeletonData
    {
        // Art is blank: every skin asked for exists, empty.
        public Skin FindSkin(string skinName) => new Skin(skinName);
    }

    public class Slot
    {
        public string Name { get; }
        public Color Color = Color.white;
        public Slot(string name) { Name = name; }
        public void SetColor(Color color) { Color = color; }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Slot> mSlots = new Dictionary<string, Slot>();
        private Color mColor = Color.white;
        public SkeletonData Data { get; } = new SkeletonData();
        public Skin Skin { get; private set; }

        public void SetSkin(Skin skin) { Skin = skin; }
        public void SetSkin(string skinName) { Skin = Data.FindSkin(skinName); }
        public void SetSlotsToSetupPose() { }
        public Color GetColor() => mColor;
        public void SetColor(Color color) { mColor = color; }

        public Slot FindSlot(string slotName)
        {
            if (!mSlots.TryGetValue(slotName, out var slot)) mSlots[slotName] = slot = new Slot(slotName);
            return slot;
        }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class TrackEntry
    {
        public const float Duration = 0.5f; // every blank animation lasts this long
        public Animation Animation { get; internal set; }
        internal bool mLoop;
        internal float mTrackTime;
        public event TrackEntryDelegate Complete;
        internal void OnComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        internal object mOwner; // the component this state belongs to (a cloned component makes its own)
        private readonly List<TrackEntry> mTracks = new List<TrackEntry>();
        public event TrackEntryEventDelegate Event; // Spine's keyed art events: only the strike ("Hit") of each Work* loop

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (mTracks.Count <= trackIndex) mTracks.Add(null);
            return mTracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), mLoop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < mTracks.Count ? mTracks[trackIndex] : null;

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < mTracks.Count) mTracks[trackIndex] = null;
        }

        public bool Apply(Skeleton skeleton) => true;

        // Advances every track; a track fires Complete each time its animation reaches its end (once if not looping).
        public void Update(float delta)
        {
            for (int i = 0; i < mTracks.Count; i++)
            {
                var entry = mTracks[i];
                if (entry == null) continue;
                float before = entry.mTrackTime;
                entry.mTrackTime += delta;
                if (!entry.mLoop && before >= TrackEntry.Duration) continue;
                if ((int)(entry.mTrackTime / TrackEntry.Duration) <= (int)(before / TrackEntry.Duration)) continue;
                if (entry.Animation.Name.StartsWith("Work")) Event?.Invoke(entry, new Event(new EventData("Hit"))); // a tool's strike lands once a loop
                entry.OnComplete();
            }
        }
    }
}
