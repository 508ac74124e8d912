namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the location of an AdView on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Enum order sets each value's integer; reordering changes those numbers.
        /// </summary>
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    }
}
