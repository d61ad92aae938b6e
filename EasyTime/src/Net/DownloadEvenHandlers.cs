namespace EasyTime.Net
{
    /// <summary>
    /// Represents the method that will handle the process of check completing.
    /// </summary>
    delegate void DownloadCompleteEventHandler(object sender, DownloadCompleteEventArgs e);

    /// <summary>
    /// Represents the method that will handle the progress event of a download.
    /// </summary>
    delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);

    /// <summary>
    /// Represents the method that will handle the update check completing
    /// process.
    /// </summary>
    delegate void UpdateCheckCompleteEventHandler(object sender, UpdateCheckCompleteEventArgs e);

    
    /// <summary>
    /// Reresents the method that handles the process of uploading that is
    /// completing.
    /// </summary>
    delegate void UploadCompletedHandler(object sender, UploadCompleteEventArgs e);
}
