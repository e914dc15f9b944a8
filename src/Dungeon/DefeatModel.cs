/*
 * Defeat popup with two exits: closing pops the current scene, while the "Go To Store" button
 * calls ReplaceScene with Master's store scene.
 */
using UnityEngine;
using QuareVia;

namespace Dungeon
{
    public class DefeatModel : PopupOneModel
    {
        public void Initialize()
        {
            InitializeHeading("Defeated!", ExitHandler, PopupModel.Close.YES);
            InitializeOne(
                "You have been defeated by the dungeon dwellers. The Dungeoneers Academy teleport will return you safely just as you were before entering.",
                StoreHandler, Color.green, "Go To Store", PopupModel.Close.YES);
        }

        private void ExitHandler()
        {
            InterfaceStack.PopScene();
        }

        private void StoreHandler()
        {
            InterfaceStack.ReplaceScene(Master.instance.storeScene);
        }
    }
}
