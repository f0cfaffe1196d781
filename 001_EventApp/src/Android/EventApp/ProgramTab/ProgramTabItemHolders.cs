using Android.Widget;

namespace EventApp
{
    // The views of a row of the program tabs (a day's header, or a program or track line).
    public class ProgramTabMyProgramItemHolder : Java.Lang.Object
    {
        public LinearLayout HeaderMainLL { get; set; }
        public LinearLayout SubMainLL { get; set; }
        public LinearLayout trackLayout { get; set; }
        public ImageView Listimageview { get; set; }
        public TextView txtFavIcon { get; set; }
        public TextView ClickStatus { get; set; }
        public TextView headertxtvw { get; set; }
        public TextView tracktext { get; set; }
        public TextView ListHeaderTxt { get; set; }
        public TextView listdate { get; set; }
        public TextView durationtxt { get; set; }
        public LinearLayout LinMainItemLayout { get; set; }
        public TextView lblProgramIcon { get; set; }
    }
}
