/*
 * Drives a sprite-based character rig built from separate renderers for head, hair, torso, arms,
 * hands, held and attacking weapons, shoes and tail. A skin is applied through SetSkin, which sets
 * the sorting layer first so that the weapon setters can hand that layer to the trails they
 * create, then assigns sprites and materials part by part. Initialize resolves the breathing
 * animator layer, and the attack callbacks turn its weight off and back on. While an attack that
 * asked for a trail runs, Update moves each weapon's particle trail every frame between an
 * attacking hand and an effect transform.
 */
using UnityEngine;
using BipedArmor = SpriteTile.BipedArmor;

namespace Dungeon
{
	public class BipedModel : AnimationModel
	{
        /// <summary>
        /// Chooses the hair and upper torso sprite variants in SetLineage and SetArmor; any value
        /// other than FEMALE takes the male sprites.
        /// </summary>
        public enum Sex
        {
            MALE,
            FEMALE,
        }

        /// <summary>
        /// Read only by SetHand, which mirrors the whole rig for LEFT.
        /// </summary>
        public enum Hand
        {
            RIGHT,
            LEFT,
        }

        /// <summary>
        /// Name of the animator layer whose weight SetBreathe toggles; Initialize resolves it to an
        /// index.
        /// </summary>
        [SerializeField][Header("Layers")]
        private string m_breathe;
        
        /// <summary>
        /// Transform that SetHand mirrors and that the weapon setters pass to CreateTrail.
        /// </summary>
        [SerializeField][Header("Root")]
        private GameObject m_root;

        /// <summary>
        /// Each renderer below is one body, gear or weapon part; Blackout and SetLayer dereference
        /// every one of them, so all must be assigned, which is what Validate checks.
        /// </summary>
        [SerializeField][Header("Sprites")]
        private SpriteRenderer m_helmet;
        [SerializeField]
        private SpriteRenderer m_hair;
        [SerializeField]
        private SpriteRenderer m_head;
        [SerializeField]
        private SpriteRenderer m_torsoUpper;
        [SerializeField]
        private SpriteRenderer m_shoulderLeft;
        [SerializeField]
        private SpriteRenderer m_shoulderRight;
        [SerializeField]
        private SpriteRenderer m_armUpperLeft;
        [SerializeField]
        private SpriteRenderer m_armUpperRight;
        [SerializeField]
        private SpriteRenderer m_armLowerLeft;
        [SerializeField]
        private SpriteRenderer m_armLowerRight;

        /// <summary>
        /// Hand sprites for the holding pose; they come from the lineage, not from the weapon.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_handHoldLeft;
        [SerializeField]
        private SpriteRenderer m_handHoldRight;

        /// <summary>
        /// Receive the weapon's holdAbove and holdBelow sprites, the right ones from the primary
        /// weapon and the left ones from the off-hand weapon.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_weaponHoldAboveLeft;
        [SerializeField]
        private SpriteRenderer m_weaponHoldAboveRight;
        [SerializeField]
        private SpriteRenderer m_weaponHoldBelowLeft;
        [SerializeField]
        private SpriteRenderer m_weaponHoldBelowRight;

        /// <summary>
        /// Attacking hand renderers; their transforms are also the start points of the trails in
        /// Update.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_handAttackLeft;
        [SerializeField]
        private SpriteRenderer m_handAttackRight;

        /// <summary>
        /// Receive the weapon's attackAbove and attackBelow sprites, right from the primary weapon
        /// and left from the off-hand one.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_weaponAttackAboveLeft;
        [SerializeField]
        private SpriteRenderer m_weaponAttackAboveRight;
        [SerializeField]
        private SpriteRenderer m_weaponAttackBelowLeft;
        [SerializeField]
        private SpriteRenderer m_weaponAttackBelowRight;

        [SerializeField]
        private SpriteRenderer m_torsoLower;
        [SerializeField]
        private SpriteRenderer m_shoeLeft;
        [SerializeField]
        private SpriteRenderer m_shoeRight;

        [SerializeField]
        private SpriteRenderer m_tailA;
        [SerializeField]
        private SpriteRenderer m_tailB;
        [SerializeField]
        private SpriteRenderer m_tailC;

        /// <summary>
        /// End points of the trails: UpdateTrail places each trail between an attacking hand and
        /// one of these, copies this transform's rotation, and hides the trail while this object is
        /// inactive in the hierarchy.
        /// </summary>
        [SerializeField][Header("Effects")]
        private Transform m_effectObjectLeft;
        [SerializeField]
        private Transform m_effectObjectRight;

        /// <summary>
        /// Fallback material used when no aspect animation is given, for armor parts whose flag is
        /// off, and for every part in Blackout.
        /// </summary>
        [SerializeField][Header("Render")]
        private Material m_defaultMaterial;

        /// <summary>
        /// Sorting layer last passed to SetLayer; the weapon setters give it to each trail they
        /// create.
        /// </summary>
        private string m_layer;
        /// <summary>
        /// Animator layer index for breathing, or -1 when there is no animator, no layer name or
        /// the name was not found; SetBreathe does nothing while it is negative.
        /// </summary>
        private int m_breathingIndex;

        /// <summary>
        /// Set by AttackStart from its trail argument and cleared by AttackEnd; this one flag
        /// governs both trails.
        /// </summary>
        private bool m_showTrail;

        /// <summary>
        /// Trail for the primary weapon; SetPrimaryWeapon stops and destroys it before creating a
        /// replacement.
        /// </summary>
        private ParticleSystem m_primaryTrail;
        /// <summary>
        /// Fraction of the hand-to-effect distance at which the trail sits, taken from the aspect's
        /// positionScale.
        /// </summary>
        private float m_primaryTrailScale;

        /// <summary>
        /// Off-hand counterpart of the primary trail and its scale, replaced by SetOffHandWeapon.
        /// </summary>
        private ParticleSystem m_secondaryTrail;
        private float m_secondaryTrailScale;

        /// <summary>
        /// Checks the breathing layer name and then each renderer in a fixed order, logging only
        /// the first missing one and returning false; base.Validate runs only when all are present.
        /// For example, with hair and head both unassigned only the hair warning appears, and the
        /// head is reported on the next call after hair is assigned.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrEmpty(m_breathe))
            {
                Debug.LogWarning("BipedModel " + name + " breathe empty");
            }
            else if (m_helmet == null)
            {
                Debug.LogWarning("BipedModel " + name + " helmet empty");
            }
            else if (m_hair == null)
            {
                Debug.LogWarning("BipedModel " + name + " hair empty");
            }
            else if (m_head == null)
            {
                Debug.LogWarning("BipedModel " + name + " head empty");
            }
            else if (m_torsoUpper == null)
            {
                Debug.LogWarning("BipedModel " + name + " torso upper empty");
            }
            else if (m_shoulderLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoulder L empty");
            }
            else if (m_shoulderRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoulder R empty");
            }
            else if (m_armUpperLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm UL empty");
            }
            else if (m_armUpperRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm UR empty");
            }
            else if (m_armLowerLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm LL empty");
            }
            else if (m_armLowerRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " arm LR empty");
            }
            else if (m_handHoldLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand HL empty");
            }
            else if (m_handHoldRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand HR empty");
            }
            else if (m_weaponHoldAboveLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HAL empty");
            }
            else if (m_weaponHoldAboveRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HAR empty");
            }
            else if (m_weaponHoldBelowLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HBL empty");
            }
            else if (m_weaponHoldBelowRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon HBR empty");
            }
            else if (m_handAttackLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand AL empty");
            }
            else if (m_handAttackRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " hand AR empty");
            }
            else if (m_weaponAttackAboveLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon AAL empty");
            }
            else if (m_weaponAttackAboveRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon AAR empty");
            }
            else if (m_weaponAttackBelowLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon ABL empty");
            }
            else if (m_weaponAttackBelowRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " weapon ABR empty");
            }
            else if (m_torsoLower == null)
            {
                Debug.LogWarning("BipedModel " + name + " toso lower empty");
            }
            else if (m_shoeLeft == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoe L empty");
            }
            else if (m_shoeRight == null)
            {
                Debug.LogWarning("BipedModel " + name + " shoe R empty");
            }
            else if (m_tailA == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail A empty");
            }
            else if (m_tailB == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail B empty");
            }
            else if (m_tailC == null)
            {
                Debug.LogWarning("BipedModel " + name + " tail C empty");
            }
            else
            {
                return base.Validate();
            }
            return false;
        }

        /// <summary>
        /// Runs the base initialization before reading animator, then resolves the breathing layer.
        /// The index is reset to -1 first, so a call that finds no animator or no layer leaves no
        /// stale index from an earlier call.
        /// </summary>
        public override void Initialize(float scale, float breadth, AnimationModel.EventHandler eventHandler)
        {
            base.Initialize(scale, breadth, eventHandler);
            
            m_breathingIndex = -1;
            if (animator != null)
            {
                if (string.IsNullOrEmpty(m_breathe))
                {
                    Debug.LogWarning("BipedModel " + name + " breathe empty");
                }
                else
                {
                    // Animator.GetLayerIndex returns -1 for an unknown name, which the check below
                    // reports as an error.
                    m_breathingIndex = animator.GetLayerIndex(m_breathe);
                    if (m_breathingIndex < 0)
                    {
                        Debug.LogError("BipedModel " + name + " missing breathe layer " + m_breathe);
                    }
                }
            }
        }

        /// <summary>
        /// Tints every part black and puts back the default material, replacing any aspect material
        /// set by the skin setters. Those setters assign sprites and materials only, never colors,
        /// so the black tint remains after a later SetSkin.
        /// </summary>
        public override void Blackout()
        {
            m_helmet.color = Color.black;
            m_helmet.material = m_defaultMaterial;

            m_hair.color = Color.black;
            m_hair.material = m_defaultMaterial;

            m_head.color = Color.black;
            m_head.material = m_defaultMaterial;

            m_torsoUpper.color = Color.black;
            m_torsoUpper.material = m_defaultMaterial;

            m_shoulderLeft.color = Color.black;
            m_shoulderLeft.material = m_defaultMaterial;

            m_shoulderRight.color = Color.black;
            m_shoulderRight.material = m_defaultMaterial;

            m_armUpperLeft.color = Color.black;
            m_armUpperLeft.material = m_defaultMaterial;

            m_armUpperRight.color = Color.black;
            m_armUpperRight.material = m_defaultMaterial;

            m_armLowerLeft.color = Color.black;
            m_armLowerLeft.material = m_defaultMaterial;

            m_armLowerRight.color = Color.black;
            m_armLowerRight.material = m_defaultMaterial;

            m_handHoldLeft.color = Color.black;
            m_handHoldLeft.material = m_defaultMaterial;

            m_handHoldRight.color = Color.black;
            m_handHoldRight.material = m_defaultMaterial;

            m_weaponHoldAboveLeft.color = Color.black;
            m_weaponHoldAboveLeft.material = m_defaultMaterial;

            m_weaponHoldAboveRight.color = Color.black;
            m_weaponHoldAboveRight.material = m_defaultMaterial;

            m_weaponHoldBelowLeft.color = Color.black;
            m_weaponHoldBelowLeft.material = m_defaultMaterial;

            m_weaponHoldBelowRight.color = Color.black;
            m_weaponHoldBelowRight.material = m_defaultMaterial;

            m_handAttackLeft.color = Color.black;
            m_handAttackLeft.material = m_defaultMaterial;

            m_handAttackRight.color = Color.black;
            m_handAttackRight.material = m_defaultMaterial;

            m_weaponAttackAboveLeft.color = Color.black;
            m_weaponAttackAboveLeft.material = m_defaultMaterial;

            m_weaponAttackAboveRight.color = Color.black;
            m_weaponAttackAboveRight.material = m_defaultMaterial;

            m_weaponAttackBelowLeft.color = Color.black;
            m_weaponAttackBelowLeft.material = m_defaultMaterial;

            m_weaponAttackBelowRight.color = Color.black;
            m_weaponAttackBelowRight.material = m_defaultMaterial;

            m_torsoLower.color = Color.black;
            m_torsoLower.material = m_defaultMaterial;

            m_shoeLeft.color = Color.black;
            m_shoeLeft.material = m_defaultMaterial;

            m_shoeRight.color = Color.black;
            m_shoeRight.material = m_defaultMaterial;

            m_tailA.color = Color.black;
            m_tailA.material = m_defaultMaterial;

            m_tailB.color = Color.black;
            m_tailB.material = m_defaultMaterial;

            m_tailC.color = Color.black;
            m_tailC.material = m_defaultMaterial;
        }

        /// <summary>
        /// Applies one sorting layer to every part and stores it for trails that the weapon setters
        /// create later; trails that already exist are not touched here.
        /// </summary>
        public void SetLayer(string layer)
        {
            // An empty name falls back to Unity's built-in Default sorting layer, so the renderers
            // still receive a valid layer.
            if (string.IsNullOrEmpty(layer))
            {
                layer = "Default";
                Debug.LogError("BipedModel layer empty and defaulted");
            }
            m_layer = layer;

            m_helmet.sortingLayerName = m_layer;
            m_hair.sortingLayerName = m_layer;
            m_head.sortingLayerName = m_layer;
            m_torsoUpper.sortingLayerName = m_layer;
            m_shoulderLeft.sortingLayerName = m_layer;
            m_shoulderRight.sortingLayerName = m_layer;
            m_armUpperLeft.sortingLayerName = m_layer;
            m_armUpperRight.sortingLayerName = m_layer;
            m_armLowerLeft.sortingLayerName = m_layer;
            m_armLowerRight.sortingLayerName = m_layer;

            m_handHoldLeft.sortingLayerName = m_layer;
            m_handHoldRight.sortingLayerName = m_layer;

            m_weaponHoldAboveLeft.sortingLayerName = m_layer;
            m_weaponHoldAboveRight.sortingLayerName = m_layer;
            m_weaponHoldBelowLeft.sortingLayerName = m_layer;
            m_weaponHoldBelowRight.sortingLayerName = m_layer;

            m_handAttackLeft.sortingLayerName = m_layer;
            m_handAttackRight.sortingLayerName = m_layer;

            m_weaponAttackAboveLeft.sortingLayerName = m_layer;
            m_weaponAttackAboveRight.sortingLayerName = m_layer;
            m_weaponAttackBelowLeft.sortingLayerName = m_layer;
            m_weaponAttackBelowRight.sortingLayerName = m_layer;

            m_torsoLower.sortingLayerName = m_layer;
            m_shoeLeft.sortingLayerName = m_layer;
            m_shoeRight.sortingLayerName = m_layer;

            m_tailA.sortingLayerName = m_layer;
            m_tailB.sortingLayerName = m_layer;
            m_tailC.sortingLayerName = m_layer;

            // With no animator or an unresolved breathing index this call leaves the weights as
            // they are; Initialize must have found the layer first.
            SetBreathe(true);
        }

        /// <summary>
        /// Mirrors the rig about its root through the sign of the x scale: RIGHT gives 1 and LEFT
        /// gives -1, so left and right parts swap sides on screen without any sprite being
        /// reassigned. The y and z scales are forced to 1.
        /// </summary>
        public void SetHand(Hand hand)
        {
            m_root.transform.localScale = new Vector3((hand == Hand.RIGHT) ? 1f : -1f, 1f, 1f);
        }

        /// <summary>
        /// Applies a whole skin. SetLayer comes first because the weapon setters pass m_layer to
        /// CreateTrail. A null skin or an empty layer rejects the whole call with one logged error
        /// and changes nothing.
        /// </summary>
        public void SetSkin(BipedSkin skin, string layer)
        {
            if (skin == null || string.IsNullOrEmpty(layer))
            {
                Debug.LogError("BipedModel skin null");
            }
            else
            {
                SetLayer(layer);
                SetLineage(skin.lineage, skin.sex);
                SetHelmet(skin.helmet, skin.helmetAnim);
                SetArmor(skin.armor, skin.sex, skin.armorAnim);
                SetBoot(skin.boot, skin.bootAnim);
                SetPrimaryWeapon(skin.weaponPrimary, skin.weaponPrimaryTrail);
                SetOffHandWeapon(skin.weaponSecondary, skin.weaponSecondaryTrail);
            }
        }

        /// <summary>
        /// Sets the parts that belong to the lineage rather than to gear: head, hair chosen by sex,
        /// both hand poses and the three tail pieces. A null lineage logs an error and leaves the
        /// previous sprites in place.
        /// </summary>
        public void SetLineage(BipedLineage lineage, Sex sex)
        {
            if (lineage == null)
            {
                Debug.LogError("BipedModel lineage null");
            }
            else
            {
                m_head.sprite = lineage.head;
                m_hair.sprite = (sex == Sex.FEMALE) ? lineage.hairFemale : lineage.hairMale;
                m_handHoldLeft.sprite = lineage.handHoldLeft;
                m_handHoldRight.sprite = lineage.handHoldRight;
                m_handAttackLeft.sprite = lineage.handAttackLeft;
                m_handAttackRight.sprite = lineage.handAttackRight;
                m_tailA.sprite = lineage.tailA;
                m_tailB.sprite = lineage.tailB;
                m_tailC.sprite = lineage.tailC;
            }
        }

        /// <summary>
        /// Uses the aspect's material when one is given, otherwise the default. A helmet with
        /// showHair off hides the hair renderer, and a later helmet with showHair on shows it
        /// again.
        /// </summary>
        public void SetHelmet(BipedHelmet helmet, AspectAnimation aspect)
        {
            if (helmet == null)
            {
                Debug.LogError("BipedModel helmet null");
            }
            else
            {
                m_helmet.sprite = helmet.helmet;
                m_helmet.material = (aspect != null) ? aspect.spriteMaterial : m_defaultMaterial;

                m_hair.enabled = helmet.showHair;
            }
        }

        /// <summary>
        /// Each armor part uses the aspect material only when its own flag is set and otherwise
        /// gets the default. Example: with an aspect given, torsoUpperAnim true and
        /// shoulderLeftAnim false, the upper torso is animated and the left shoulder is plain; with
        /// no aspect every part is plain.
        /// </summary>
        public void SetArmor(BipedArmor armor, Sex sex, AspectAnimation aspect)
        {
            if (armor == null)
            {
                Debug.LogError("BipedModel armor null");
            }
            else
            {
                Material material = (aspect != null) ? aspect.spriteMaterial : m_defaultMaterial;

                m_torsoLower.sprite = armor.torsoLower;
                m_torsoLower.material = armor.torsoLowerAnim ? material : m_defaultMaterial;

                m_torsoUpper.sprite = (sex == Sex.FEMALE) ? armor.torsoUpperFemale : armor.torsoUpperMale;
                m_torsoUpper.material = armor.torsoUpperAnim ? material : m_defaultMaterial;

                m_shoulderLeft.sprite = armor.shoulderLeft;
                m_shoulderLeft.material = armor.shoulderLeftAnim ? material : m_defaultMaterial;

                m_armUpperLeft.sprite = armor.armUpperLeft;
                m_armUpperLeft.material = armor.armUpperLeftAnim ? material : m_defaultMaterial;

                m_armLowerLeft.sprite = armor.armLowerLeft;
                m_armLowerLeft.material = armor.armLowerLeftAnim ? material : m_defaultMaterial;

                m_shoulderRight.sprite = armor.shoulderRight;
                m_shoulderRight.material = armor.shoulderRightAnim ? material : m_defaultMaterial;

                m_armUpperRight.sprite = armor.armUpperRight;
                m_armUpperRight.material = armor.armUpperRightAnim ? material : m_defaultMaterial;

                m_armLowerRight.sprite = armor.armLowerRight;
                m_armLowerRight.material = armor.armLowerRightAnim ? material : m_defaultMaterial;
            }
        }

        /// <summary>
        /// Both shoes always share one material, because a boot carries no per-part flag.
        /// </summary>
        public void SetBoot(BipedBoot boot, AspectAnimation aspect)
        {
            if (boot == null)
            {
                Debug.LogError("BipedModel boot null");
            }
            else
            {
                Material material = (aspect != null) ? aspect.spriteMaterial : m_defaultMaterial;
                m_shoeLeft.sprite = boot.legLeft;
                m_shoeLeft.material = material;

                m_shoeRight.sprite = boot.legRight;
                m_shoeRight.material = material;
            }
        }

        /// <summary>
        /// Replaces the right-side weapon sprites and the primary trail. The old trail is stopped
        /// and destroyed first, even when the new weapon is null, so a null weapon removes the
        /// trail but keeps the previous sprites.
        /// </summary>
        public void SetPrimaryWeapon(BipedWeapon weapon, AspectRenderData aspect)
        {
            if (m_primaryTrail != null)
            {
                m_primaryTrail.Stop();
                // DestroyImmediate removes the old trail object at once, before any replacement is
                // created.
                UnityEngine.Object.DestroyImmediate(m_primaryTrail.gameObject);
                m_primaryTrail = null;
            }

            if (weapon == null)
            {
                Debug.LogError("BipedModel primary weapon null");
            }
            else
            {
                Material material = (aspect.aspectAnim != null) ? aspect.aspectAnim.spriteMaterial : m_defaultMaterial;

                m_weaponHoldAboveRight.sprite = weapon.holdAbove;
                m_weaponHoldAboveRight.material = material;

                m_weaponHoldBelowRight.sprite = weapon.holdBelow;
                m_weaponHoldBelowRight.material = material;

                m_weaponAttackAboveRight.sprite = weapon.attackAbove;
                m_weaponAttackAboveRight.material = material;

                m_weaponAttackBelowRight.sprite = weapon.attackBelow;
                m_weaponAttackBelowRight.material = material;

                // The trail starts hidden, and UpdateTrail activates it only during an attack that
                // asked for a trail. The scale is stored only when a trail exists, since
                // UpdateTrail ignores a null system.
                m_primaryTrail = aspect.CreateTrail(m_root.transform, m_layer);
                if (m_primaryTrail != null)
                {
                    m_primaryTrail.gameObject.SetActive(false);
                    m_primaryTrailScale = aspect.positionScale;
                }
            }
        }

        /// <summary>
        /// Mirror of SetPrimaryWeapon for the left-side weapon renderers and the secondary trail.
        /// </summary>
        public void SetOffHandWeapon(BipedWeapon weapon, AspectRenderData aspect)
        {
            if (m_secondaryTrail != null)
            {
                m_secondaryTrail.Stop();
                UnityEngine.Object.DestroyImmediate(m_secondaryTrail.gameObject);
                m_secondaryTrail = null;
            }

            if (weapon == null)
            {
                Debug.LogError("BipedModel secondary weapon null");
            }
            else
            {
                Material material = (aspect.aspectAnim != null) ? aspect.aspectAnim.spriteMaterial : m_defaultMaterial;

                m_weaponHoldAboveLeft.sprite = weapon.holdAbove;
                m_weaponHoldAboveLeft.material = material;

                m_weaponHoldBelowLeft.sprite = weapon.holdBelow;
                m_weaponHoldBelowLeft.material = material;

                m_weaponAttackAboveLeft.sprite = weapon.attackAbove;
                m_weaponAttackAboveLeft.material = material;

                m_weaponAttackBelowLeft.sprite = weapon.attackBelow;
                m_weaponAttackBelowLeft.material = material;

                m_secondaryTrail = aspect.CreateTrail(m_root.transform, m_layer);
                if (m_secondaryTrail != null)
                {
                    m_secondaryTrail.gameObject.SetActive(false);
                    m_secondaryTrailScale = aspect.positionScale;
                }
            }
        }

        /// <summary>
        /// Turns the breathing layer off for the attack and records whether the following Update
        /// calls should show trails.
        /// </summary>
        protected override void AttackStart(string animationName, bool trail)
        {
            base.AttackStart(animationName, trail);
            SetBreathe(false);

            m_showTrail = trail;
        }

        /// <summary>
        /// Restores breathing and clears the trail flag; UpdateTrail stops and hides any visible
        /// trail on the next frame.
        /// </summary>
        protected override void AttackEnd(string animationName)
        {
            base.AttackEnd(animationName);
            SetBreathe(true);

            m_showTrail = false;
        }

        /// <summary>
        /// A weight of 1 plays the breathing layer fully and 0 silences it.
        /// </summary>
        private void SetBreathe(bool breathe)
        {
            if (animator != null && m_breathingIndex >= 0)
                animator.SetLayerWeight(m_breathingIndex, breathe ? 1f : 0f);
        }

        /// <summary>
        /// Unity calls this every frame. The primary trail runs from the right attacking hand to
        /// the right effect object, and the secondary trail does the same on the left.
        /// </summary>
        private void Update()
        {
            UpdateTrail(m_primaryTrail, m_handAttackRight.transform, m_effectObjectRight, m_primaryTrailScale);
            UpdateTrail(m_secondaryTrail, m_handAttackLeft.transform, m_effectObjectLeft, m_secondaryTrailScale);
        }

        /// <summary>
        /// Shows the trail only while trails are wanted and the end object is active, starting it
        /// on the frame it turns on and stopping it once when either condition fails. While shown
        /// it sits at start + (end - start) * scale: with the hand at (0,0,0), the effect object at
        /// (2,0,0) and scale 0.5, the trail goes to (1,0,0), and scale 1 puts it on the effect
        /// object.
        /// </summary>
        private void UpdateTrail(ParticleSystem system, Transform start, Transform end, float scale)
        {
            if (system != null)
            {
                if (m_showTrail && end.gameObject.activeInHierarchy)
                {
                    // Play is called only on the frame the trail turns on, not on every frame it
                    // stays visible.
                    if (!system.gameObject.activeInHierarchy)
                    {
                        system.gameObject.SetActive(true);
                        system.Play();
                    }

                    system.transform.position = start.position + (end.position - start.position) * scale;
                    // The trail takes the effect object's rotation, not the hand's.
                    system.transform.rotation = end.rotation;
                }
                else if (system.gameObject.activeInHierarchy)
                {
                    system.Stop();
                    system.gameObject.SetActive(false);
                }
            }
        }
	}
}
