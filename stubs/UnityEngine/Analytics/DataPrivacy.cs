// Stand-in for UnityEngine.Analytics.DataPrivacy: there is no privacy service here, so fetching its page always fails.
using System;

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure)
        {
            if (failure != null)
            {
                failure("No network: the privacy service cannot be reached");
            }
        }
    }
}
