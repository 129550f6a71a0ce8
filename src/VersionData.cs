/*
 * Asset holding the version number and commit hash that VersionButton writes into its text.
 */
using UnityEngine;

[CreateAssetMenu(fileName="VersionData", menuName="ScriptableObject/Versions", order=1)]
public class VersionData : ScriptableObject
{
    public string versionNumber = string.Empty;       
    public string commitHash = string.Empty; 
}
