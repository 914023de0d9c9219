namespace GatewayCommon
{
    /// <summary>
    /// Image shown while a window waits for a long operation (the loading animation).
    /// </summary>
    public class GifImage : System.Windows.Controls.Image
    {
    }
}
