/*
 * Key is a plunder item with no slot behaviour of its own: every slot query returns a fixed
 * neutral answer, with no kind, no key, no cost, no icon and no values. Instances come only from
 * Factory, which SetupFactory wraps in a PlunderResource over KeyData's folder and hands to
 * AddFactory. Factory needs exactly a KeyData and no save, and GetSave returns null, so a key is
 * always built fresh from its data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    public class Key : Plunder, SlotInterface
    {
        /// <summary>
        /// Stays null until SetupFactory runs; it holds the resource that builds keys from KeyData
        /// assets.
        /// </summary>
        private static PlunderResource<Key, KeyData> s_resources;

        /// <summary>
        /// Private so that keys are only created through Factory, which validates the data first.
        /// </summary>
        private Key() { }

        /// <summary>
        /// A key reports slot kind NONE, no slot key, not scarce and zero cost, so nothing here
        /// depends on level or data.
        /// </summary>
        SlotData.Kind SlotInterface.slot { get { return SlotData.Kind.NONE; } }
        string SlotInterface.slotKey { get { return null; } }
        bool SlotInterface.slotScarce { get { return false; } }
        int SlotInterface.slotCost { get { return 0; } }
        string SlotInterface.slotDisplayName { get { return "Dungeon Key"; } }

        /// <summary>
        /// A key is offered at every level.
        /// </summary>
        bool SlotInterface.IsSlotAvailable(int level)
        {
            return true;
        }

        /// <summary>
        /// The display has no icon, material or aspect badge; only the fill is full and the rate
        /// text is empty.
        /// </summary>
        SlotDisplay SlotInterface.GetSlotDisplay(int level)
        {
            SlotDisplay display = new SlotDisplay();
            display.icon = null;
            display.material = null;
            display.fill = 1.0f;
            display.aspect = null;
            display.rate = string.Empty;
            return display;
        }

        /// <summary>
        /// The detail is the fixed title alone; level and attributes are ignored.
        /// </summary>
        string SlotInterface.GetSlotDetail(int level, Attributes attributes)
        {
            SlotDetail detail = new SlotDetail("Dungeon Key");
            return detail.text;
        }
        
        /// <summary>
        /// A new empty list on each call, so a caller that adds to it affects no other call.
        /// </summary>
        List<SlotValueData> SlotInterface.GetSlotValues(int level, Attributes attributes)
        {
            return new List<SlotValueData>();
        }
        
        public static void SetupFactory()
        {
            s_resources = new PlunderResource<Key, KeyData>(Factory, KeyData.RESOURCE_FOLDER);
            AddFactory(typeof(Key), typeof(KeyData), s_resources);
        }

        /// <summary>
        /// Returns null after logging if data is null or is not exactly KeyData (a subclass fails
        /// the GetType test). It also returns null if any save is passed, because keys carry no
        /// saved state.
        /// </summary>
        private static Key Factory(ScriptableObject data, PlunderSave save)
        {
            Key plunder = null;
            if (data == null) {
                Debug.LogError("Key data missing");
            }
            else if (data.GetType() != typeof(KeyData)) {
                Debug.LogError("Key data mismatch: " + data.GetType().Name);
            }
            else if (save != null) {
                Debug.LogError("Key save unexpected: " + save.GetType().Name);
            }
            else {
                plunder = new Key();
                plunder.InitializeKey(data as KeyData);
            }

            return plunder;
        }

        private void InitializeKey(KeyData data)
        {
            InitializePlunder(data.name, data.plunder);
        }

        /// <summary>
        /// Always logs and returns null; Factory refuses any save anyway, so nothing is lost on
        /// reload.
        /// </summary>
        public override PlunderSave GetSave()
        {
            Debug.LogError("Key save unavailble");
            return null;
        }

        /// <summary>
        /// Returns the key itself, which exposes the explicit SlotInterface members above.
        /// </summary>
        public override SlotInterface slotInterface { get { return this; } }

        /// <summary>
        /// Keys add no traits to the holder.
        /// </summary>
        public override void AccumulateTraits(Attributes traits)
        {
        }

        /// <summary>
        /// Explicit implementation forwarding to the plunder's own name.
        /// </summary>
        string SlotInterface.name { get { return this.name; } }
    }
}
