/// <summary>
/// Holds scene names as mutable static strings, not constants, which SceneRecorder compares against
/// the active scene's name, so each must match a scene name exactly.
/// </summary>
public class SceneEnum
{
    public static string Pre = "Pre";
    public static string Login = "登录界面";
    public static string MainPage = "MainPage";
    public static string EditPlane = "EditPlane";
    public static string MyHanger = "MyHanger";
    public static string TestScene = "PlaneTestScene 3";
    public static string MyLocalHanger = "MyLocalHanger";
    public static string StartMenu2D = "StartMenu2D";
    public static string SelectMenu2D = "SelectMenu2D";
    public static string PlaneTestMenu = "PlaneTestMenu";
}
