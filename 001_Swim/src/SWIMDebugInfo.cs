/// <summary>
/// Holds SWIM session details for the debug overlay, which creates one instance, passes it to
/// SWIMManager.RegisterDebugInfo, and reads its fields every frame.
/// </summary>
public class SWIMDebugInfo
{
    public string UDID;
    public int AccountID;
    public string DeviceID;
    public string CarrierID;
    public System.DateTime ServerTime;
    public string SWIMConnectionState;
    public string LastSWIMSocialEvent;
    public string EnvironmentType;
    public string ServerAddress;
    public int ServerPort;
    public System.Collections.Generic.List<string> SWIMLog = new System.Collections.Generic.List<string>();
    public int MaxLogMessageCount;
}
