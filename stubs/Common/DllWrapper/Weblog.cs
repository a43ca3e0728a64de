// Stand-in for the maker's DllWrapper library (DllWrapper.Weblog): the registration state and the
// usage reports. REGISTRATION: every IsRegsitered answers false ("not registered"); no key,
// setting or date changes that. Usage reports do nothing (no network).
using System.Collections.Generic;

namespace DllWrapper.Weblog
{
    public sealed class WeblogManager
    {
        private static readonly WeblogManager instance = new WeblogManager();

        public static WeblogManager Instance() => instance;

        public bool IsRegsitered() => false;
    }

    /// <summary>The client calls this one by its obfuscated name (RegisterFacade.IsRegistered).</summary>
    public sealed class __nabaa111dbbab812e2ffa3ab7
    {
        private static readonly __nabaa111dbbab812e2ffa3ab7 instance = new __nabaa111dbbab812e2ffa3ab7();

        public static __nabaa111dbbab812e2ffa3ab7 Instance() => instance;

        public bool IsRegsitered() => false;
    }

    public sealed class RegistrationWrapper
    {
        private static readonly RegistrationWrapper instance = new RegistrationWrapper();

        public static RegistrationWrapper Instance() => instance;

        public bool IsRegsitered() => false;

        public string GetRegEmail() => string.Empty;
    }

    public sealed class WeblogWrapper
    {
        private static readonly WeblogWrapper instance = new WeblogWrapper();

        public static WeblogWrapper Instance() => instance;

        public void GAReportAsyn(int pid, string category, string action, string label, string source, string email)
        {
        }

        public void GAReport(int pid, string category, string action, string label, string source, string email)
        {
        }

        public void MultiLabelGAReportAsyn(int pid, string category, string action, Dictionary<string, string> labels, string source, string email)
        {
        }
    }
}
