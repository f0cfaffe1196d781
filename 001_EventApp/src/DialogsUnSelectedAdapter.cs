/*
 * Binds a list of DialogOptionBaseClass options to dialog rows, inflating the
 * DialogSelectedGroup_Adapter layout when no recycled row is passed in. The item's DialogueType
 * string picks a single-choice or a multi-choice look. Its Selected string then picks selected or
 * unselected styling within that look. While drawing an unselected item, GetView rewrites its
 * Selected field to "false". Each row also gets an accessibility description made of a localized
 * selected or not-selected word plus the option title.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RenleDex.Forms;

namespace EventApp
{
    public class DialogsUnSelectedAdapter : BaseAdapter<DialogOptionBaseClass>
    {
        /// <summary>
        /// This is the caller's list itself, not a copy, so Count and the indexer read its current
        /// contents.
        /// </summary>
        readonly List<DialogOptionBaseClass> items;
        readonly Activity context;
        /// <summary>
        /// IsEnabled returns this value for every position. The two-argument constructor leaves it
        /// at false, so every row then reports as not enabled.
        /// </summary>
        readonly bool isEnabled;
        /// <summary>
        /// This field is shared across GetView calls and is overwritten with the current row's
        /// background container each time. It is only used within that one call.
        /// </summary>
        LinearLayout mLinBg;

        public DialogsUnSelectedAdapter(Activity context, List<DialogOptionBaseClass> items)
        {
            this.context = context;
            this.items = items;
        }

        public DialogsUnSelectedAdapter(Activity context, List<DialogOptionBaseClass> items, bool isEnabled)
        {
            this.context = context;
            this.items = items;
            this.isEnabled = isEnabled;
        }

        public override bool IsEnabled(int position)
        {
            return isEnabled;
        }

        /// <summary>
        /// The position doubles as the id, so ids follow list order rather than item identity.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override DialogOptionBaseClass this[int index]
        {
            get { return items[index]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row arrives as convertView and keeps any property not set again below.
            // That is why both the selected and unselected branches set the check text and the
            // background.
            View view = convertView;
            try
            {
                DialogOptionBaseClass itemmodel = items[position];
                view = view ?? context.LayoutInflater.Inflate(Resource.Layout.DialogSelectedGroup_Adapter, null);
                TextView txtViewGroup;
                TextView txtViewCheck, txtViewUnCheck;
                TextView txtCheckText;

                RelativeLayout relColor = view.FindViewById<RelativeLayout>(Resource.Id.rel_color);
                RelativeLayout rel_groupImage = view.FindViewById<RelativeLayout>(Resource.Id.rel_groupImage);
                ImageView imgGroupPhoto = view.FindViewById<ImageView>(Resource.Id.imgGroupPhoto);
                txtCheckText = view.FindViewById<TextView>(Resource.Id.txtGroupName);

                txtViewUnCheck = view.FindViewById<TextView>(Resource.Id.txtGroupImageIcon);
                mLinBg = view.FindViewById<LinearLayout>(Resource.Id.LinBg);
                txtCheckText.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
                txtCheckText.Text = itemmodel.OptionTitle;
                txtViewGroup = view.FindViewById<TextView>(Resource.Id.txtDialogSingleCheckMark);
                txtViewCheck = view.FindViewById<TextView>(Resource.Id.txtMultipleCheckbox);
                txtViewUnCheck.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                // The unchecked view and both check views use the FontAwesome typeface, so their
                // Text values are icon code points rather than readable words.
                txtViewUnCheck.Text = "\uF10C";
                txtViewGroup.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                txtViewCheck.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
                txtCheckText.SetTextColor(Color.ParseColor("#5d5d5d"));
                txtViewGroup.SetTextColor(Color.White);
                txtViewCheck.SetTextColor(Color.ParseColor("#858585"));
                string noteMessage = string.Empty;
                // Only the exact strings "Single" and "Multi" are handled. Any other type leaves
                // visibility untouched and noteMessage empty, giving a description such as "
                // Lunch".
                if (itemmodel.DialogueType == "Single")
                {
                    rel_groupImage.Visibility = ViewStates.Visible;
                    relColor.Visibility = ViewStates.Gone;
                    // Selected is a string, and only the exact value "true" counts as selected.
                    // Anything else, including null, falls to the else branch.
                    if (itemmodel.Selected == "true")
                    {
                        noteMessage = context.Resources.GetString(Resource.String.selected);
                        txtViewCheck.Text = "\uF111";
                        txtViewCheck.Alpha = 0.7f;
                        mLinBg.SetBackgroundResource(Resource.Drawable.bg_dialogselected_coborder);
                    }
                    else
                    {
                        noteMessage = context.Resources.GetString(Resource.String.notselected);
                        txtViewCheck.Text = string.Empty;
                        // Any value other than "true", such as null or "False", is normalized to
                        // "false" on the list's own item while it is drawn.
                        itemmodel.Selected = "false";
                        mLinBg.SetBackgroundResource(Resource.Drawable.leftmenunotselected);
                        txtCheckText.SetTextColor(Color.ParseColor("#858585"));
                        txtCheckText.Alpha = 0.7f;
                    }
                }
                else if (itemmodel.DialogueType == "Multi")
                {
                    rel_groupImage.Visibility = ViewStates.Gone;
                    relColor.Visibility = ViewStates.Visible;
                    // LineCount is only known after the TextView is laid out, so this check is
                    // posted to run later. Text that wraps to 3 or more lines gets 15 px of top
                    // padding.
                    txtCheckText.Post(() =>
                    {
                        if (txtCheckText.LineCount > 2)
                        {
                            txtCheckText.SetPadding(0, 15, 0, 0);
                        }
                    });

                    if (itemmodel.Selected == "true")
                    {
                        noteMessage = context.Resources.GetString(Resource.String.selected);
                        txtViewGroup.Text = "\uF00C";
                        imgGroupPhoto.Alpha = 0.7f;
                        imgGroupPhoto.SetBackgroundColor(Color.ParseColor("#858585"));
                        imgGroupPhoto.SetImageResource(Resource.Drawable.launchicon);
                        mLinBg.SetBackgroundResource(Resource.Drawable.bg_dialogselected_coborder);
                    }
                    else
                    {
                        noteMessage = context.Resources.GetString(Resource.String.notselected);
                        imgGroupPhoto.Alpha = 0.3f;
                        imgGroupPhoto.SetBackgroundColor(Color.Transparent);
                        imgGroupPhoto.SetImageResource(Resource.Drawable.launchicon2);
                        txtViewGroup.Text = string.Empty;
                        itemmodel.Selected = "false";
                        mLinBg.SetBackgroundResource(Resource.Drawable.leftmenunotselected);
                        txtCheckText.SetTextColor(Color.ParseColor("#858585"));
                        txtCheckText.Alpha = 0.7f;
                    }
                }
                // For example, a selected item titled Lunch gets the localized selected string, a
                // space, then Lunch.
                view.ContentDescription = noteMessage + " " + itemmodel.OptionTitle;

            }
            catch (Exception)
            {
                throw;
            }
            return view;
        }
    }
}
