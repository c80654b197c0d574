using System;

namespace FlexLicense
{
    public class SurfaceFlexAppData : FlexAppData
    {
        /// <summary>
        /// Forwards the beta flag, expiration and version unchanged to the base constructor; an
        /// omitted expiration is default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public SurfaceFlexAppData(string appName, string featureName, bool isBeta = false, DateTime betaExpiration = new DateTime(), string betaVersion = "0.0.0.0")
            : base(appName, featureName, isBeta, betaExpiration, betaVersion)
        { }

        /// <summary>
        /// Forwards the hotfix flag and version to the base constructor's four-argument form.
        /// </summary>
        public SurfaceFlexAppData(string appName, string featureName, bool isHotfix = false, string hotFixVersion = "0.0.0.0")
            : base(appName, featureName, isHotfix, hotFixVersion)
        { }
    }
}
