/*
 * Feeds a RecyclerView in which each NotificationOptions item is one row with a SeekBar. The
 * SeekBar picks a value from a scale given by listScaleStatementDimensions, whose first and last
 * entries supply the range ends. OnBindViewHolder turns the stored GivenScaleValue into seekbar
 * progress. Each row's MyViewHolder listens to its own SeekBar and writes the chosen value back
 * into the shared options list, using the seekbar's Tag as the row index. OnTouch swallows touches
 * once the dialogue is answered and answering is off, and CustomSeekbarDelegate makes
 * accessibility events carry the displayed value label.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using EventApp.Models;
using FFImageLoading;
using FFImageLoading.Transformations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EventApp.Adapter
{
    /// <summary>
    /// Serves as the touch listener for every row's SeekBar, so it can block dragging when answers
    /// are locked.
    /// </summary>
    public class DialogScalingListAdapter : RecyclerView.Adapter, View.IOnTouchListener
    {
        AppCompatActivity ctx;
        /// <summary>
        /// This same list object is handed to every MyViewHolder, so value changes made there land
        /// in this list.
        /// </summary>
        List<NotificationOptions> listScalingNotificationOptions;
        bool enableAnswers;
        public Dialogue scalingDialogItem;
        bool isRespondOnlyOnce;
        bool isAnswered;
        /// <summary>
        /// Set to the parent's measured height each time a row view is created. Because it is
        /// static, all adapter instances share it.
        /// </summary>
        public static int cellHeight;
        /// <summary>
        /// The seekbar range runs from entry 0's value to the last entry's value, so binding and
        /// the seekbar listeners index into this list and need it to be non-empty.
        /// </summary>
        List<ScaleStatementDimensions> listScaleStatementDimensions;

        public DialogScalingListAdapter(AppCompatActivity ctx, List<NotificationOptions> listScalingNotificationOptions, bool enableAnswers, Dialogue DialoglistItems, bool isAnswered, List<ScaleStatementDimensions> listScaleStatementDimensions)
        {
            this.ctx = ctx;
            this.listScalingNotificationOptions = listScalingNotificationOptions;
            this.enableAnswers = enableAnswers;
            this.scalingDialogItem = DialoglistItems;
            this.isAnswered = isAnswered;
            this.listScaleStatementDimensions = listScaleStatementDimensions;
        }

        /// <summary>
        /// A null list gives no rows. There is no header row in this adapter.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (listScalingNotificationOptions != null)
                    return listScalingNotificationOptions.Count;
                return 0;
            }
        }

        /// <summary>
        /// Maps the scale onto a zero-based seekbar: Max is the maximum minus the minimum, and
        /// progress is the stored value minus the minimum. With values 1 to 5 and a stored 3, Max
        /// is 4 and progress is 2, and the lookup of 1 + 2 finds the entry with value 3.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MyViewHolder vh = holder as MyViewHolder;
            var minval = listScaleStatementDimensions[0].Value;
            var givenValue = listScalingNotificationOptions[position].GivenScaleValue;
            var maxval = listScaleStatementDimensions[listScaleStatementDimensions.Count - 1].Value;
            vh.TxtScalingItemQuestion.Text = listScalingNotificationOptions[position].Text;
            vh.TxtMinScaling.Text = minval.ToString();
            vh.TxtMaxScaling.Text = maxval.ToString();
            vh.TxtStronglyDisagree.Text = listScaleStatementDimensions[0].Label;
            vh.TxtStronglyAgree.Text = listScaleStatementDimensions[listScaleStatementDimensions.Count - 1].Label;
            vh.ScalingSeekBar.Max = maxval - minval;
            // Setting Progress here raises OnProgressChanged with fromUser false, which updates
            // only the label and does not write to the list.
            vh.ScalingSeekBar.Progress = givenValue - minval;
            // Android clamps progress into 0..Max, so a stored value outside the scale snaps to an
            // end. For example, a stored 0 with minimum 1 gives progress 0, finds value 1 and
            // writes 1 back to the option. If no entry equals the minimum plus progress, the label
            // and stored value are left unchanged.
            ScaleStatementDimensions item = listScaleStatementDimensions.Where(x => minval + vh.ScalingSeekBar.Progress == x.Value).ToList().FirstOrDefault();
            if (item != null)
            {
                vh.SeekBarTextView.Text = item.Value.ToString() + (!string.IsNullOrEmpty(item.Label) ? " " + item.Label : string.Empty);
                listScalingNotificationOptions[position].GivenScaleValue = item.Value;
            }
            // The Tag carries the row index that the seekbar listener uses to find which option to
            // update. It is reset on every bind because holders are reused for other rows.
            vh.ScalingSeekBar.Tag = position;
            SetCellBackground(vh);
            SetColorsForScalingItem(vh);
            SetTypefaceForScalingItem(vh);
        }

        /// <summary>
        /// Uses the same condition as OnTouch, so a row looks answered exactly when its seekbar
        /// ignores touch.
        /// </summary>
        private void SetCellBackground(MyViewHolder vh)
        {
            if (isAnswered && enableAnswers == false)
            {
                vh.rootListItem.SetBackgroundResource(Resource.Drawable.border_black_cell_answered);
            }
            else
            {
                vh.rootListItem.SetBackgroundResource(Resource.Drawable.border_black_cell);
            }
        }

        private void SetTypefaceForScalingItem(MyViewHolder vh)
        {
            vh.TxtScalingItemQuestion.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            vh.TxtMinScaling.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            vh.TxtMaxScaling.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            vh.SeekBarTextView.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            vh.TxtStronglyAgree.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            vh.TxtStronglyDisagree.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
        }

        private void SetColorsForScalingItem(MyViewHolder vh)
        {
            vh.TxtScalingItemQuestion.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemQuestionTxt));
            vh.TxtMinScaling.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemLimitationTxt));
            vh.TxtMaxScaling.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemLimitationTxt));
            vh.SeekBarTextView.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemLimitationTxt));
            vh.TxtStronglyAgree.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemLimitationTxt));
            vh.TxtStronglyDisagree.SetTextColor(ctx.Resources.GetColor(Resource.Color.scalingitemLimitationTxt));
        }

        /// <summary>
        /// OnTouch reads this flag on every touch, so the lock changes immediately, while cell
        /// backgrounds change only when rows are bound again.
        /// </summary>
        public void setIsAnswered(bool isanswered)
        {
            isAnswered = isanswered;
        }

        /// <summary>
        /// Row holder that also handles its SeekBar's changes. It holds the adapter's lists so it
        /// can store the chosen value directly.
        /// </summary>
        public class MyViewHolder : RecyclerView.ViewHolder, SeekBar.IOnSeekBarChangeListener
        {
            public TextView TxtScalingItemQuestion { get; set; }
            public TextView TxtMinScaling { get; set; }
            public TextView TxtMaxScaling { get; set; }
            public TextView SeekBarTextView { get; set; }
            public TextView TxtStronglyAgree { get; set; }
            public TextView TxtStronglyDisagree { get; set; }
            public SeekBar ScalingSeekBar { get; set; }
            private List<NotificationOptions> listScalenotification;
            private List<ScaleStatementDimensions> listscaleStatementDimensions;
            public ConstraintLayout rootListItem { get; set; }

            public MyViewHolder(View itemView, List<NotificationOptions> listScalenotification,
                List<ScaleStatementDimensions> listscaleStatementDimensions) : base(itemView)
            {
                ScalingSeekBar = itemView.FindViewById<SeekBar>(Resource.Id.scalingSeekBar);
                SeekBarTextView = itemView.FindViewById<TextView>(Resource.Id.seekbarTxt);
                TxtScalingItemQuestion = itemView.FindViewById<TextView>(Resource.Id.txtScalingItem);
                TxtMinScaling = itemView.FindViewById<TextView>(Resource.Id.txtMinScaling);
                TxtMaxScaling = itemView.FindViewById<TextView>(Resource.Id.txtMaxScaling);
                TxtStronglyAgree = itemView.FindViewById<TextView>(Resource.Id.txtStronglyAgree);
                TxtStronglyDisagree = itemView.FindViewById<TextView>(Resource.Id.txtStronglyDisagree);
                rootListItem = itemView.FindViewById<ConstraintLayout>(Resource.Id.rootconstraintlayoutmain);
                this.listScalenotification = listScalenotification;
                this.listscaleStatementDimensions = listscaleStatementDimensions;
            }

            /// <summary>
            /// Shows the matching entry's value and label while the thumb moves. Only changes made
            /// by the user are stored, so progress set during binding does not write to the list.
            /// </summary>
            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
            {
                var maxVal = listscaleStatementDimensions[listscaleStatementDimensions.Count - 1].Value;
                var minval = listscaleStatementDimensions[0].Value;
                int i = (int)seekBar.Tag;
                ScaleStatementDimensions item = listscaleStatementDimensions.Where(x => minval + seekBar.Progress == x.Value).ToList().FirstOrDefault();
                if (item != null)
                {
                    SeekBarTextView.Text = item.Value.ToString() + (!string.IsNullOrEmpty(item.Label) ? " " + item.Label : string.Empty);
                    if (fromUser)
                        listScalenotification[i].GivenScaleValue = item.Value;
                }
            }

            public void OnStartTrackingTouch(SeekBar seekBar)
            {

            }

            /// <summary>
            /// When the user lets go, the value is stored again and the label text is copied into
            /// the content description, so accessibility services read the same text.
            /// </summary>
            public void OnStopTrackingTouch(SeekBar seekBar)
            {
                var maxVal = listscaleStatementDimensions[listscaleStatementDimensions.Count - 1].Value;
                var minval = listscaleStatementDimensions[0].Value;
                int i = (int)seekBar.Tag;
                ScaleStatementDimensions item = listscaleStatementDimensions.Where(x => minval + seekBar.Progress == x.Value).ToList().FirstOrDefault();
                if (item != null)
                {
                    listScalenotification[i].GivenScaleValue = item.Value;
                    SeekBarTextView.ContentDescription = SeekBarTextView.Text;
                }
            }
        }

        /// <summary>
        /// Each holder is its own change listener, the adapter is the touch listener, and the
        /// accessibility delegate reads the holder's label view.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(ctx).Inflate(Resource.Layout.scalingdialogitem, parent, false);
            MyViewHolder viewHolder = new MyViewHolder(view, listScalingNotificationOptions, listScaleStatementDimensions);
            viewHolder.ScalingSeekBar.SetOnSeekBarChangeListener(viewHolder);
            viewHolder.ScalingSeekBar.SetOnTouchListener(this);
            viewHolder.ScalingSeekBar.SetAccessibilityDelegate(new CustomSeekbarDelegate(viewHolder.SeekBarTextView));
            cellHeight = parent.MeasuredHeight;
            return viewHolder;
        }

        /// <summary>
        /// Returning true consumes the touch, so the SeekBar does not move while the dialogue is
        /// answered and answering is off. Returning false lets the SeekBar handle the touch.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (isAnswered && enableAnswers == false)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Sets each accessibility event's content description to the current text of the row's value
    /// label, which holds the number and, when present, its label.
    /// </summary>
    public class CustomSeekbarDelegate : View.AccessibilityDelegate
    {
        TextView seekBarTextView;
        public CustomSeekbarDelegate(TextView seekBarTextView)
        {
            this.seekBarTextView = seekBarTextView;
        }
        public override void OnInitializeAccessibilityEvent(View host, Android.Views.Accessibility.AccessibilityEvent e)
        {
            e.ContentDescription = seekBarTextView.Text;
        }
    }
}
