// Stand-in for the Unity Timeline package: a TimelineAsset is a named list of tracks; each track is one output binding named after it; recorded only.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TrackAsset : PlayableAsset
    {
        public bool muted;
    }

    public class TimelineAsset : PlayableAsset
    {
        public List<TrackAsset> tracks = new List<TrackAsset>();

        public TrackAsset AddTrack(string trackName)
        {
            var track = new TrackAsset { name = trackName };
            tracks.Add(track);
            return track;
        }

        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            return tracks.ToArray();
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (var track in tracks.ToArray())
                {
                    yield return new PlayableBinding { sourceObject = track, streamName = track.name };
                }
            }
        }
    }
}
