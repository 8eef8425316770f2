namespace Shared.Print
{
    /// <summary>
    /// Base of the ticket layout elements: the element's place on the page, in device-independent
    /// units (1/96 inch) from the top left corner.
    /// </summary>
    public abstract class BasePrintFormat
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
