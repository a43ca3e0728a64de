// Stand-in for the maker's TS.Common.WPFFileDrag.WpfFileDragger: the hook on a window handle that
// reports files dropped onto the window. The stand-in hooks nothing, so DragDrop is never raised.
using System;

namespace TS.Common.WPFFileDrag
{
    public sealed class WpfFileDragger
    {
        public IntPtr Hwnd { get; set; }

        public event EventHandler DragDrop
        {
            add { }
            remove { }
        }

        public void RemoveHook()
        {
        }
    }
}
