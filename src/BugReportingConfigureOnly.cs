/*
 * Configures the Unity Cloud bug reporting client at startup, only when no client exists yet.
 */
using UnityEngine;
using Unity.Cloud.BugReporting.Plugin;

public class BugReportingConfigureOnly : MonoBehaviour
{
    private void Start()
    {
        if( UnityBugReporting.CurrentClient == null ){
            UnityBugReporting.Configure();
        }
    }
}
