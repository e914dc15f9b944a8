/*
 * A graduation popup that shows the player's name and routes both closing and Continue to the
 * caller's handler; each Initialize call also calls HandOutDiploma.
 */
using UnityEngine;
using QuareVia;

namespace Dungeon
{
    public class GraduationModel : PopupOneModel
    {
        public void Initialize(PopupHandler handler)
        {
            InitializeHeading("Graduation!", handler, PopupModel.Close.YES);
            InitializeOne(Master.instance.GetPlayerName(), handler, Color.green, "Continue", PopupModel.Close.YES);

            Master.instance.HandOutDiploma();
        }
    }
}
