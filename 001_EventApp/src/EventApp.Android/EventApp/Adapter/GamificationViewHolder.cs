using Android.Widget;

namespace EventApp.Adapter
{
    // The views of a row of the leaderboard.
    public class GamificationViewHolder : Java.Lang.Object
    {
        public ImageView participantsimage { get; set; }
        public TextView participantname { get; set; }
        public TextView participantcompanyname { get; set; }
        public TextView participantTitle { get; set; }
        public TextView participantScore { get; set; }
        public TextView participantRank { get; set; }
        public LinearLayout participantRankLinearLayout { get; set; }
        public TextView initialsView { get; set; }
    }
}
