using System;

namespace WindowsBackUp.Language.Constant
{
    /// <summary>
    /// The code of an enum member and the language key of its description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ErrorDescriptionAttribute : Attribute
    {
        public ErrorDescriptionAttribute(int code, string langKey)
        {
            Code = code;
            LangKey = langKey;
        }

        public int Code { get; }

        public string LangKey { get; }
    }
}
