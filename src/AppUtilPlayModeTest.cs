/*
 * Play-mode test that requests App.AppInfo.GAS_URL through AppUtil.GetWWWData and keeps the
 * returned bytes.
 */
using NUnit.Framework;
using System.Collections;
using UnityEngine.TestTools;
using UnityEngine;

public class AppUtilPlayModeTest
{
    [UnityTest, Timeout (1000000)]
    public IEnumerator ConnectWWW () 
    {
        string dataURL = App.AppInfo.GAS_URL;
        byte[] rawData = null;
 
        // Yielding the returned value makes the test runner wait on it before the test finishes.
        yield return AppUtil.GetWWWData(dataURL, (result) => {
                rawData = result;
        });
    }
}
