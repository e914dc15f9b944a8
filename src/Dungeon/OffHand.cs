/*
 * Abstract gadget base for off-hand items: subclasses supply biped sprites, and InitializeOffHand
 * simply forwards to InitializeGadget.
 */
using UnityEngine;

namespace Dungeon
{
    public abstract class OffHand : Gadget
    {
        protected OffHand()
        {
        }

        abstract public BipedWeapon bipedSprites { get; }

        protected void InitializeOffHand(string name, PlunderData plunder, GadgetData data, PlunderSave save)
        {
            InitializeGadget(name, plunder, data, save);
        }
    }
}
