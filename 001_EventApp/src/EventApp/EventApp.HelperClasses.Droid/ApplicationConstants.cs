namespace EventApp.HelperClasses
{
    public static class ApplicationConstants
    {
        public const string AuthToken = "AuthToken";
        public const string GlobalEventId = "GlobalEventId";
        public const string subId = "subId";
        public const string FolderName = "FolderName";
        public const string FromLeftMenu = "FromLeftMenu";
    }
}
