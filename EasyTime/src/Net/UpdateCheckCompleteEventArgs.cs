using System;


namespace EasyTime.Net
{
    /// <summary>
    /// Used to signal that download checking process has been completed.
    /// </summary>
    class UpdateCheckCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Null when the check finished without a download or parsing failure.
        /// </summary>
        Exception error;
        public Exception Error
        {
            get { return error; }
        }

        /// <summary>
        /// Null when nothing was downloaded or the reply had no version element.
        /// </summary>
        UpdateInfo updateInfo;
        public UpdateInfo UpdateInformation
        {
            get { return updateInfo; }
        }


        // Constructor
        public UpdateCheckCompleteEventArgs(UpdateInfo updateInfo, Exception error)
        {
            this.updateInfo = updateInfo;
            this.error = error;
        }
    }
}
