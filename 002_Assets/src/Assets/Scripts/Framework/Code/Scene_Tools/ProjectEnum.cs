/// <summary>
/// 产品版本（编辑器、竞赛、DLC 等各个发行版本），由 ProjectSettingInit 设定，StaticHolder.projectEnum 读取
/// </summary>
public enum ProjectEnum
{
    None,
    AircraftEditor, Base, BattleMode, ChalleagePersonal, ChalleageProfessional, Client, Competition, CompetitionDlc, ContestPersonal, ContestProfessional, DLC, DesignReviewDlc, DesignReviewWorks, DlcPersonal, DlcProfessional, ECLOUD_VR, EEditorPersonal, EEditorPorfessional, Enterprise, Entertainment, Exhibition, Experiment, FlightWisdom, FlyMode, IHMI, Institution, Isseu, MiracleFactoryDLC, NetworkTraining, Norletia_vr, Personal, PersonalFTD, ProDepartment, RRYLSIM, Server, Teaching, ThirdParty, Train, Work_ProjectX, Work_ProjectX_Simple, lorderen, manage, qualetra, single, sky, 准入, 航空交互,
    isAppleMode,
    // UISwitcher 等按 NetworkManager 的版本开关（isPersonal 等）判断：与对应版本同值
    isPersonal = PersonalFTD,
    isDepartmentMode = ProDepartment,
    isServer = Server,
    isManageMode = ThirdParty,
    isProDLC = MiracleFactoryDLC
}
