/*
 * Builds the player-controlled character from a saved record and keeps it in step with the game
 * scene. Create runs InitializePlayer, which restores identity, places the biped model, derives
 * base and level attributes, loads the inventory and level equipment, and then sets hit points,
 * skin and sound. GetSave writes the same identity, experience and inventory back out. Effective
 * attributes are stacked as base, level, inventory and ongoing. Turn, move, damage, experience and
 * tutorial hooks report to GameScene so the HUD and action flow stay current.
 */
using System.Collections.Generic;
using UnityEngine;
using QuareVia;
using DraleLin;
using FunSound;

namespace Dungeon
{
    public class Player : Character, TutorialActor
    {
        /// <summary>
        /// AddExperience stops accepting experience once m_level reaches this value.
        /// </summary>
        public const int PLAYER_LEVEL_MAX = 10;
        
        protected const int MENU_TILE_LOOK = 29;
        protected const int MENU_TILE_INVENTORY = 25;
        protected const int MENU_TILE_POTION = 28;

        private const string PLAYER_LAYER = "Player";
        private const float MOVE_PATH_MAX = 32.0f;
    
        /// <summary>
        /// Sorting layer and order given to the level-up effect that AddExperience creates.
        /// </summary>
        private const string LEVEL_EFFECT_LAYER = "Drop";
        private const int LEVEL_EFFECT_ORDER = 200;

        private string m_playerName;
        private LineageData m_lineage;
        private BipedModel.Sex m_sex;
        private BipedModel.Hand m_hand;
        private VocationData m_vocation;
        private int m_level;
        private int m_experience;

        private BipedModel m_bipedModel;
        private SoundSource m_levelUpSource;
        private EffectAnim m_levelEffect;
        private Transform m_tutorialArrow;
        /// <summary>
        /// Map coordinates the tutorial arrow points toward; SetTutorialTarget treats Int2.ZERO as
        /// "no target".
        /// </summary>
        private Int2 m_tutorialTarget;
        private Inventory m_inventory;
        /// <summary>
        /// Global player tunes plus lineage traits; rebuilt only in InitializePlayer.
        /// </summary>
        private Attributes m_baseAttributes = new Attributes();
        /// <summary>
        /// Filled by the vocation each time the level is recomputed from total experience.
        /// </summary>
        private Attributes m_levelAttributes = new Attributes();

        /// <summary>
        /// Makes sure GameScene.PlayerKilled is reported only once, however often ReadyDestruction
        /// runs.
        /// </summary>
        private bool m_playerKilled;
        /// <summary>
        /// Pairs ListAdd with ListRemove so a double add or double remove is logged as a warning.
        /// </summary>
        private bool m_playerAdded;
        
        /// <summary>
        /// Protected so that instances come through Create, which registers the player only after
        /// initialization.
        /// </summary>
        protected Player()
        {
        }
    
        public BipedModel.Hand hand
        {
            get
            {
                return m_hand;
            }
        }
        
        public LineageData lineageData
        {
            get
            {
                return m_lineage;
            }
        }
        
        public VocationData vocationData
        {
            get
            {
                return m_vocation;
            }
        }
        
        public int experience
        {
            get
            {
                return m_experience;
            }
        }
        
        public Inventory inventory
        {
            get
            {
                return m_inventory;
            }
        }
        
        /// <summary>
        /// Reads the lineage, so it is valid only after InitializePlayer has set m_lineage.
        /// </summary>
        public override float targetRadius
        {
            get
            {
                return m_lineage.radius;
            }
        }
        
        /// <summary>
        /// Always reports true and ignores writes; InitializePlayer uses base.render to turn
        /// rendering on.
        /// </summary>
        protected override bool render
        {
            get
            {
                return true;
            }
            
            set
            {
            }
        }
    
        /// <summary>
        /// Fixed speed, not derived from attributes or equipment.
        /// </summary>
        protected override float moveSpeed
        {
            get
            {
                return 6.0f;
        }
    }
    
    /// <summary>
    /// ListAdd runs after InitializePlayer, so the player joins the piece list only once its model,
    /// attributes and inventory exist.
    /// </summary>
    public static Player Create(RoleLocation location, PlayerSave save)
    {
            Player player = new Player();
            player.InitializePlayer(location, save);
            player.ListAdd();
        
            return player;
    }
    
    protected void InitializePlayer(RoleLocation location, PlayerSave save)
    {
            // initialize player object
            m_playerName = string.IsNullOrEmpty(save.playerName) ? PlayerSave.PLAYER_NAME_DEFAULT : save.playerName;
            m_lineage = LineageData.GetLineage(save.lineage);
            // Enum.Parse throws if the saved sex or hand text does not name a member of the enum.
            m_sex = (BipedModel.Sex)System.Enum.Parse(typeof(BipedModel.Sex), save.sex);
            m_hand = (BipedModel.Hand)System.Enum.Parse(typeof(BipedModel.Hand), save.hand);
            m_vocation = VocationData.GetVocation(save.vocation);

            // setup player body
            m_bipedModel = Object.Instantiate(Master.instance.playerModel);
            InitializeCharacter(PLAYER_LAYER, location.position, m_bipedModel, m_lineage.scale, m_lineage.breadth);
            // The model is parented under renderParent only after InitializeCharacter has run with
            // it.
            m_bipedModel.transform.parent = renderParent.self.transform;
            m_bipedModel.transform.localPosition = Vector3.zero;
            // The 270-degree offset on the saved rotation matches the one ChangeFace uses, so
            // facing stays consistent after load.
            m_bipedModel.transform.eulerAngles = new Vector3(0, 0, location.rotation + 270);
            m_bipedModel.SetLayer(PLAYER_LAYER);
            m_bipedModel.SetHand(m_hand);

            // get base attributes
            m_baseAttributes.Clear();
            m_baseAttributes.TuneTraits(Master.instance.playerTunes);
            m_lineage.TuneTraits(m_baseAttributes);
            
            // get inventory and additional attributes
            m_inventory = new Inventory(this, save.plunders);
            List<Plunder> plunders = new List<Plunder>();
            m_experience = save.experience;
            // GetLevelFromExperience fills m_levelAttributes and appends the granted equipment to
            // plunders.
            m_level = m_vocation.GetLevelFromExperience(m_experience, m_levelAttributes, ref plunders);
            m_inventory.AddLevelEquipment(plunders);
            // Ready selections are restored after both saved items and level equipment are in the
            // inventory.
            m_inventory.SetReadySaves(save.readied);

            // setup overall health            
            SetupOverallHealth();

            // setup skin
            SetBipedSkin();

            // setup sound
            m_levelUpSource = Master.instance.CreateSource(container.self, Master.Effect.DUNGEON);

            // player is spawned
            base.render = true;
        }
        
        /// <summary>
        /// Experience is stored but the level is not; the level is derived again from experience on
        /// load.
        /// </summary>
        public PlayerSave GetSave()
        {
            PlayerSave save = new PlayerSave();
            save.playerName = m_playerName;
            save.lineage = m_lineage.name;
            save.sex = m_sex.ToString();
            save.hand = m_hand.ToString();
            save.vocation = m_vocation.name;
            save.experience = experience;
            save.plunders = m_inventory.GetSave();
            save.readied = m_inventory.GetReadySaves();
            return save;
        }

        /// <summary>
        /// The model, level effect and tutorial arrow are destroyed before base release; nulling
        /// each reference lets a repeated Release skip them.
        /// </summary>
        protected override void Release()
        {
            if (m_bipedModel != null)
            {
                Object.DestroyImmediate(m_bipedModel.gameObject);
                m_bipedModel = null;
            }
            
            if (m_levelEffect != null)
            {
                EffectAnim.Release(ref m_levelEffect);
            }

            if (m_tutorialArrow != null)
            {
                Object.DestroyImmediate(m_tutorialArrow.gameObject);
                m_tutorialArrow = null;
            }

            base.Release();
        }
        
        /// <summary>
        /// The base add runs even on a repeat call; the flag only produces a warning.
        /// </summary>
        protected override void ListAdd()
        {
            base.ListAdd();
            
            if (!m_playerAdded)
            {
                m_playerAdded = true;
            }
            else
            {
                Debug.LogWarning("Player not added: " + name);
            }
        }

        protected override void ListRemove()
        {
            if (m_playerAdded)
            {
                m_playerAdded = false;
            }
            else
            {
                Debug.LogWarning("Player not removed: " + name);
            }
        
            base.ListRemove();
        }
    
        /// <summary>
        /// When the potion has uses and the change would leave hit points at or below a quarter of
        /// the maximum, one use is spent and the change is replaced by a full refill. Example:
        /// maximum 40, current 12, hit of -3 gives 9, which is at or below 10, so points become 40
        /// - 12 = 28 and the player ends at 40. The quarter uses integer division, so a maximum of
        /// 41 also gives 10.
        /// </summary>
        public override void UpdateHitPoints(int points)
        {
            Potion potion = m_inventory.potion;
            if ((potion.uses > 0) && (hitPoints + points <= hitPointsMax/4))
            {
                potion.Add(-1);
                points = hitPointsMax - hitPoints;
                QueueHeart(points);
                GameScene.instance.PlaySound(GameScene.instance.GetSound(GameScene.Sounds.POTION_DRINK));
            }
            
            base.UpdateHitPoints(points);
            // The damage flash is given the potion uses left after any drink above.
            GameScene.instance.FlashDamageAlpha(hitPoints, hitPointsMax, potion.uses);
            GameScene.instance.UpdateHud();
        }

        public override string displayName
        {
            get
            {
                return m_playerName;
            }
        }

        /// <summary>
        /// An unexpected destruction state is logged but the death is still reported to GameScene.
        /// </summary>
        protected override void ReadyDestruction()
        {
            if (destroyReady)
            {
                Debug.LogError("ReadyDestruction piece already set to destruct");
            }
            else if (!destroyQueued)
            {
                Debug.LogWarning("ReadyDestruction piece not queued to destruct");
            }
        
            if (!m_playerKilled)
            {
                m_playerKilled = true;
                GameScene.instance.PlayerKilled();
            }
        }

        /// <summary>
        /// Pairs a degrade weight with one equipped gadget for QueueHit.
        /// </summary>
        struct DegradeChance
        {
            public int chance;
            public Gadget gadget;
        
            public DegradeChance(int chance, Gadget gadget)
            {
                this.chance = chance;
                this.gadget = gadget;
            }
        }
    
        /// <summary>
        /// The player is always shown. A true result from the level effect's UpdateCheck counts as
        /// queued work. When CheckUpdating reports nothing to do, the walk animation is stopped and
        /// false is returned.
        /// </summary>
        public override bool PieceUpdate(Int2 activeMin, Int2 activeMax)
        {
            SetShown(true);
            
            bool queued = false;
            
            if ((m_levelEffect != null) && EffectAnim.UpdateCheck(ref m_levelEffect))
            {
                queued = true;
            }
                
            if (CheckUpdating(queued))
            {
                UpdateTutorialDirection();
                return true;
            }
        
            // player is not moving
            m_bipedModel.SetMoving(false);
            return false;
        }

        /// <summary>
        /// Uses |= so the inventory still processes its turn even when the base already took an
        /// action.
        /// </summary>
        public override bool ProcessTurn()
        {
            bool actionTaken = base.ProcessTurn();
            actionTaken |= m_inventory.ProcessTurn();
            return actionTaken;
        }
        
        /// <summary>
        /// A self-target is rejected before the base handling, so no player action is reported for
        /// it.
        /// </summary>
        public override void HandleAssaultAction(Piece target, AssaultInterface assault)
        {
            if (target == GameScene.instance.player)
            {
                Debug.LogError("Player targeting player");
                return;
            }

            base.HandleAssaultAction(target, assault);
            GameScene.instance.PlayerActionTaken();
        }
        
        public override int level
        {
            get
            {
                return m_level;
            }
        }

        /// <summary>
        /// The layering order is base, level, inventory, then ongoing effects; SetupOverallHealth
        /// uses the same stack without ongoing effects, so those do not change maximum health.
        /// </summary>
        public override Attributes GetAttributes()
        {
            Attributes attributes = new Attributes(m_baseAttributes);
            attributes.TuneAttributes(m_levelAttributes);
            attributes.TuneAttributes(m_inventory.attributes);
            attributes.TuneAttributes(ongoingAttributes);
            return attributes;
        }

        /// <summary>
        /// Drops on the tile are picked up before the base end-of-move handling and before
        /// GameScene is told the action is complete.
        /// </summary>
        protected override void EndMove(Int2 pos)
        {
            CheckDrops();
            base.EndMove(pos);
            GameScene.instance.PlayerActionComplete();
        }

        /// <summary>
        /// Uses the same 270-degree offset as InitializePlayer.
        /// </summary>
        public override void ChangeFace(Int2 dir)
        {
            m_bipedModel.transform.eulerAngles = new Vector3(0, 0, GetFace(dir) + 270);
        }

        public override void HandleAspectAction(AspectInfo aspect, string animation, bool showTrail, AudioClip audio)
        {
            base.HandleAspectAction(aspect, animation, showTrail, audio);
            GameScene.instance.PlayerActionTaken();
        }

        /// <summary>
        /// Returns the step sound of the equipped boot; it returns null and logs an error when no
        /// boot is worn or the boot has no audio.
        /// </summary>
        protected override AudioClip HandleStep()
        {
            int index;
            Plunder plunder = inventory.GetSlotSelection(SlotData.Kind.BOOT, out index);
            AudioClip clip = null;
            
            if ((plunder != null) && (plunder is Boot))
            {
                clip = (plunder as Boot).stepAudio;
                if (clip == null)
                {
                    Debug.LogError("Player boot audio missing: " + plunder.name);
                }
            }
            else
            {
                Debug.LogError("Player not wearing boots");
            }
            
            return clip;
        }

        /// <summary>
        /// After the base hit, at most one equipped gadget may lose condition. Weights are a shield
        /// 40 (its canDegrade is not checked), another off-hand 5, armor 30, helmet 15, primary 10
        /// and boot 5, checked in that order. A roll of 0 to 99 walks the list, subtracting each
        /// weight it passes. Example: only armor and helmet can degrade, so a roll of 35 passes
        /// armor (35 - 30 = 5), and 5 &lt; 15 degrades the helmet. A roll of 50 degrades nothing.
        /// </summary>
        protected override void QueueHit(AspectInfo info, int points)
        {
            base.QueueHit(info, points);
            
            // check to degrade gadgets
            int index;
            Gadget helmet = inventory.GetSlotSelection(SlotData.Kind.HELMET, out index) as Gadget;
            Gadget armor = inventory.GetSlotSelection(SlotData.Kind.ARMOR, out index) as Gadget;
            Gadget boot = inventory.GetSlotSelection(SlotData.Kind.BOOT, out index) as Gadget;
            Gadget primary = inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out index) as Gadget;
            Gadget offHand = inventory.GetSlotSelection(SlotData.Kind.OFF_HAND, out index) as Gadget;
            int totalChance = 0;
            List<DegradeChance> gadgetChances = new List<DegradeChance>();
            
            if (offHand != null)
            {
                if (offHand is Shield)
                {
                    gadgetChances.Add(new DegradeChance(40, offHand));
                    totalChance += 40;
                }
                else if (offHand.canDegrade)
                {
                    gadgetChances.Add(new DegradeChance(5, offHand));
                    totalChance += 5;
                }
            }
            
            if ((armor != null) && (armor.canDegrade))
            {
                gadgetChances.Add(new DegradeChance(30, armor));
                totalChance += 30;
            }
            
            if ((helmet != null) && (helmet.canDegrade))
            {
                gadgetChances.Add(new DegradeChance(15, helmet));
                totalChance += 15;
            }
            
            if ((primary != null) && (primary.canDegrade))
            {
                gadgetChances.Add(new DegradeChance(10, primary));
                totalChance += 10;
            }

            if ((boot != null) && (boot.canDegrade))
            {
                gadgetChances.Add(new DegradeChance(5, boot));
                totalChance += 5;
            }

            if (gadgetChances.Count > 0)
            {
                // Unity's integer Random.Range excludes its upper bound, giving 0 to 99.
                int roll = Random.Range(0, 100);
                foreach (DegradeChance chance in gadgetChances)
                {
                    if (roll < chance.chance)
                    {
                        chance.gadget.DegradeCondition();
                        break;
                    }
                    roll -= chance.chance;
                }
            }
        }

        /// <summary>
        /// Int2.ZERO removes the arrow. Any other target creates the arrow once, reuses it, and
        /// points it right away.
        /// </summary>
        public void SetTutorialTarget(Int2 target)
        {
            if (target != Int2.ZERO)
            {
                if (m_tutorialArrow == null)
                {
                    m_tutorialArrow =  Object.Instantiate(GameScene.instance.tutorialDirection);
                    m_tutorialArrow.parent = renderParent.self.transform;
                    m_tutorialArrow.localPosition = Vector3.zero;
                }
                m_tutorialTarget = target;
                UpdateTutorialDirection();
            }
            else if (m_tutorialArrow != null)
            {
                Object.DestroyImmediate(m_tutorialArrow.gameObject);
                m_tutorialArrow = null;
            }
        }
        
        /// <summary>
        /// Experience accumulates, and the level is recomputed from the new total, which also
        /// refills m_levelAttributes. The maximum-level check uses the level from before this gain.
        /// </summary>
        public void AddExperience(int experience)
        {
            // do not add more experience if already level ten
            if (m_level >= PLAYER_LEVEL_MAX)
            {
                return;
            }
            
            // calculate new level
            List<Plunder> plunders = new List<Plunder>();
            int lastLevel = m_level;
            m_experience += experience;
            m_level = m_vocation.GetLevelFromExperience(m_experience, m_levelAttributes, ref plunders);
            
            // check for level up
            if (m_level > lastLevel)
            {
                // A level-up sets the maximum from the new level and fully heals the hero. This
                // goes through UpdateHitPoints, so the HUD refreshes as well.
                SetupOverallHealth();
                UpdateHitPoints(hitPointsMax - hitPoints);
                m_inventory.AddLevelEquipment(plunders);
                m_levelUpSource.Play(GameScene.instance.GetSound(GameScene.Sounds.LEVEL_UP));
                
                // Only a non-looping effect is created; a looping one is logged and skipped.
                if ((GameScene.instance.levelEffect != null) && !GameScene.instance.levelEffect.HasLoop())
                {
                    m_levelEffect = EffectAnim.Create(Int2.ZERO, GameScene.instance.levelEffect, LEVEL_EFFECT_LAYER, LEVEL_EFFECT_ORDER, renderParent.self.transform);
                }
                else if (GameScene.instance.levelEffect != null)
                {
                    Debug.LogError("Level effect loops");
                }
                else
                {
                    Debug.LogWarning("Level effect missing");
                }
                GameScene.instance.PlayerLevelUp();
            }
        }

        /// <summary>
        /// Ignored while a move is already under way (m_moveDir not zero). A zero direction only
        /// stops the walk animation.
        /// </summary>
        public void DoMoveAction(Int2 dir)
        {
            if (m_moveDir == Int2.ZERO)
            {
                if (dir != Int2.ZERO)
                {
                    m_moveDir = dir;
                    m_bipedModel.SetMoving(true);
                    StartMove();
                    
                    // stop victim walk
                    GameScene.instance.PlayerMoveStarted();
                }
                else
                {
                    m_bipedModel.SetMoving(false);
                }
            }
        }
    
        /// <summary>
        /// An empty armor or boot slot falls back to the lineage body or leg sprites. An empty
        /// helmet or weapon slot makes no call, so the model's current sprites for those slots are
        /// not reset here.
        /// </summary>
        public void SetBipedSkin()
        {
            // lineage
            m_bipedModel.SetLineage(m_lineage.spriteLineage, m_sex);
            
            // helmet
            int index;
            Helmet helmet = inventory.GetSlotSelection(SlotData.Kind.HELMET, out index) as Helmet;
            if (helmet != null)
            {
                m_bipedModel.SetHelmet(helmet.bipedSprites, helmet.aspectData.aspectAnim);
            }
            
            // body
            Armor armor = inventory.GetSlotSelection(SlotData.Kind.ARMOR, out index) as Armor;
            if (armor != null)
            {
                m_bipedModel.SetArmor(armor.bipedSprites, m_sex, armor.aspectData.aspectAnim);
            }
            else
            {
                m_bipedModel.SetArmor(m_lineage.spriteBody, m_sex, null);
            }
            
            // boot
            Boot boot = inventory.GetSlotSelection(SlotData.Kind.BOOT, out index) as Boot;
            if (boot != null)
            {
                m_bipedModel.SetBoot(boot.bipedSprites, boot.aspectData.aspectAnim);
            }
            else
            {
                m_bipedModel.SetBoot(m_lineage.spriteLegs, null);
            }
            
            // weapons
            Primary primary = inventory.GetSlotSelection(SlotData.Kind.PRIMARY, out index) as Primary;
            if (primary != null)
            {
                m_bipedModel.SetPrimaryWeapon(primary.bipedSprites, primary.aspectData);
            }
            
            OffHand offhand = inventory.GetSlotSelection(SlotData.Kind.OFF_HAND, out index) as OffHand;
            if (offhand != null)
            {
                m_bipedModel.SetOffHandWeapon(offhand.bipedSprites, offhand.aspectData);
            }
        }
        
        /// <summary>
        /// Maximum hit points are the health trait times the global scale. Example: health 8 and a
        /// scale of 5 give 40. Ongoing effects are left out.
        /// </summary>
        private void SetupOverallHealth()
        {
            Attributes attributes = new Attributes(m_baseAttributes);
            attributes.TuneAttributes(m_levelAttributes);
            attributes.TuneAttributes(m_inventory.attributes);
            int health = attributes.GetTrait(TraitInfo.Kind.HEALTH);
            SetHitPoints(health * Master.instance.hitPointScale);
        }

        /// <summary>
        /// Vector3.Angle gives an unsigned 0 to 180 degrees from up. It is negated when the target
        /// lies to the right, so the z rotation turns clockwise. Example: a target straight to the
        /// right gives 90, which becomes -90.
        /// </summary>
        private void UpdateTutorialDirection()
        {
            if (m_tutorialArrow != null)
            {
                Vector3 vector = renderParent.self.transform.position;
                float angle = Vector3.Angle(Vector3.up, new Vector3(m_tutorialTarget.x - vector.x, m_tutorialTarget.y - vector.y, 0));
                angle *= m_tutorialTarget.x > vector.x ? -1 : 1;
                m_tutorialArrow.eulerAngles = new Vector3(0, 0, angle);
            }
        }

        /// <summary>
        /// Any drop picked up at the current map position goes into the inventory and may trigger
        /// pickup tutorials.
        /// </summary>
        private void CheckDrops()
        {
            Drop drop = Drop.Pickup(mapPosition);
            if (drop != null)
            {
                m_inventory.AddDrop(drop);
                GameScene.instance.CheckPickupTutorials(drop);
            }
        }
    }
}
