/*
 * Turns a click into an OnClick message that carries this GameObject to this object and its
 * ancestors. The click can come from a UI Button's onClick or from a collider's
 * mouse-up-as-button.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クリックされたら親方向にOnClick(クリックされたオブジェクト)を送る
/// </summary>
public class OnClickHandler : MonoBehaviour
{
    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnMouseUpAsButton);
        }
    }

    void OnMouseUpAsButton()
    {
        SendMessageUpwards("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
