/*
 * A button callback that pushes the settings scene from Master onto the interface stack.
 */
#region Imports

using UnityEngine;

using QuareVia;

#endregion
namespace Dungeon
{
public class SettingsModel : MonoBehaviour
{
    // MEMBER ACTIONS

    public void ButtonSettings()
    {
        InterfaceStack.PushScene(Master.instance.settingScene);
    }
}
}
