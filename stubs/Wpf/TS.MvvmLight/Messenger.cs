// Stand-in for the maker's TS.MvvmLight.Messaging.Messenger: the default messenger, handed on to
// GalaSoft's MvvmLight messenger (Send with a token, Register with a token, Unregister), which
// delivers each message to the registrants of its type and token.
using GalaSoft.MvvmLight.Messaging;

namespace TS.MvvmLight.Messaging
{
    public static class Messenger
    {
        public static IMessenger Default => GalaSoft.MvvmLight.Messaging.Messenger.Default;
    }
}
