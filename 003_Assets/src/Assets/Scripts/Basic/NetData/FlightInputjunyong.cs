/*
 * Groups plain data holders: a list wrapper for FlightInputjunyong entries and two reply-shaped
 * classes carrying code, msg and token fields, one also with user profile values.
 */
using System.Collections.Generic;

public class FlightInputWrapjunyong
{
    public List<FlightInputjunyong> SceneLists = new List<FlightInputjunyong>();
}

public class LoginData
{
    public int userFlightTime;
    public int userIntegral;
    public string userAvatar;
    public string userPhone;
    public string msg;
    public int code;
    public string userName;
    public string token;
    public string loginStatus;
}
public class EditorLoginData
{
    public string msg;
    public int code;
    public string token;
    public string login;
}
