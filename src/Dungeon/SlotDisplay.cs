namespace Dungeon
{
    /// <summary>
    /// A set of basic display details shared between
    /// item slots and the slot list.
    /// </summary>
    public struct SlotDisplay
    {
        //
        // Slot Can be Optional and have no data
        //
        public UnityEngine.Sprite icon           { get; set; }
        /// <summary>
        /// Icon, material and fill may be unset for an optional slot with no data.
        /// </summary>
        public UnityEngine.Material material    { get; set; }
        public float fill                        { get; set; }

        //
        // Percentage
        //
        public UnityEngine.Sprite aspect         { get; set; }   // condition or limit
        /// <summary>
        /// An empty or null rate hides the rate label.
        /// </summary>
        public string rate                       { get; set; }   // may be 'empty'
    }
}
