namespace EventApp.HelperClasses
{
    // the names of the per-app values kept in AndroidSecureStorage and of the intents' extras
    public static class StaticVariables
    {
        public const string GlobalEventId = "GlobalEventId";
        public const string GlobalEventCode = "GlobalEventCode";
        public const string AuthToken = "AuthToken";
        public const string subId = "subId";
        public const string LastRefreshMenuTime = "LastRefreshMenuTime";
        public const string FromLeftMenu = "FromLeftMenu";
        public const string InfoTitle = "InfoTitle";
        public const string IndexId = "IndexId";
        public const string CheckInStatus = "CheckInStatus";
        public const string ActivityType = "ActivityType";
        public const string ProgramItemId = "ProgramItemId";
        public const string MyProgramReminders = "MyProgramReminders";
        public const string MeetingUrlAdmin = "MeetingUrlAdmin";
        public const string MeetingUrl = "MeetingUrl";
        public const string MeetingType = "MeetingType";
        public const string MeetingCode = "MeetingCode";
        public const string IsCheckIn = "IsCheckIn";
        public const string GlobleEventcode = "GlobleEventcode";
        public const string GlobleEventId = "GlobleEventId";
        public const string FolderNormal = "FolderNormal";
        public const string FolderName = "FolderName";
        public const string FolderExternalUrl = "FolderExternalUrl";
        public const string ExternalUrl = "ExternalUrl";
    }
}
