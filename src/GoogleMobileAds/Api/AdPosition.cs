namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The positions where ads can appear within a view.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// The top of the view.
        /// </summary>
        Top,

        /// <summary>
        /// The bottom of the view.
        /// </summary>
        Bottom,

        /// <summary>
        /// The top left corner of the view.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The top right corner of the view.
        /// </summary>
        TopRight,

        /// <summary>
        /// The bottom left corner of the view.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The bottom right corner of the view.
        /// </summary>
        BottomRight,

        /// <summary>
        /// The center of the view.
        /// </summary>
        Center,
    }

}
