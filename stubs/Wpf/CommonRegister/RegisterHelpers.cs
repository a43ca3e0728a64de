// Stand-in for the maker's CommonRegister library (CommonRegister.Helpers): registration, purchase
// and log-on. REGISTRATION: IsRegisted always answers false ("not registered"); no key, setting or
// date changes that. The register and buy windows do not exist here: showing them does nothing,
// log-on does nothing, and no registration state change is ever raised. No network access.
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using CommonRegister.Models;
using Newtonsoft.Json;
using TS.Base;

namespace CommonRegister.Helpers
{
    public enum EnumBuyType
    {
        ThirdParty = 2
    }

    public static class RegisterHelper
    {
        public static void AutoCheckRegisterState(CultureInfo culture, string appName, Window owner)
        {
        }

        public static void ShowReigster(CultureInfo culture, string appName, Window owner)
        {
        }
    }

    public static class NewRegisterBuyHelper
    {
        public static bool IsRegisted => false;

        public static UserInfoModel UserInfo => null;

        public static string AccountDomain { get; set; }

        public static string CnDomain => string.Empty;

        public static string OutsideDomain => string.Empty;

        public static void ShowRegister()
        {
        }

        public static void AutoLogon()
        {
        }
    }

    /// <summary>Hooks that the client fills; the stand-in never invokes them.</summary>
    public static class CommonUrlAction
    {
        public static Action<EnumBuyType> BuyProductAction;
        public static Action CustomerCenterAction;
        public static Action SupportAction;
        public static Action OrderFAQAction;
        public static Action RegisterQueryAction;
        public static Action ThanksRegisterAction;
        public static Action UnRegisterSuccessAction;
        public static Action<string> OpenBrowserAction;
        public static Action<string, string, string> GACollectAction;
        public static Action<RegisterResult, RegisterInfoModel> RegisterStateChangedAction;
    }

    /// <summary>Logger and styling of the register window, which does not exist here: nothing to do.</summary>
    public static class ResourceDictionaryHelper
    {
        public static void InitProductInfo(ProductInfo info)
        {
        }

        public static void InitLogger(ILogBase log, bool debug)
        {
        }

        public static void SetSuccessImagePath(string path)
        {
        }

        public static void SetErrorImagePath(string path)
        {
        }

        public static void SetFocusBorderBrush(Brush brush)
        {
        }

        public static void SetLinkBrush(Brush brush)
        {
        }

        public static void SetErrorBrush(Brush brush)
        {
        }

        public static void SetTextBrush(Brush brush)
        {
        }

        public static void SetBuyButtonBrush(Brush brush)
        {
        }

        public static void SetLogonBanner(UIElement banner)
        {
        }
    }

    public static class ObjSerializer
    {
        /// <summary>Reads a JSON file into a T; a missing file gives default(T).</summary>
        public static T JsonFileToObject<T>(string path)
        {
            if (!File.Exists(path))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
