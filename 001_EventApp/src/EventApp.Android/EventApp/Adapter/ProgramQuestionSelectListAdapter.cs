/*
 * Lists the questions of one program. Each row shows the question title, a FontAwesome glyph
 * chosen by question type, and a check glyph when a stored response exists. Every GetView call
 * inflates a new ProgramQuestionListRow. It then queries the local database by program id and
 * question id to find a response. GetItem returns null and GetItemId returns 0 for every row, so
 * only the position identifies a row.
 */
namespace EventApp.Adapter
{
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EventApp.Core.Model;

#endregion

    internal class ProgramQuestionListAdapter : BaseAdapter
    {
        #region Private variables

        /// <summary>
        /// May be null, in which case Count reports zero rows.
        /// </summary>
        List<ProgramQuestion> mProgramQuestions;
        Context ctx;
        TextView mTxtTitle;
        TextView mImgIcon;
        TextView mTxtPrgmQuestioncheck;
        /// <summary>
        /// The program whose stored responses are checked for each row.
        /// </summary>
        int ProgramId;

        #endregion

        #region ProgramQuestionListAdapter Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EventApp.Adapter.ProgramQuestionListAdapter"/> class.
        /// </summary>
        /// <param name="ctx">Context.</param>
        /// <param name="programQuestions">Program questions.</param>
        /// <param name="ProgramId">Program identifier.</param>
        public ProgramQuestionListAdapter(Context ctx, List<ProgramQuestion> programQuestions, int ProgramId)
        {
            this.ctx = ctx;
            mProgramQuestions = programQuestions;
            this.ProgramId = ProgramId;
        }

        #endregion

        public override int Count
        {
            get
            {
                if (mProgramQuestions == null)
                {
                    return 0;
                }
                return mProgramQuestions.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is not reused, so every call starts from the layout's default state.
            View mView = ((LayoutInflater)ctx.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ProgramQuestionListRow, null, false);
            mTxtTitle = mView.FindViewById<TextView>(Resource.Id.txtelement_name_two);
            mImgIcon = mView.FindViewById<TextView>(Resource.Id.programquestion_icon);
            mTxtPrgmQuestioncheck = mView.FindViewById<TextView>(Resource.Id.ProgramQuestioncheck);
            mTxtTitle.Visibility = ViewStates.Visible;
            mTxtTitle.Text = mProgramQuestions.ElementAt(position).QuestionTitle;
            mTxtTitle.SetTypeface(FontFactory.GetFontBold(ctx), TypefaceStyle.Normal);
            // ChoiceAction questions get one glyph and all other types get another. Both are drawn
            // in black at 30 dp.
            if (mProgramQuestions.ElementAt(position).Type == ProgramQuestionType.ChoiceAction)
            {
                mImgIcon.Text = "\uF080";
                mImgIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mImgIcon.SetTextColor(Color.Black);
                mImgIcon.SetTextSize(Android.Util.ComplexUnitType.Dip, 30);


            }
            else
            {
                mImgIcon.Text = "\uF0E6";
                mImgIcon.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mImgIcon.SetTextColor(Color.Black);
                mImgIcon.SetTextSize(Android.Util.ComplexUnitType.Dip, 30);


            }
            // Each row runs one database lookup. The check glyph is set only when a response is
            // found; otherwise the freshly inflated row keeps the layout's default text.
            if (SQLClient.getInstance().GetProgramQuestionResponse(ProgramId, mProgramQuestions.ElementAt(position).Id) != null)
            {
                mTxtPrgmQuestioncheck.Text = "\uF058";
                mTxtPrgmQuestioncheck.SetTypeface(FontFactory.GetFontAwesome(ctx), TypefaceStyle.Normal);
                mTxtPrgmQuestioncheck.TextSize = 16f;
                mTxtPrgmQuestioncheck.SetTextColor(Color.Black);
            }
          
            return mView;

        }


    }
}
