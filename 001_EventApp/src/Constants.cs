namespace EventApp
{
    public static class Constants
    {
        // what the API calls answer (the screens compare them with "success", "failed", "retry")
        public static class ResponseStatusTypes
        {
            public const string Success = "success";
            public const string Retry = "retry";
            public const string Failed = "failed";
            public const string Failure = "failure";
            public const string Error = "error";
        }

        // the keys of the per-app values kept in AndroidSecureStorage
        public static class Preferences
        {
            public const string AuthToken = "AuthToken";
            public const string CheckInStatus = "CheckInStatus";
            public const string GlobalEventCode = "GlobalEventCode";
            public const string GlobalEventId = "GlobalEventId";
            public const string LastRefreshMenuTime = "LastRefreshMenuTime";
            public const string PushInstanceId = "PushInstanceId";
        }

        public static class NotificationConstants
        {
            public const string Push = "Push";
        }

        // the names of the fields of the server's JSON answers
        public static class JsonKeys
        {
            public const string BrandOptions = "BrandOptions";
            public const string BrandTypeItemId = "BrandTypeItemId";
            public const string BrandTypeName = "BrandTypeName";
            public const string Company = "Company";
            public const string ContentUrl = "ContentUrl";
            public const string CustomCategoryId = "CustomCategoryId";
            public const string CustomCategoryItems = "CustomCategoryItems";
            public const string CustomCategoryMedias = "CustomCategoryMedias";
            public const string DeletedCustomCategories = "DeletedCustomCategories";
            public const string DeletedETags = "DeletedETags";
            public const string DeletedEvaluationQuestions = "DeletedEvaluationQuestions";
            public const string DeletedNotifications = "DeletedNotifications";
            public const string DeletedPrograms = "DeletedPrograms";
            public const string DeletedTags = "DeletedTags";
            public const string Description = "Description";
            public const string Email = "Email";
            public const string EnableResponseAnonymously = "EnableResponseAnonymously";
            public const string EnableResultToShowInApp = "EnableResultToShowInApp";
            public const string EnableToSelectMultipleOptions = "EnableToSelectMultipleOptions";
            public const string ErrorOccured = "ErrorOccured";
            public const string EvaluationQuestions = "EvaluationQuestions";
            public const string FacebookProfileId = "FacebookProfileId";
            public const string FeedType = "FeedType";
            public const string FirstName = "FirstName";
            public const string GlobalTimeOffset = "GlobalTimeOffset";
            public const string IconUrl = "IconUrl";
            public const string Id = "Id";
            public const string Instagram = "Instagram";
            public const string Interests = "Interests";
            public const string IsImage = "IsImage";
            public const string IsSentPublish = "IsSentPublish";
            public const string IsVideo = "IsVideo";
            public const string LastName = "LastName";
            public const string LinkedCustomCategories = "LinkedCustomCategories";
            public const string LinkedInId = "LinkedInId";
            public const string LinkedInPublicProfileUrl = "LinkedInPublicProfileUrl";
            public const string LinkedInToken = "LinkedInToken";
            public const string LinkedPrograms = "LinkedPrograms";
            public const string ModifiedUtc = "ModifiedUtc";
            public const string Name = "Name";
            public const string Notes = "Notes";
            public const string NotificationDimensions = "NotificationDimensions";
            public const string NotificationOptions = "NotificationOptions";
            public const string Notifications = "Notifications";
            public const string OwningUserId = "OwningUserId";
            public const string Phone = "Phone";
            public const string PhotoUrl = "PhotoUrl";
            public const string PinnedFolders = "PinnedFolders";
            public const string ProgramId = "ProgramId";
            public const string ProgramItems = "ProgramItems";
            public const string ProgramMedias = "ProgramMedias";
            public const string QuestionSubNotifications = "QuestionSubNotifications";
            public const string RequestTime = "RequestTime";
            public const string SortOrder = "SortOrder";
            public const string Source = "Source";
            public const string Success = "Success";
            public const string TagIds = "TagIds";
            public const string Tags = "Tags";
            public const string Text = "Text";
            public const string ThumbUrl = "ThumbUrl";
            public const string Title = "Title";
            public const string TrackInformations = "TrackInformations";
            public const string TwitterHandle = "TwitterHandle";
            public const string Type = "Type";
            public const string Url = "Url";
            public const string UserHash = "UserHash";
            public const string Website = "Website";
            public const string channel = "channel";
            public const string created_time = "created_time";
            public const string description = "description";
            public const string guid = "guid";
            public const string item = "item";
            public const string link = "link";
            public const string pubDate = "pubDate";
            public const string rss = "rss";
            public const string title = "title";
        }
    }

    // the texts of the buttons of the app's message dialogs
    public static class ConstantsMessage
    {
        public const string OK = "OK";
        public const string Retry = "retry";
        public const string Cancel = "Cancel";
    }

    // The answers of the event and instance calls (their names are the strings the calls return).
    public enum EventAPIStatus
    {
        success,
        failed,
        retry,
        Auth_InvalidAppCode,
        Auth_InvalidCredentials,
        Auth_InvalidInstance,
        Auth_RequiredAppTicketCode,
        Participant_LimitReach,
        Attendee_LimitReach_Application
    }
}
