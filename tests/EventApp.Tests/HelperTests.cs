using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;
using EventApp.Core.HelperClasses;
using EventApp.HelperClasses;
using EventApp.Models;
using Xunit;

namespace EventApp.Tests
{
    // The rules of the app's own helpers that its jobs rest on.
    public class HelperTests
    {
        // Each app of the launcher keeps its own session and event; removing an app forgets its values only.
        [Fact]
        public void SecureStorageKeepsValuesPerAppAndDeletesOneAppsValues()
        {
            // the device's application context, without starting the app (whose start the other tests don't want)
            DeviceHost.DataFolder = Path.Combine(Path.GetTempPath(), "eventapp-helpers-" + Guid.NewGuid().ToString("N"));
            if (DeviceHost.Application == null)
                typeof(DeviceHost).GetProperty(nameof(DeviceHost.Application)).SetValue(null, new Android.App.Application());
            var storage = AndroidSecureStorage.GetInstance();

            storage.SetString(AndroidSecureStorage.GetFormattedAppString(1, AndroidSecureStorage.AuthToken), "token-of-app-1").Wait();
            storage.SetString(AndroidSecureStorage.GetFormattedAppString(11, AndroidSecureStorage.AuthToken), "token-of-app-11").Wait();
            storage.SetString(AndroidSecureStorage.GetFormattedEventString(1, 10, AndroidSecureStorage.CurrentPointsCount), "3").Wait();

            Assert.Equal("token-of-app-1", storage.GetString(AndroidSecureStorage.GetFormattedAppString(1, AndroidSecureStorage.AuthToken)).Result);
            Assert.Null(storage.GetString(AndroidSecureStorage.GetFormattedAppString(2, AndroidSecureStorage.AuthToken)).Result);

            storage.DeleteAllPreferencesForApp(1, "10");

            Assert.Null(storage.GetString(AndroidSecureStorage.GetFormattedAppString(1, AndroidSecureStorage.AuthToken)).Result);
            Assert.Null(storage.GetString(AndroidSecureStorage.GetFormattedEventString(1, 10, AndroidSecureStorage.CurrentPointsCount)).Result);
            Assert.Equal("token-of-app-11", storage.GetString(AndroidSecureStorage.GetFormattedAppString(11, AndroidSecureStorage.AuthToken)).Result);
        }

        // A survey's questions are shown in the order of their IndentityId, whatever order they were stored in.
        [Fact]
        public void SurveyWalksItsQuestionsInTheirOrder()
        {
            SurveyUtility.surveyList = new List<Dialogue>
            {
                new Dialogue { NotificationId = 30, IndentityId = 2 },
                new Dialogue { NotificationId = 10, IndentityId = 0 },
                new Dialogue { NotificationId = 20, IndentityId = 1 },
            };

            Assert.Equal(10, SurveyUtility.GetNextIdentityDialog(-1).NotificationId);
            Assert.Equal(30, SurveyUtility.GetNextIdentityDialog(1).NotificationId);
            Assert.Null(SurveyUtility.GetNextIdentityDialog(2));
            Assert.Equal(20, SurveyUtility.GetPreviousIdentityDIalog(2).NotificationId);
            Assert.Null(SurveyUtility.GetPreviousIdentityDIalog(0));
        }

        // Descriptions link their e-mail addresses and phone numbers, and leave the links they have alone.
        [Fact]
        public void DescriptionsLinkEmailsAndPhonesButNotTheirLinks()
        {
            string marked = Utils.MarkPhoneAndEmails("Ask info@event.example or call +372 5555 1234 on 2024-06-01, see <a href=\"https://event.example/42\">the site</a>");

            Assert.Contains("<a href=\"mailto:info@event.example\">info@event.example</a>", marked);
            Assert.Contains("<a href=\"tel:+37255551234\">+372 5555 1234</a>", marked);
            Assert.Contains("on 2024-06-01,", marked);
            Assert.Contains("<a href=\"https://event.example/42\">the site</a>", marked);
        }

        // Programs are stored at the event's wall-clock time and shown at the device's own time when asked.
        [Fact]
        public void ProgramTimeInTheEventsZoneIsShownInTheDevicesZone()
        {
            var eventTime = new DateTime(2024, 6, 1, 10, 0, 0);
            DateTime utc = eventTime.AddHours(4);

            Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local), TimeZoneHelper.GetLocalDateTime(eventTime, "America/New_York"));
            Assert.Equal(eventTime, TimeZoneHelper.GetEventTimeZoneDateTime(TimeZoneHelper.GetLocalDateTime(eventTime, "America/New_York"), "", "America/New_York"));
            Assert.Equal(eventTime, TimeZoneHelper.GetLocalDateTime(eventTime, ""));
        }
    }
}
