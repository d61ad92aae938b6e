using System;

namespace EasyTime.Net
{
    /// <summary>
    /// Named by the delegates in DownloadEvenHandlers.cs; nothing raises it yet.
    /// </summary>
    class DownloadCompleteEventArgs : EventArgs
    {
    }
}
