/*
 * A vertically scrolling picker of CharacteristicModel rows, placed at a fixed pitch of item
 * height plus spacing. The user drags the list, and when the drag ends the row nearest the
 * content's scroll offset becomes the selection. While no drag is in progress, Update eases the
 * content toward the selected row's offset and snaps once it is close. A selection change is shown
 * by toggling each row's overlay and is reported to the SelectHandler. Initialize must run before
 * AddItem, because it measures the view and item heights that place the rows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
    public class CharacteristicListModel : MonoBehaviour
    {
        public delegate void SelectHandler(CharacteristicListModel model);

        [Header("UI")]
        [SerializeField] private Text m_headingText;
        [SerializeField] private RectTransform m_viewTransform;
        [SerializeField] private ScrollRect m_scrollRect;
        [SerializeField] private RectTransform m_itemsTransform;
        [Header("Display")]
        [SerializeField] private float m_itemSpacing;
        [SerializeField] private float m_scrollRate;
        [Header("Items")]
        [SerializeField] private CharacteristicModel m_itemPrefab;

        private SelectHandler m_selectHandler = null;
        private List<CharacteristicModel> m_items = new List<CharacteristicModel>();
        private int m_selectedItem = -1;
        private int m_highlightedItem = -1;
        private float m_viewHeight = 0f;
        private float m_itemHeight = 0f;
        private bool m_dragging = false;


        public int selection { get { return m_selectedItem; } }

        public void Initialize(string heading, SelectHandler handler)
        {
            m_selectHandler = handler;
            m_headingText.text = heading;
            m_viewHeight = m_viewTransform.rect.height;
            // Item height is read once from the prefab, so every row shares one pitch.
            m_itemHeight = m_itemPrefab.GetComponent<RectTransform>().rect.height;
            m_itemsTransform.sizeDelta = Vector2.zero;
        }

        public void AddItem(CharacteristicData data)
        {
            CharacteristicModel model = Instantiate(m_itemPrefab);
            model.Initialize(BoolActive.INACTIVE, data);
            model.transform.SetParent(m_itemsTransform.transform);
            // Rows start half a view height below the content top, so the first row sits centred.
            // With view 300, item 50 and spacing 10, row 2 sits at y -150 - 2*60 = -270.
            model.transform.localPosition = new Vector3(0f, m_viewHeight * -0.5f - m_items.Count * (m_itemHeight + m_itemSpacing), 0f);
            model.transform.localScale = Vector3.one;
            m_items.Add(model);
            // Configure
            m_itemsTransform.sizeDelta = new Vector2(0f, m_viewHeight + (m_items.Count - 1) * (m_itemHeight + m_itemSpacing));
            // Every add resets the selection to the first row without calling the handler.
            m_selectedItem = 0;
            HighlightSelected();
        }

        public void SetSelectedIndex(int index)
        {
            int previous = m_selectedItem;
            if (m_items.Count > 0)
            {
                if (index < 0 || index >= m_items.Count)
                {
                    Debug.LogError("Characteristic list set index out of range: " + index);
                }
                // Out-of-range indices are logged and then clamped, so 5 with three rows selects
                // row 2.
                m_selectedItem = Mathf.Clamp(index, 0, m_items.Count - 1);
            }
            else
            {
                Debug.LogError("Characteristic list empty for set index: " + index);
                m_selectedItem = -1;
            }
            HighlightSelected();
            // The handler fires only when the selection actually changed.
            if (m_selectHandler != null && previous != m_selectedItem)
            {
                m_selectHandler(this);
            }
        }

        public void BeginDragEvent(BaseEventData data)
        {
            m_dragging = true;
        }

        public void EndDragEvent(BaseEventData data)
        {
            m_dragging = false;
            // Find item closest to center
            int index = -1;
            if (m_items.Count > 0)
            {
                float position = m_itemsTransform.anchoredPosition.y;
                float closeness = 0f;
                for (int i = 0; i < m_items.Count; ++i)
                {
                    // Row i is centred when the content's y equals i pitches. At y 100 with pitch
                    // 60 the distances are 100, 40 and 20, so row 2 wins; on a tie the earlier row
                    // is kept.
                    float newCloseness = Mathf.Abs(position - i * (m_itemHeight + m_itemSpacing));
                    if (index < 0 || newCloseness < closeness)
                    {
                        index = i;
                        closeness = newCloseness;
                    }
                }
            }
            // With no rows the index stays -1, and SetSelectedIndex logs it and clears the
            // selection.
            SetSelectedIndex(index);
        }

        private void HighlightSelected()
        {
            // Rows are refreshed only when the selection differs from the last highlighted one, so
            // calling this every frame is cheap.
            if (m_highlightedItem != m_selectedItem)
            {
                m_highlightedItem = m_selectedItem;
                for (int i = 0; i < m_items.Count; ++i)
                {
                    CharacteristicModel item = m_items[i];
                    item.Refresh(i == m_selectedItem ? BoolActive.ACTIVE : BoolActive.INACTIVE);
                }
            }
        }

        void Update()
        {
            if (!m_dragging)
            {
                if (m_items.Count > 0)
                {
                    float position = m_itemsTransform.anchoredPosition.y;
                    float destination = m_selectedItem * (m_itemHeight + m_itemSpacing);
                    float difference = destination - position;
                    float step = m_scrollRate * Time.deltaTime;
                    // Each frame the content moves by the remaining distance times step, and it
                    // snaps once within one step. With rate 5 and a 0.02 s frame, step is 0.1, so
                    // the content closes 10% of the gap per frame and snaps within 0.1 units.
                    if (difference < -step || difference > step)
                    {
                        // Scroll towards destination
                        m_itemsTransform.anchoredPosition = new Vector2(0f, position + difference * step);
                    }
                    else
                    {
                        // Snap to destination
                        m_itemsTransform.anchoredPosition = new Vector2(0f, destination);
                    }
                    HighlightSelected();
                }
            }
        }
    }
}
