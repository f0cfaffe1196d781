/*
 * Renders rows of a selectable option list, where each DialogOptionBaseClass item says whether it
 * belongs to a single-choice or a multi-choice dialog and whether it is selected. For each
 * position the adapter shows the matching container and draws the selected or unselected marker.
 * It also sets an accessibility description made of state text plus the option title. Selection
 * lives on the items themselves as the strings "true" and "false", and GetView writes "false" back
 * into any item whose value is not "true".
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EventApp
{
	public class DialogOptionBaseClass
	{
		public int Id { get; set; }
		public string OptionTitle { get; set; }
		public string DialogueType { get; set; }
		/// <summary>
		/// Compared against the literal "true"; any other value, null included, counts as
		/// unselected.
		/// </summary>
		public string Selected { get; set; }
		public int NotificationItemGivenRank { get; set; }
		public int NotificationItemInitialRank { get; set; }
	}
	public class DialogOptionListAdapter : BaseAdapter<DialogOptionBaseClass>
	{
		List<DialogOptionBaseClass> items;
		Activity context;
		/// <summary>
		/// The two-argument constructor leaves this false, so IsEnabled then reports every row as
		/// disabled and a ListView delivers no item clicks for them.
		/// </summary>
		private bool isEnabled;
		public DialogOptionListAdapter(Activity context, List<DialogOptionBaseClass> items) : base()
		{
			this.context = context;
			this.items = items;
		}

		public DialogOptionListAdapter(Activity context, List<DialogOptionBaseClass> items, bool isEnabled) : base()
		{
			this.context = context;
			this.items = items;
			this.isEnabled = isEnabled;
		}

		public override bool IsEnabled(int position)
		{
			return isEnabled;
		}

		public override long GetItemId(int position)
		{
			// The row position doubles as its id, so an item's id changes if the list is
			// reordered.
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

			View view = convertView;
			try
			{

				DialogOptionBaseClass item = items[position];
				// Reuses a recycled row when one is offered. Inflating with a null parent means
				// the layout's root layout parameters are not applied at this point.
				if (view == null) view = context.LayoutInflater.Inflate(Resource.Layout.DialogOptionListLayout, null);

				var ContainerOne = view.FindViewById<RelativeLayout>(Resource.Id.viewBorrowerLayoutHeight);
				var ContainerMulti = view.FindViewById<RelativeLayout>(Resource.Id.viewMultiAnswerLayoutHeight);
				var TickImageFirst = view.FindViewById<ImageView>(Resource.Id.imgtick);
				var Txtelement = view.FindViewById<TextView>(Resource.Id.txtCheck);
				var NoneBlueTick = view.FindViewById<TextView>(Resource.Id.txtNoneBlueTick);
 
				Txtelement.SetTypeface(FontFactory.GetFontRegular(context), TypefaceStyle.Normal);
				Txtelement.Text = item.OptionTitle;



				TextView PutBlueTickOne = view.FindViewById<TextView>(Resource.Id.imgtickOne);
				TextView chkImgvwFirst = view.FindViewById<TextView>(Resource.Id.chkImgvwFirst);
				NoneBlueTick.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
				NoneBlueTick.Text = "\uf10c";
				chkImgvwFirst.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);
				PutBlueTickOne.SetTypeface(FontFactory.GetFontAwesome(context), TypefaceStyle.Normal);


				Txtelement.SetTextColor(Android.Graphics.Color.ParseColor("#5d5d5d"));
				chkImgvwFirst.SetTextColor(Android.Graphics.Color.White);
				PutBlueTickOne.SetTextColor(Android.Graphics.Color.ParseColor("#858585"));

				string contentDescription = string.Empty;
				// Only "Single" and "Multi" are handled. Any other type leaves both containers as
				// they were and sets no state text, so the description becomes a space followed by
				// the title.
				if (item.DialogueType == "Single")
				{
					ContainerOne.Visibility = ViewStates.Visible;
					ContainerMulti.Visibility = ViewStates.Gone;
					if (item.Selected == "true")
					{
						contentDescription = context.Resources.GetString(Resource.String.selectedImageButton);
						PutBlueTickOne.Text = "\uf111";
					}
					else
					{
						contentDescription = context.Resources.GetString(Resource.String.unSelectedImageButton);
						PutBlueTickOne.Text = string.Empty;
						item.Selected = "false";
					}
				}
				else if (item.DialogueType == "Multi")
				{
					ContainerOne.Visibility = ViewStates.Gone;
					ContainerMulti.Visibility = ViewStates.Visible;
					// LineCount is only known after layout, so the check is posted to run once the
					// text has been measured. A title wrapping to three lines gets 15 pixels of
					// top padding.
					Txtelement.Post(() =>
					{
						
						if (Txtelement.LineCount > 2)
						{
							Txtelement.SetPadding(0, 15, 0, 0);
						}
						
					});
					if (item.Selected == "true")
					{
						contentDescription = context.Resources.GetString(Resource.String.selectedImageButton);
						chkImgvwFirst.Text = "\uf00c";
						TickImageFirst.Alpha = 1f;
						TickImageFirst.SetBackgroundColor(Android.Graphics.Color.ParseColor("#858585"));
						TickImageFirst.SetImageResource(Resource.Mipmap.tick_circle_green);
					}
					else
					{
						contentDescription = context.Resources.GetString(Resource.String.unSelectedImageButton);
						TickImageFirst.Alpha = 0.3f;
						TickImageFirst.SetBackgroundColor(Android.Graphics.Color.Transparent);
						TickImageFirst.SetImageResource(Resource.Mipmap.round_ouline);
						chkImgvwFirst.Text = string.Empty;
						item.Selected = "false";

					}
				}


				// Example: a selected option titled "Yes" is announced as the selectedImageButton
				// string, a space, then "Yes".
				view.ContentDescription = contentDescription + " " + item.OptionTitle;

			}
			catch (Exception ex)
			{

			}

			return view;
			
		}

	}
}
