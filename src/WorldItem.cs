/*
 * Flips one sprite about its Y axis to swap between its own sprite and the WorldItemBack child,
 * either at once or animated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldItem : MonoBehaviour {

    readonly private static int angle = 15;

    public IEnumerator ChangeAspect(bool robot, bool wait)
    {
        transform.localRotation = Quaternion.identity;

        if (wait)
        {
            // Six 15° steps with 0.02 s waits turn it edge-on at 90°; the second half starts at
            // 270° and turns six more steps to 360°, the same as identity.
            for (int i = 0; i < 90; i += angle)
            {
                transform.Rotate(new Vector3(0, angle, 0));
                yield return AppUtil.Wait(0.02f);
            }
        }

        transform.localRotation = Quaternion.identity;
        transform.Rotate(new Vector3(0, 270, 0));
        GetComponent<SpriteRenderer>().enabled = !robot;
        transform.Find("WorldItemBack").gameObject.SetActive(robot);

        if (wait)
        {
            yield return null;
            
            for (int i = 0; i < 90; i += angle)
            {
                transform.Rotate(new Vector3(0, angle, 0));
                yield return AppUtil.Wait(0.02f);
            }
        }

        transform.localRotation = Quaternion.identity;
    }
}
