namespace GatewayCommon
{
    /// <summary>
    /// A plain image in the loading panel of a window that waits for a long operation; it has no
    /// source and does not animate: the panel's loading text is what the user sees.
    /// </summary>
    public class GifImage : System.Windows.Controls.Image
    {
    }
}
