namespace ZalbeRio.Abstractions
{
    /// <summary>
    /// Undefined is the zero value, so a page that has built no view yet differs from both real
    /// orientations.
    /// </summary>
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }
}
