// The game's cutscene videos, as CutScenesPlayer, CutsceneVideosManager and the rank-up data name them.
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Cutscene
{
    public class CutsceneIDs : TAStringEnum<CutsceneIDs>
    {
        public static readonly CutsceneIDs IntroEvandria = new CutsceneIDs("IntroEvandria", "Videos/IntroEvandria.mp4", true);
        public static readonly CutsceneIDs Credits = new CutsceneIDs("Credits", "Videos/Credits.mp4", false);

        private readonly string videoURL;

        public CutsceneIDs(string value, string videoURL, bool isPlayOnce) : base(value)
        {
            this.videoURL = videoURL;
            IsPlayOnce = isPlayOnce;
        }

        // Played only the first time it is asked for (CutScenesPlayer keeps the mark in PlayerPrefs).
        public bool IsPlayOnce { get; private set; }

        // The video's address relative to the asset server; empty when the cutscene has no video.
        public string GetVideoURL()
        {
            return videoURL;
        }
    }
}
