/*
 * Holds one software version entry: id, name, version string, site, description, submitter and
 * four integer flags.
 */
using UnityEngine;

public class VersionList
{
    public int softwareId;
    public string softwareName;
    public string softwareVersion;
    public int ifUse;
    public string softwareSite;
    public string softwareDesc;
    public string submitter;
    public int ifAdd;
    public int ifUpdate;
    public int ifDelete;
}
