// Stand-in for the Spine runtime (spine-csharp 2.x, namespace Spine): skeletons with bones and attachments by name
// (blank), and an AnimationState that queues animations per track, each lasting a fixed second of game time,
// raising Start when one begins and Complete when it ends (every second while it loops).
using System.Collections.Generic;

namespace Spine
{
    public class Bone
    {
        public float worldX, worldY;
    }

    public class Attachment { }

    public class RegionAttachment : Attachment
    {
        public float width, height;
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        public float A = 1;
        public bool flipX;
        internal string[] boneNames; // the skeleton data's bones; null: any name is a bone

        public Bone FindBone(string boneName)
        {
            Bone b;
            if (boneNames != null && System.Array.IndexOf(boneNames, boneName) < 0) return null;
            if (!bones.TryGetValue(boneName, out b)) bones[boneName] = b = new Bone();
            return b;
        }

        public Attachment GetAttachment(string slotName, string attachmentName) { return new RegionAttachment(); }
        public void SetAttachment(string slotName, string attachmentName) { }
        public void SetToSetupPose() { }
    }

    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float time, delay;
        internal TrackEntry next;
        public override string ToString() { return name; }
    }

    public class AnimationState
    {
        public const float AnimationDuration = 1f;
        private const float Epsilon = 0.001f;     // frame times summed as floats
        private static int Loops(float time) { return (int)((time + Epsilon) / AnimationDuration); }

        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event StartEndDelegate Start;
        public event CompleteDelegate Complete;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { name = animationName, loop = loop };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        // Queued after the track's last entry: it starts `delay` s after that one started, or, for delay <= 0,
        // when it ends (plus delay). On an empty track it starts at once.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { name = animationName, loop = loop };
            var last = GetCurrent(trackIndex);
            if (last == null) { SetCurrent(trackIndex, entry); return entry; }
            while (last.next != null) last = last.next;
            last.next = entry;
            entry.delay = delay <= 0 ? AnimationDuration + delay : delay;
            return entry;
        }

        public void ClearTracks() { tracks.Clear(); }
        public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            if (Start != null) Start(this, trackIndex);
        }

        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float last = e.time;
                e.time += delta;
                if (e.loop ? Loops(last) < Loops(e.time) : Loops(last) < 1 && Loops(e.time) >= 1)
                {
                    if (Complete != null) Complete(this, i, Loops(e.time));
                    if (i >= tracks.Count || tracks[i] != e) continue;   // the handler changed this track
                }
                if (e.next != null)
                {
                    if (e.time + Epsilon >= e.next.delay) { e.next.time = e.time - e.next.delay; SetCurrent(i, e.next); }
                }
                else if (!e.loop && Loops(e.time) >= 1) tracks[i] = null;
            }
        }
    }
}
