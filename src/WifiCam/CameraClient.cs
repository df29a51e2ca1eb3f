namespace WifiCam
{
    /// <summary>
    /// A connection to one camera; the caller fills HelloInfo from the camera's JSON hello reply.
    /// </summary>
    public class CameraClient
    {
        public HttpCamHelloInfo HelloInfo { get; set; }
    }
}
