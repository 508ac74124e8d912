/*
 * Instantiates the Resources prefab Dialogs/name and gives it the plain name, without the (Clone)
 * suffix. It then passes the whole argument array to any OnShowDialog receiver on the dialog's
 * root.
 */
using UnityEngine;

/// <summary>
/// ダイアログ表示
/// </summary>
public static class DialogManager
{
    /// <summary>
    /// Dialogs/の名前のPrefabを出し、引数をOnShowDialogで渡す
    /// </summary>
    public static GameObject ShowDialog(string name, params object[] args)
    {
        GameObject dialog = Object.Instantiate(Resources.Load<GameObject>("Dialogs/" + name));
        dialog.name = name;
        dialog.SendMessage("OnShowDialog", args, SendMessageOptions.DontRequireReceiver);
        return dialog;
    }
}
