// Stand-in for the maker's TS.Common.Encryption.BaseN32: the digit table that the client's MD5
// code reads to write a digest as hex text (it uses the first 16 digits).
namespace TS.Common.Encryption
{
    public static class BaseN32
    {
        public static readonly char[] Digits = "0123456789abcdefghijklmnopqrstuv".ToCharArray();
    }
}
