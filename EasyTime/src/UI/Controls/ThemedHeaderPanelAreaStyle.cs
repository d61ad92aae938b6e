namespace EasyTime.UI.Controls
{
    /// <summary>
    /// The <see cref="ThemedHeaderPanelAreaStyle"/> type provides a list
    /// of the various area size that is used to describe the size of the header
    /// area.
    /// </summary>
    public enum ThemedHeaderPanelAreaStyle
    {
        /// <summary>
        /// Large size area.
        /// </summary>
        Large = 0,
        /// <summary>
        /// Small Size area.
        /// </summary>
        Small = 1,
    }
}
