using System;

namespace ProgramRelayFBD.Analytics
{
    public static class AnalyticsFacade
    {
        public const string MacroDownloadCategory = "MacroDownload";

        private static IAnalytics _instance;

        public static IAnalytics Instance
        {
            get
            {
                #if DEBUG
                return null;
                #else
                return _instance ?? throw new InvalidOperationException("AnalyticsInstance == null");
                #endif
            }
        }

        internal static void Initialize(IAnalytics analytics)
        {
            if (_instance != null)
            {
                throw new InvalidOperationException("_instance != null");
            }

            _instance = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _instance.Setup();
        }
    }
}
