/*
 * Feeds a RecyclerView for a ranking dialogue. Position 0 is a header with the dialogue's
 * thumbnail and expandable description, and every later position is one option row. ItemCount,
 * GetItemViewType and OnBindViewHolder share an offset of one: the option at list index i sits at
 * position i + 1 and is numbered i + 1. OnCreateViewHolder builds either a HeaderViewHolder,
 * wiring its clicks, expand listener and content through InitHeaderBinding, or a plain
 * MyViewHolder. Binding writes each row's rank back into its NotificationOptions, so the order of
 * the shared tableItems list is what the stored ranks record.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using EventApp.HelperClasses;
using EventApp.Models;
using FFImageLoading;
using FFImageLoading.Transformations;
using Square.Picasso;
# pragma warning disable 1591
namespace EventApp.Adapter
{
    public class DialogRankingListAdapter : RecyclerView.Adapter
    {
        AppCompatActivity ctx;
        /// <summary>
        /// The list object the caller passed in. Binding writes ranks into its items, and an
        /// option's index plus one is both its row position and its rank.
        /// </summary>
        List<NotificationOptions> tableItems;
        bool enableAnswers;
        /// <summary>
        /// Supplies the thumbnail, image URL and description for the header. It is read when the
        /// header is created and again inside its click handlers.
        /// </summary>
        public Dialogue DialoguelistItems;

        private DialogRankingActionFragment frag;
        /// <summary>
        /// View type ids that GetItemViewType returns and that OnCreateViewHolder and
        /// OnBindViewHolder test.
        /// </summary>
        public static int DIALOG_HEADER = 0;
        public static int DIALOG_VIEW = 1;
        /// <summary>
        /// Stays false when the six-argument constructor is used, so rows built that way always get
        /// the plain border.
        /// </summary>
        bool isRespondOnlyOnce;
        bool isAnswered;
        public DialogRankingListAdapter(DialogRankingActionFragment frag, AppCompatActivity ctx, List<NotificationOptions> tableItems, bool enableAnswers, Dialogue DialoglistItems, bool isAnswered)
        {
            this.ctx = ctx;
            this.tableItems = tableItems;
            this.enableAnswers = enableAnswers;
            this.DialoguelistItems = DialoglistItems;
            this.frag = frag;
            this.isAnswered = isAnswered;
        }
        public DialogRankingListAdapter(DialogRankingActionFragment frag, AppCompatActivity ctx, List<NotificationOptions> tableItems, bool enableAnswers, Dialogue DialoglistItems, bool isRespondOnlyOnce, bool isAnswered)
        {
            this.ctx = ctx;
            this.tableItems = tableItems;
            this.enableAnswers = enableAnswers;
            this.DialoguelistItems = DialoglistItems;
            this.frag = frag;
            this.isRespondOnlyOnce = isRespondOnlyOnce;
            this.isAnswered = isAnswered;
        }
        /// <summary>
        /// Adds one slot for the header when there is at least one option; an empty list shows
        /// nothing, not even the header. For example, three options give a count of four.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (tableItems.Count != 0)
                    return tableItems.Count + 1;
                return 0;
            }
        }

        /// <summary>
        /// Header holders only get their icon glyph and response label refreshed here, because the
        /// rest of the header is filled once in OnCreateViewHolder. Option rows are filled from
        /// tableItems at position minus one.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder.ItemViewType == DIALOG_HEADER)
            {
                HeaderViewHolder vh = (HeaderViewHolder)holder;
                // The icon text is a glyph from the FontAwesome typeface, so the typeface must be
                // set for it to render.
                vh.txtThumbIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                vh.txtThumbIcon.Text = "\uf002";
                vh.txtThumbIcon.SetTextColor(Color.Black);
                // The response label is shown only when the dialogue is answered. setIsAnswered
                // changes this flag, and the change appears when the header is bound again.
                if (isAnswered)
                {
                    vh.myresponseTextView.Visibility = ViewStates.Visible;
                    vh.myresponseTextView.SetTextColor(Android.Graphics.Color.ParseColor("#858585"));
                }
                else
                {
                    vh.myresponseTextView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                // Position p shows tableItems[p - 1]. Position 0 never reaches this branch because
                // GetItemViewType gives it the header type.
                MyViewHolder vh2 = holder as MyViewHolder;

                // A new filled, stroked rectangle is built on each bind and used as the rank badge
                // background.
                GradientDrawable shape = new GradientDrawable();
                shape.SetShape(ShapeType.Rectangle);
                shape.SetColor(Android.Graphics.Color.ParseColor("#efefef"));
                shape.SetStroke(2, Android.Graphics.Color.ParseColor("#e6e6e6"));

                vh2.textTitleView.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                vh2.textTitleView.Text = tableItems[position - 1].Text;
                vh2.textTitleView.SetTextColor(Color.ParseColor("#646464"));
                vh2.textRankView.SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
                // The rank is written into the model from the position, so position 1 gets rank 1.
                // If tableItems is reordered and the rows are bound again, the options are
                // renumbered, which is how the list order becomes the stored ranking.
                tableItems[position - 1].NotificationItemGivenRank = position;
                vh2.textRankView.Text = Convert.ToString(tableItems[position - 1].NotificationItemGivenRank);
                vh2.textRankView.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                vh2.textRankView.SetTextColor(Color.Black);
                vh2.textRankView.SetBackgroundDrawable(shape);

                // Glyph from the FontAwesome Five typeface, shown as the row's handle.
                vh2.txtSwap.Text = "\uf0c9";
                vh2.txtSwap.SetTypeface(FontFactory.GetFontAwesomeFive(ctx), TypefaceStyle.Normal);
                vh2.txtSwap.SetTextColor(Color.ParseColor("#bebebe"));

                // The answered-style border is used only when responses are limited to one and
                // answering is turned off.
                if (isRespondOnlyOnce == true && enableAnswers == false)
                {
                    vh2.linearitemcell.SetBackgroundResource(Resource.Drawable.border_black_cell_answered);
                }
                else
                {
                    vh2.linearitemcell.SetBackgroundResource(Resource.Drawable.border_black_cell);
                }
            }
        }


        /// <summary>
        /// Updates the flag behind the header's response label. Position 0 must be bound again for
        /// the change to show.
        /// </summary>
        public void setIsAnswered(bool isanswered)
        {
            isAnswered = isanswered;
        }

        public class MyViewHolder : RecyclerView.ViewHolder
        {
            public TextView textTitleView { get; set; }
            public TextView textRankView { get; set; }
            public TextView txtSwap { get; set; }
            public LinearLayout linearitemcell { get; set; }

            public MyViewHolder(View itemView) : base(itemView)
            {
                textTitleView = itemView.FindViewById<TextView>(Resource.Id.textTitle);
                textRankView = itemView.FindViewById<TextView>(Resource.Id.textRank);
                txtSwap = itemView.FindViewById<TextView>(Resource.Id.txtSwap);
                linearitemcell = itemView.FindViewById<LinearLayout>(Resource.Id.linear_itemcell);

            }
        }

        /// <summary>
        /// Header holder. It also listens to the expandable description so it can restyle the text
        /// when it opens or closes.
        /// </summary>
        public class HeaderViewHolder : RecyclerView.ViewHolder, Com.MS.Square.Android.Expandabletextview.ExpandableTextView.IOnExpandStateChangeListener
        {
            /// <summary>
            /// Last expand state reported to OnExpandStateChanged.
            /// </summary>
            public bool isTextExpanded = false;
            public TextView txtThumbIcon { get; set; }
            public Com.MS.Square.Android.Expandabletextview.ExpandableTextView txtDescription { get; set; }
            public ImageButton imageButton { get; set; }
            public ImageView imgThumbUrl { get; set; }

            public TextView mTxtDes { get; set; }
            public ImageButton mImgExpColp;
            public TextView myresponseTextView { get; set; }
            /// <summary>
            /// Used only to read string resources for the toggle button's content description.
            /// </summary>
            private Context context;

            public HeaderViewHolder(View itemView, Context context) : base(itemView)
            {
                txtThumbIcon = itemView.FindViewById<TextView>(Resource.Id.txtThumbIcon);
                txtDescription = itemView.FindViewById<Com.MS.Square.Android.Expandabletextview.ExpandableTextView>(Resource.Id.expTxtViewUsageForAll);
                imgThumbUrl = itemView.FindViewById<ImageView>(Resource.Id.imgThumbUrl);
                mTxtDes = itemView.FindViewById<TextView>(Resource.Id.expandable_text);
                myresponseTextView = itemView.FindViewById<TextView>(Resource.Id.myresponse);
                mImgExpColp = itemView.FindViewById<ImageButton>(Resource.Id.imgExpCol);
                this.context = context;
            }

            /// <summary>
            /// When collapsed, the text shows six lines ending in an ellipsis and the toggle gets
            /// the "open" description. When expanded, it shows unlimited lines with no ellipsis and
            /// the toggle gets the "close" description. Expanding also sets the container height to
            /// the text height plus the second child's height, and turns the text black. Any
            /// exception, such as layout parameters that are not RelativeLayout's, is swallowed and
            /// leaves the view as far as it got.
            /// </summary>
            public void OnExpandStateChanged(TextView mTxtDec, bool isExpanded)
            {
                try
                {
                    isTextExpanded = isExpanded;
                    if (!isExpanded)
                    {
                        mImgExpColp.ContentDescription = context.Resources.GetString(Resource.String.bottomSheet_open);
                        mTxtDec.SetMaxLines(6);
                        mTxtDec.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    }
                    else
                    {
                        mImgExpColp.ContentDescription = context.Resources.GetString(Resource.String.bottomSheet_close);
                        mTxtDec.SetMaxLines(int.MaxValue);
                        mTxtDec.Ellipsize = null;
                    }
                    if (isExpanded)
                    {
                        (this.txtDescription.LayoutParameters as Android.Widget.RelativeLayout.LayoutParams).Height = mTxtDec.LayoutParameters.Height + this.txtDescription.GetChildAt(1).LayoutParameters.Height;
                        (this.txtDescription.GetChildAt(0) as EllipsizeTextView).SetTextColor(Android.Graphics.Color.Black);
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Fills the header once from DialoguelistItems: the thumbnail, whether the image and
        /// description are visible, and the flowed description text. A null description becomes an
        /// empty string before line breaks are converted.
        /// </summary>
        private void InitHeaderBinding(HeaderViewHolder vh)
        {
            // Each line break becomes two <br> tags. "\r\n" is replaced before "\n" so a Windows
            // break does not leave a stray "\r"; for example, "a\r\nb" becomes "a<br><br>b".
            var html = (DialoguelistItems.Description ?? string.Empty).Replace("\r\n", "<br><br>").Replace("\n", "<br><br>");
            // A blank line would produce four tags, so they are folded back to two: "a\n\nb"
            // becomes "a<br><br><br><br>b" and then "a<br><br>b".
            html = html.Replace("<br><br><br><br>", "<br><br>");
            (vh.txtDescription.GetChildAt(0) as EllipsizeTextView).SetTypeface(FontFactory.GetFontRegular(ctx), TypefaceStyle.Normal);
            (vh.txtDescription.GetChildAt(0) as EllipsizeTextView).SetTextColor(Android.Graphics.Color.ParseColor("#666666"));

            // Without a thumbnail URL the local drawable is shown. With one, the app's cached
            // Picasso instance loads the URL and uses the same drawable as a placeholder.
            if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
            {
                vh.imgThumbUrl.SetImageResource(Resource.Drawable.locationdetails);
            }
            else
            {
                MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.locationdetails).Into(vh.imgThumbUrl);
            }

            if (!string.IsNullOrEmpty(DialoguelistItems.Description))
            {
                vh.txtDescription.Visibility = ViewStates.Visible;
            }
            else
            {
                vh.txtDescription.Visibility = ViewStates.Gone;
            }
            // With no thumbnail URL, both the image and the icon drawn over it are hidden.
            if (string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
            {
                vh.imgThumbUrl.Visibility = ViewStates.Gone;
                vh.txtThumbIcon.Visibility = ViewStates.Gone;
            }
            else if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl))
            {
                MyApp.picassoWithCache.Load(DialoguelistItems.ThumbnailUrl).Placeholder(Resource.Drawable.locationdetails).Into(vh.imgThumbUrl);
            }
            else
            {
                vh.imgThumbUrl.SetImageResource(Resource.Drawable.locationdetails);
            }

            try
            {
                // When there is both an image and a description, the description is anchored to
                // the right of the image and FlowTextHelper flows it around the image. Otherwise
                // the helper flows it without the image.
                if (!string.IsNullOrEmpty(DialoguelistItems.ThumbnailUrl) && !string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    Display display = ctx.WindowManager.DefaultDisplay;
                    vh.txtDescription.Text = "";
                    (vh.txtDescription.LayoutParameters as Android.Widget.RelativeLayout.LayoutParams).AddRule(Android.Widget.LayoutRules.RightOf, vh.imgThumbUrl.Id);
                    new FlowTextHelper(ctx).tryFlowText(frag, html, vh.imgThumbUrl, vh.txtDescription, display, 12);
                    vh.imgThumbUrl.BringToFront();
                    vh.txtThumbIcon.BringToFront();
                }
                else
                {
                    Display display = ctx.WindowManager.DefaultDisplay;
                    new FlowTextHelper(ctx).tryFlowTextWithoutImage(frag, html, vh.imgThumbUrl, vh.txtDescription, display, 20);
                }

                (vh.txtDescription.GetChildAt(0) as EllipsizeTextView).AutoLinkMask = MatchOptions.All;
                // The icon is raised again after the text is flowed so it stays above the
                // description.
                vh.txtThumbIcon.BringToFront();
                if (!string.IsNullOrEmpty(DialoguelistItems.Description))
                {
                    // The final text comes from the raw Description, not from the converted html
                    // string. An exception anywhere in this block is swallowed.
                    Util.SetTextViewHTML(vh.txtDescription.GetChildAt(0) as EllipsizeTextView, ctx, DialoguelistItems.Description);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Header holders are created and filled completely here, including click handlers and
        /// InitHeaderBinding, because OnBindViewHolder does not refill their content.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == DIALOG_HEADER)
            {
                View view = LayoutInflater.From(ctx).Inflate(Resource.Layout.DialogueEventDetailsHeaderItem, parent, false);
                HeaderViewHolder vh = new HeaderViewHolder(view, ctx);
                // Tapping the icon asks another app to view the thumbnail URL as an image, using
                // this activity's open and close animations.
                vh.txtThumbIcon.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var appUri = Android.Net.Uri.Parse(DialoguelistItems.ThumbnailUrl);
                    intent.SetDataAndType(appUri, "image/*");
                    ctx.StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.activity_open_scale, Resource.Animation.activity_close_translate);

                };
                // Tapping the image opens ImageUrl, not ThumbnailUrl.
                vh.imgThumbUrl.Click += delegate
                {
                    Intent intent = new Intent(Intent.ActionView);
                    var appUri = Android.Net.Uri.Parse(DialoguelistItems.ImageUrl);
                    intent.SetDataAndType(appUri, "image/*");
                    ctx.StartActivity(intent);
                    ctx.OverridePendingTransition(Resource.Animation.activity_open_scale, Resource.Animation.activity_close_translate);

                };
                // The holder is its own listener, so expand and collapse events go to its
                // OnExpandStateChanged.
                vh.txtDescription.SetOnExpandStateChangeListener(vh);
                // Posted so it runs after layout, when LineCount is known. A description longer
                // than six lines starts collapsed to six lines with an ellipsis, matching the
                // collapsed state in OnExpandStateChanged.
                vh.txtDescription.Post(() =>
                {
                    var txtDesc = (vh.txtDescription.GetChildAt(0) as EllipsizeTextView);
                    if (txtDesc.LineCount > 6)
                    {
                        txtDesc.SetMaxLines(6);
                        txtDesc.Ellipsize = Android.Text.TextUtils.TruncateAt.End;
                    }
                });
                InitHeaderBinding(vh);
                return vh;
            }
            else
            {
                // Option rows get their content only in OnBindViewHolder.
                View view = LayoutInflater.From(ctx).Inflate(Resource.Layout.ranktable_cell, parent, false);

                MyViewHolder viewHolder = new MyViewHolder(view);

                return viewHolder;
            }
        }

        /// <summary>
        /// Position 0 is the header and every other position is an option row, matching the offset
        /// used in ItemCount and OnBindViewHolder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return DIALOG_HEADER;
            else
                return DIALOG_VIEW;
                
        }
    }
}
