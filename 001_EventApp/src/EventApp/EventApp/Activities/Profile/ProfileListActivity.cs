using System;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;

namespace EventApp
{
    // The participant's own profile: the fields of the participant information, edited and saved to the event
    // platform (Participant/UpdateMyParticipantInfo), then read back into the device's database.
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProfileListActivity : Activity
    {
        private EditText txtFirstName, txtLastName, txtCompany, txtTitle, txtEmail, txtPhone;
        private ParticipantInfo participantInfo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            CustomAndHudDialog.Shared.Dismiss();

            var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
            var header = new TextView(this) { Text = Resources.GetString(Resource.String.lbl_profile_title) };
            header.SetTypeface(FontFactory.GetFontBold(this), TypefaceStyle.Normal);
            header.SetTextColor(Color.ParseColor(Utils.topNavForegroundColor));
            header.SetBackgroundColor(Color.ParseColor(Utils.topNavBackgroundColor));
            layout.AddView(header);

            participantInfo = SQLClient.getInstance().GetParticipantInformation() ?? new ParticipantInfo();
            txtFirstName = AddField(layout, Resource.String.profile_first_name, participantInfo.FirstName);
            txtLastName = AddField(layout, Resource.String.profile_last_name, participantInfo.LastName);
            txtCompany = AddField(layout, Resource.String.profile_company, participantInfo.Company);
            txtTitle = AddField(layout, Resource.String.profile_job_title, participantInfo.Title);
            txtEmail = AddField(layout, Resource.String.lblemail, participantInfo.Email);
            txtPhone = AddField(layout, Resource.String.lblphone, participantInfo.Phone);

            var btnSave = new Button(this) { Text = Resources.GetString(Resource.String.Save) };
            btnSave.Click += async (sender, e) => await Save();
            layout.AddView(btnSave);

            SetContentView(layout);
        }

        private EditText AddField(LinearLayout layout, int hintId, string value)
        {
            var field = new EditText(this) { Hint = Resources.GetString(hintId), Text = value ?? string.Empty };
            field.SetTypeface(FontFactory.GetFontRegular(this), TypefaceStyle.Normal);
            layout.AddView(field);
            return field;
        }

        private async Task Save()
        {
            if (string.IsNullOrWhiteSpace(txtFirstName.Text))
            {
                txtFirstName.Error = Resources.GetString(Resource.String.field_validation_first_name);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtLastName.Text))
            {
                txtLastName.Error = Resources.GetString(Resource.String.field_validation_last_name);
                return;
            }
            if (!string.IsNullOrWhiteSpace(txtEmail.Text) && !Utils.IsEmail(txtEmail.Text))
            {
                txtEmail.Error = Resources.GetString(Resource.String.field_validation_email);
                return;
            }

            CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.progressTitleString));
            int appId = await AndroidSecureStorage.GetInstance().GetCurrentAppId();
            string authToken = await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.AuthToken));
            int eventId = Convert.ToInt32(await AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, AndroidSecureStorage.GlobalEventId)));

            string result = await APIClient.getInstance().UpdateParticipantInfo(authToken, null, string.Empty, participantInfo.participantId, appId,
                txtCompany.Text, txtLastName.Text, txtFirstName.Text, txtPhone.Text, txtEmail.Text,
                participantInfo.TwitterHandle ?? string.Empty, participantInfo.FacebookProfileId ?? string.Empty, participantInfo.LinkedInPublicProfileUrl ?? string.Empty,
                participantInfo.Notes ?? string.Empty, new string[0], txtTitle.Text, participantInfo.Instagram ?? string.Empty, participantInfo.Website ?? string.Empty,
                participantInfo.LinkedInToken ?? string.Empty, participantInfo.LinkedInId ?? string.Empty);
            if (result == Constants.ResponseStatusTypes.Success)
                await APIClient.getInstance().GetParticipantInfo(authToken, eventId);

            RunOnUiThread(() =>
            {
                CustomAndHudDialog.Shared.Dismiss();
                if (result == Constants.ResponseStatusTypes.Success)
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.profile_saved), ToastLength.Short).Show();
                    SetResult(Result.Ok);
                    Finish();
                }
                else
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.no_response_from_server), ToastLength.Short).Show();
                }
            });
        }
    }
}
