/*
 * Shows or hides the whole bubble by switching its GameObject's active state.
 */
using UnityEngine;

/// <summary>
/// フキダシ（おやつ、もふもふの選択肢）
/// </summary>
public class FukidasiSet : MonoBehaviour
{
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
