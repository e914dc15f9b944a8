/*
 * Runs the in-game action menu. SetupAction stores the player, the current target and the target
 * count, then RefreshActions fills the primary, off-hand and ready buttons from the player's
 * inventory, estimating damage for each action and picking the highest-damage one for the main
 * action button, or a use icon when the target is usable. DoUpdate polls the buttons in a fixed
 * priority: target cycling, primary, secondary, ready slots, main action, then joystick movement.
 * SetupMenu must run first because it allocates the ready-action array that the other methods
 * index. The left/right layout swap is saved in PlayerPrefs.
 */
#region Imports

using UnityEngine;
using UnityEngine.UI;

using QuareVia;
using DraleLin;

#endregion
namespace Dungeon
{
public class MenuModel : MonoBehaviour
{
    // TYPES

    private struct SlotAction
    {
        public ActionInterface action { get; set; }
        public int damageEstimate { get; set; }
    }

    /// <summary>
    /// Adds the ready slot's autoUse flag, which decides whether this slot can be picked as the
    /// main button's best action.
    /// </summary>
    private struct ReadyAction
    {
        public SlotAction slot { get; set; }
        public bool autoUse { get; set; }
    }

    // CONSTANTS

    public const string MENU_SWAP_PREF_KEY = "MenuSwap";

    // MEMBER DATA

    [SerializeField]
    [Header("Swap")]
    private RectTransform[] m_rectSwaps = null;

    [Header("Actions")]
    [SerializeField]
    private ActionButtonModel m_targetModel = null;
    [SerializeField]
    private InputJoystick m_joystick = null;
    [SerializeField]
    private Image m_joystickVocation = null;
    [SerializeField]
    private Image m_joystickRing = null;
    [SerializeField]
    private ActionButtonModel m_actionModel = null;
    [SerializeField]
    private ActionButtonModel m_primaryModel = null;
    [SerializeField]
    private ActionButtonModel m_secondaryModel = null;
    [SerializeField]
    private ActionButtonModel[] m_readyModels = null;

    [Header("UI")]
    [SerializeField]
    private MapModel m_mapModel = null;
    [SerializeField]
    private Color m_backSelf = Color.white;
    [SerializeField]
    private Color m_backDisable = Color.white;
    [SerializeField]
    private Sprite m_useIcon = null;
    [SerializeField]
    private Color m_iconDisable = Color.white;

    /// <summary>
    /// Mirrors the stored PlayerPrefs value; true means every rect in m_rectSwaps has been mirrored
    /// horizontally.
    /// </summary>
    private bool m_swapSide = false;
    private Player m_player = null;
    private Piece m_target = null;
    /// <summary>
    /// When above 1, the target button shows this count and pressing it cycles targets.
    /// </summary>
    private int m_targets = 0;
    private SlotAction m_primaryAction;
    private SlotAction m_secondaryAction;
    private ReadyAction[] m_readyActions;
    /// <summary>
    /// Set when the target reports it is usable from the player's map position; the main button
    /// then uses the target instead of attacking.
    /// </summary>
    private bool m_usable = false;
    /// <summary>
    /// The best auto-use, primary or secondary action by damage estimate; null when no candidate
    /// estimates more than 0.
    /// </summary>
    private ActionInterface m_bestAction = null;

    // PROPERTIES

    public bool swapSide { get { return m_swapSide; } }

    // MEMBER METHODS

    public void SetupMenu()
    {
        // One entry per ready button; RefreshReady and DoUpdate index this array, so
        // RefreshActions must not run before this.
        m_readyActions = new ReadyAction[m_readyModels.Length];
        // Any nonzero stored value counts as swapped, and the default 0 leaves the authored layout
        // as it is.
        m_swapSide = PlayerPrefs.GetInt(MENU_SWAP_PREF_KEY, 0) != 0;
        if (m_swapSide == true)
            SetMenuSwap();
    }

    public void SwapMenu()
    {
        // Toggles and saves the flag, then mirrors again; SwapRect undoes itself when applied
        // twice, so a second swap restores the original layout.
        m_swapSide = !m_swapSide;
        PlayerPrefs.SetInt(MENU_SWAP_PREF_KEY, m_swapSide ? 1 : 0);
        SetMenuSwap();
    }

    public void ResetInputs()
    {
        m_joystick.ResetEvent();
        m_actionModel.ButtonReset();
        m_primaryModel.ButtonReset();
        m_secondaryModel.ButtonReset();
        for (int i = 0; i < m_readyModels.Length; ++i)
            m_readyModels[i].ButtonReset();
    }

    public void SetupAction(Player player, Piece target, int targets)
    {
        m_player = player;
        m_target = target;
        m_targets = targets;
        // With a null player the old vocation sprite stays, and RefreshActions clears the usable
        // and best-action state and returns without touching the buttons.
        if (m_player != null)
            m_joystickVocation.sprite = m_player.vocationData.characteristic.backing;

        RefreshActions();
    }

    public void RefreshActions()
    {
        // Cleared before the null check so DoUpdate never acts on a stale best action when there
        // is no player.
        m_usable = false;
        m_bestAction = null;
        if (m_player == null)
            return;

        // RefreshSlot also redraws the button as it builds each SlotAction.
        m_primaryAction = RefreshSlot(m_primaryModel, SlotData.Kind.PRIMARY);
        m_secondaryAction = RefreshSlot(m_secondaryModel, SlotData.Kind.OFF_HAND);

        for (int i = 0; i < m_readyModels.Length; ++i)
            RefreshReady(i);

        if (m_target != null)
        {
            m_joystickRing.color = m_target.targetColor;
            m_usable = m_target.IsUsable(m_player.mapPosition);
        }
        else
        {
            m_joystickRing.color = m_backSelf;
        }

        if (m_usable == true)
        {
            m_actionModel.SetIcon(m_useIcon, Master.instance.uiMaterial, Master.instance.uiMaterial, null, 1.0f);
            m_actionModel.Refresh(BoolActive.ACTIVE, m_target.targetColor, Color.white, string.Empty);
        }
        else
        {
            // maxDamage starts at 0, so only estimates above 0 can win, and ties keep the earlier
            // candidate. The order is ready slots by index, then primary, then secondary: ready 5,
            // primary 5, secondary 7 picks secondary; ready 5, primary 5, secondary 3 keeps the
            // ready slot.
            int maxDamage = 0;
            for (int i = 0; i < m_readyActions.Length; ++i)
            {
                var readyAction = m_readyActions[i];
                // Ready slots without autoUse are skipped here but can still fire from their own
                // button in DoUpdate.
                if (readyAction.slot.action == null || readyAction.autoUse == false)
                    continue;
                if (readyAction.slot.damageEstimate > maxDamage)
                {
                    m_bestAction = readyAction.slot.action;
                    maxDamage = readyAction.slot.damageEstimate;
                }
            }

            if (m_primaryAction.action != null && m_primaryAction.damageEstimate > maxDamage)
            {
                m_bestAction = m_primaryAction.action;
                maxDamage = m_primaryAction.damageEstimate;
            }

            if (m_secondaryAction.action != null && m_secondaryAction.damageEstimate > maxDamage)
            {
                m_bestAction = m_secondaryAction.action;
                maxDamage = m_secondaryAction.damageEstimate;
            }

            if (m_bestAction != null)
            {
                SlotDisplay display = m_bestAction.GetActionDisplay(m_player.level);
                m_actionModel.SetIcon(display.icon, display.material, Master.instance.uiMaterial, display.aspect, display.fill);
                m_actionModel.Refresh(BoolActive.ACTIVE, m_target.targetColor, Color.white, string.Empty);
            }
            else
            {
                m_actionModel.SetIcon(m_useIcon, Master.instance.uiMaterial, Master.instance.uiMaterial, null, 1.0f);
                m_actionModel.Refresh(BoolActive.INACTIVE, m_backDisable, m_iconDisable, string.Empty);
            }
        }

        // The target button is active only when more than one target can be cycled.
        if (m_target != null && m_targets > 1)
            m_targetModel.Refresh(BoolActive.ACTIVE, m_target.targetColor, Color.white, m_targets.ToString());
        else
            m_targetModel.Refresh(BoolActive.INACTIVE, m_backDisable, m_iconDisable, string.Empty);
    }

    public void DoUpdate()
    {
        // Checks run in priority order and each branch that succeeds returns, so at most one
        // action fires per call; a UseAction that returns false falls through to the later checks.
        if (m_targetModel.GetAndResetPressed() == true && m_target != null && m_targets > 1)
        {
            m_mapModel.SetNextTarget();
            return;
        }
        if (m_primaryModel.GetAndResetPressed() == true && m_primaryAction.action != null && m_primaryAction.action.UseAction(m_player, m_target) == true)
            return;
        if (m_secondaryModel.GetAndResetPressed() == true && m_secondaryAction.action != null && m_secondaryAction.action.UseAction(m_player, m_target) == true)
            return;

        // Ready buttons are checked in index order; a press on a slot with no available action
        // does nothing.
        for (int i = 0; i < m_readyModels.Length; ++i)
        {
            ActionButtonModel model = m_readyModels[i];
            ReadyAction readyAction = m_readyActions[i];
            if (model.GetAndResetPressed() == true)
            {
                if (readyAction.slot.action != null)
                {
                    if (readyAction.slot.action.UseAction(m_player, m_target) == true)
                        return;
                }
            }
        }

        if (m_actionModel.GetAndResetPressed() == true)
        {
            // A usable target takes precedence over the best attack action.
            if (m_usable == true)
            {
                m_target.HandleUsedAction();
                return;
            }
            if (m_bestAction != null)
            {
                if (m_bestAction.UseAction(m_player, m_target) == true)
                    return;
            }
        }

        // With no direction held, a zero step is still passed to the player.
        if (m_joystick != null && m_joystick.direction != InputJoystick.Direction.NONE)
            TryMove(m_joystick.direction);
        else
            MoveDirection(Int2.ZERO);
    }

    // IMPLEMENTATION

    private void SetMenuSwap()
    {
        for (int i = 0; i < m_rectSwaps.Length; ++i)
            SwapRect(m_rectSwaps[i]);
    }

    private void SwapRect(RectTransform rect)
    {
        // Mirrors the rect around the parent's vertical center: pivot x p becomes 1-p, anchors
        // [min,max] become [1-max,1-min], and offsets [a,b] become [-b,-a]. For example, anchors
        // 0..0.3 become 0.7..1.
        rect.pivot = new Vector2(1.0f - rect.pivot.x, rect.pivot.y);

        // The old min is saved first because the next line overwrites anchorMin before anchorMax
        // reads it.
        float anchorMin = rect.anchorMin.x;
        rect.anchorMin = new Vector2(1.0f - rect.anchorMax.x, rect.anchorMin.y);
        rect.anchorMax = new Vector2(1.0f - anchorMin, rect.anchorMax.y);

        float offsetMin = rect.offsetMin.x;
        rect.offsetMin = new Vector2(-rect.offsetMax.x, rect.offsetMin.y);
        rect.offsetMax = new Vector2(-offsetMin, rect.offsetMax.y);
    }

    /// <summary>
    /// Tries the diagonal first, then its vertical part, then its horizontal part, so UL tries
    /// UP_LEFT, UP, then LEFT. If none is valid, the player turns to face the pressed direction and
    /// a zero step is sent.
    /// </summary>
    private void TryMove(InputJoystick.Direction dir)
    { 
        if (dir == InputJoystick.Direction.UL && MoveDirection(Int2.UP_LEFT) == true)
            return;
        if (dir == InputJoystick.Direction.UR && MoveDirection(Int2.UP_RIGHT) == true)
            return;
        if ((dir == InputJoystick.Direction.UL || dir == InputJoystick.Direction.U || dir == InputJoystick.Direction.UR) && MoveDirection(Int2.UP) == true)
            return;

        if (dir == InputJoystick.Direction.DL && MoveDirection(Int2.DOWN_LEFT) == true)
            return;
        if (dir == InputJoystick.Direction.DR && MoveDirection(Int2.DOWN_RIGHT) == true)
            return;
        if ((dir == InputJoystick.Direction.DL || dir == InputJoystick.Direction.D || dir == InputJoystick.Direction.DR) && MoveDirection(Int2.DOWN) == true)
            return;

        if (dir == InputJoystick.Direction.UL || dir == InputJoystick.Direction.L || dir == InputJoystick.Direction.DL)
        {
            if (MoveDirection(Int2.LEFT) == true)
                return;
        }
        else if ((dir == InputJoystick.Direction.UR || dir == InputJoystick.Direction.R || dir == InputJoystick.Direction.DR) && MoveDirection(Int2.RIGHT) == true)
            return;

        // face in direction pressed, otherwise
        GameScene.instance.player.ChangeFace(GetDirection(dir));
        MoveDirection(Int2.ZERO);
    }

    /// <summary>
    /// A zero step skips the validity check and always reaches DoMoveAction. It returns true once a
    /// move is issued, and it acts on GameScene's player rather than m_player.
    /// </summary>
    private static bool MoveDirection(Int2 dir)
    { 
        Player player = GameScene.instance.player;
        if (dir != Int2.ZERO && player.ValidMovePosition(player.mapPosition + dir) == false)
            return false;
        player.DoMoveAction(dir);
        return true;
    }

    /// <summary>
    /// Converts the eight joystick directions to grid offsets; NONE and any other value give ZERO.
    /// </summary>
    private Int2 GetDirection(InputJoystick.Direction dir)
    {
        switch (dir)
        {
        case InputJoystick.Direction.UL:
            return Int2.UP_LEFT;
        case InputJoystick.Direction.U:
            return Int2.UP;
        case InputJoystick.Direction.UR:
            return Int2.UP_RIGHT;
        case InputJoystick.Direction.L:
            return Int2.LEFT;
        case InputJoystick.Direction.R:
            return Int2.RIGHT;
        case InputJoystick.Direction.DL:
            return Int2.DOWN_LEFT;
        case InputJoystick.Direction.D:
            return Int2.DOWN;
        case InputJoystick.Direction.DR:
            return Int2.DOWN_RIGHT;
        }
        return Int2.ZERO;
    }

    private SlotAction RefreshSlot(ActionButtonModel model, SlotData.Kind slot)
    {
        // Only the first choice is used; an empty list shows an empty, disabled button.
        var choices = m_player.inventory.GetSlotChoices(slot);
        return RefreshAction(model, choices.Count > 0 ? choices[0] : null);
    }

    private void RefreshReady(int index)
    {
        ActionButtonModel model = m_readyModels[index];
        ReadySlot readySlot = m_player.inventory.GetReadySlot(index);
        m_readyActions[index].slot = RefreshAction(model, readySlot.plunder);
        m_readyActions[index].autoUse = readySlot.autoUse;
    }

    private SlotAction RefreshAction(ActionButtonModel model, Plunder plunder)
    {
        SlotAction result = new SlotAction();
        result.action = null;
        result.damageEstimate = 0;

        if (plunder != null)
        {
            // The plunder is cast to SlotInterface for its display, and to ActionInterface to see
            // whether it can act.
            SlotInterface slot = plunder as SlotInterface;
            SlotDisplay display = slot.GetSlotDisplay(m_player.level);
            model.SetIcon(display.icon, display.material, Master.instance.uiMaterial, display.aspect, display.fill);

            result.action = slot as ActionInterface;
            BoolActive status = BoolActive.INACTIVE;
            Color backColor = m_backDisable;
            Color iconColor = m_iconDisable;

            Attributes playerAttributes = m_player.GetAttributes();
            // Target attributes are null when there is no target, and ActionAvailable receives
            // them that way.
            Attributes targetAttributes = m_target != null ? m_target.GetAttributes() : null;
            AssaultRollData rollData;
            AssaultDamageData damageData;

            if (result.action != null && result.action.ActionAvailable(m_player, playerAttributes, m_target, targetAttributes, out rollData, out damageData) == true)
            {
                result.damageEstimate = rollData.EstimateDamage(damageData);
                status = BoolActive.ACTIVE;
                // Self actions get the self back color and targeted actions get the target's
                // color; with no target and no self action, the back keeps the disabled color.
                if (result.action.selfAction == true)
                    backColor = m_backSelf;
                else if (m_target != null)
                    backColor = m_target.targetColor;
                iconColor = Color.white;
            }
            else
            {
                // An unavailable action is nulled so it is never chosen or triggered, though its
                // icon stays visible with disabled colors.
                result.action = null;
            }
            model.Refresh(status, backColor, iconColor, display.rate);
        }
        else
        {
            // An empty slot clears the icon and shows the button as inactive.
            model.SetIcon(null, null, null, null, 0.0f);
            model.Refresh(BoolActive.INACTIVE, m_backDisable, m_iconDisable, string.Empty);
        }
        return result;
    }
}
}
