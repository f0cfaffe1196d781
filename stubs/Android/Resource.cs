// Stand-in for Mono.Android's Android.Resource (not served by NuGet here): the framework's own resource ids that the
// code names, with the framework's real values.
namespace Android
{
    public static class Resource
    {
        public static class Attribute
        {
            public const int StatePressed = 16842919;
        }

        public static class Id
        {
            public const int Content = 16908290;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }

        public static class Style
        {
            public const int ThemeNoTitleBarFullScreen = 16973831;
        }
    }
}
