using UnityEngine;
using UnityEngine.UI;
using QuareVia;

namespace Dungeon
{
    // Dungeon
    //
    // Dungeon Trait Model
    //
    public class TraitModel : MonoBehaviour
    {
        // PROPERTIES

        // Trait
        public TraitInfo.Kind trait { get { return m_trait; } }
        
        
        // DATA

        // Label
        [SerializeField]
        Text m_labelText;

        // Value
        [SerializeField]
        Text m_valueText;

        // Kind
        TraitInfo.Kind m_trait;


        // METHODS

        // Initialize
        public void Initialize(TraitInfo.Kind trait)
        {
            // Set the trait
            m_trait = trait;

            // Get the info
            TraitInfo info = TraitInfo.GetInfo(m_trait);
            
            // Update the label
            m_labelText.text = info.label;
            // The label text and colour are fixed at Initialize. Refresh only sets the number, as
            // plain ToString (3 shows "3" with no plus sign).
            m_labelText.color = info.color;
        }

        // Refresh
        public void Refresh(int value)
        {
            // Update the value
            m_valueText.text = value.ToString();
        }
    }
}
