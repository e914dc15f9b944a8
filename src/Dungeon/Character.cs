/*
 * Base class for board pieces that step tile by tile, show hit popups, fight, and carry ongoing
 * aspects. Each frame, PieceUpdate calls CheckUpdating, which advances the hit popup queue, shot
 * and hit effects, the movement lerp and, once destruction is queued, a spinning shrink before
 * ReadyDestruction. An assault begins in HandleAssaultAction, which stores the target and data and
 * then lets the attack animation's AttackStart, AttackPeak and AttackEnd events drive the
 * handlers, or calls them in that order when no animation starts. Static lists hold every added
 * character and the shown ones; ValidMovePosition spaces moves against the shown ones.
 */
using UnityEngine;
using System.Collections.Generic;
using QuareVia;

namespace Dungeon
{
	public abstract class Character : Piece
	{
		/// <summary>
		/// Footstep sources are used in turn; HandleAnimationEvent wraps the index back to 0 at
		/// this count.
		/// </summary>
		const int STEP_SOUNDS_MAX = 2;
		
		/// <summary>
		/// Supplies the d20 roll in HandleAttackPeak.
		/// </summary>
		System.Random m_randRoll;
		/// <summary>
		/// ZERO means standing still; a nonzero value is the one-tile step that StartMove and
		/// DoMove carry out.
		/// </summary>
		protected Int2 m_moveDir = Int2.ZERO;
		AnimationModel m_animationModel;
		int m_hitPoints;
		int m_hitPointsMax;
		HitAnim m_hitAnim;
		/// <summary>
		/// Pending popups wait here while m_hitAnim plays, so only one shows at a time.
		/// </summary>
		Queue<HitAnim.Data> m_hitAnims = new Queue<HitAnim.Data>();
		List<AspectOngoing> m_ongoing = new List<AspectOngoing>();
		/// <summary>
		/// Sum of the attribute tunes of the current ongoing aspects; ProcessTurn and AddOngoing
		/// clear and rebuild it.
		/// </summary>
		Attributes m_ongoingAttributes = new Attributes();
		Vector3 m_moveStartPos;
		Vector3 m_moveEndPos;
		/// <summary>
		/// Step progress from 0 to 1, fed to the lerp between the two positions above.
		/// </summary>
		float m_moveTime;
		/// <summary>
		/// True while an aspect animation plays, so the attack event handlers skip all assault
		/// logic.
		/// </summary>
		bool m_attackIgnore;
		Character m_attackTarget;
		AssaultInterface m_attackAssault;
		AssaultData m_attackAssaultData;
		AssaultSkill m_attackAssaultSkill;
		EffectAnim m_shootEffect;
		EffectAnim m_assaultEffect;

		FunSound.SoundSource m_attackSource;	// Character and effect hit
		FunSound.SoundSource m_weaponSource;	// Weapon sound effects
		FunSound.SoundSource m_ongoingSource;	// Ongoing effect
		FunSound.SoundSource[] m_stepSources;	// Footsteps
		int m_stepSourceIndex;

		/// <summary>
		/// Shrink factor for the death animation, counting down from 1 to 0.
		/// </summary>
		float m_deathScale = 1.0f;
		bool m_updating;

		protected Character() { }

		public abstract int level { get; }
		protected abstract float moveSpeed { get; }
		public abstract void ChangeFace(Int2 dir);

		static List<Character> s_characters = new List<Character>();
		/// <summary>
		/// Subset of s_characters that is currently shown; only these block moves.
		/// </summary>
		static List<Character> s_showCharacters = new List<Character>();
		
		protected void InitializeCharacter(string name, Int2 pos, AnimationModel model, float scale, float breadth)
		{
			InitializePiece(name, pos);

			m_randRoll = new System.Random();
			m_animationModel = model;
			// HandleAnimationEvent receives the model's named animation events.
			m_animationModel.Initialize(scale, breadth, HandleAnimationEvent);
			m_deathScale = 1.0f;
			m_moveDir = Int2.ZERO;

			// Three separate sources let a hit, a weapon sound and an ongoing sound play together
			// without cutting each other off.
			m_attackSource = Master.instance.CreateSource(container.self, Master.Effect.ATTACK);
			m_weaponSource = Master.instance.CreateSource(container.self, Master.Effect.ATTACK);
			m_ongoingSource = Master.instance.CreateSource(container.self, Master.Effect.ATTACK);
			m_stepSources = Master.instance.CreateSources(container.self, Master.Effect.STEP, STEP_SOUNDS_MAX);
			m_stepSourceIndex = 0;
		}
		protected void SetHitPoints(int hitPointsMax)
		{
			// A character starts at full health.
			m_hitPoints = m_hitPointsMax = hitPointsMax;
		}
		protected override void Release()
		{
			if(m_hitAnim != null) HitAnim.Release(ref m_hitAnim);
			if(m_shootEffect != null) EffectAnim.Release(ref m_shootEffect);
			if(m_assaultEffect != null) EffectAnim.Release(ref m_assaultEffect);
			foreach(AspectOngoing ongoing in m_ongoing) ongoing.Release();
			m_ongoing.Clear();
			
			base.Release();
		}

		/// <summary>
		/// Keeps a character from entering s_characters twice.
		/// </summary>
		bool m_characterAdded;
		protected override void ListAdd()
		{
			base.ListAdd();

			if(!m_characterAdded)
			{
				s_characters.Add(this);
				m_characterAdded = true;
			}
			else Debug.LogWarning("Character not added: "+name);
		}
		protected override void ListRemove()
		{
			if(shown)
			{
				s_showCharacters.Remove(this);
				if(!m_characterAdded) Debug.LogWarning("Character shown but not added: "+name);
			}
			if(m_characterAdded)
			{
				s_characters.Remove(this);
				m_characterAdded = false;
			}
			else Debug.LogWarning("Character not removed: "+name);

			base.ListRemove();
		}
		
		public int hitPoints { get { return m_hitPoints; } }
		public int hitPointsMax { get { return m_hitPointsMax; } }
		public override void UpdateHitPoints(int points)
		{
			// Clamped to 0..max: 5 of 20 with -8 gives 0 and queues destruction; 15 of 20 with +30
			// gives 20.
			m_hitPoints = Mathf.Clamp(m_hitPoints+points,0,m_hitPointsMax);
			if(hitPoints<=0) QueueDestruction();
		}
		/// <summary>
		/// Returns a copy, so callers cannot change the list.
		/// </summary>
		public AspectOngoing[] ongoing { get { return m_ongoing.ToArray(); } }
		protected Attributes ongoingAttributes { get { return m_ongoingAttributes; } }

		public override bool isUpdating { get { return m_updating; } }

		public override bool PieceUpdate(Int2 showMin, Int2 showMax)
		{
			base.PieceUpdate(showMin,showMax);
			return CheckUpdating(false);
		}
		protected override void SetShown(bool show)
		{
			if(show && !shown)
			{
				s_showCharacters.Add(this);
			}
			else if(!show && shown)
			{
				s_showCharacters.Remove(this);
			}
			
			base.SetShown(show);
		}
		/// <summary>
		/// Returns whether the character still needs per-frame updates; the argument seeds the
		/// result so subclasses can force it to true.
		/// </summary>
		protected bool CheckUpdating(bool updating)
		{
			const bool ALWAYS = true;
			m_updating = updating;
			// Once destruction is ready, nothing else is advanced.
			if(destroyReady) return m_updating;

			if(m_hitAnim != null) HitAnim.UpdateCheck(ref m_hitAnim);
			// When the current popup finishes, the next queued one starts.
			if(m_hitAnim==null && m_hitAnims.Count>0)
			{
				m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
			}
			
			// An attack or aspect animation in progress keeps the character updating until
			// HandleAttackEnd clears it.
			if(m_attackTarget != null) m_updating |= ALWAYS;
			else if(m_attackIgnore) m_updating |= ALWAYS;
			
			if(m_shootEffect != null)
			{
				if(m_attackTarget!=null)
				{
					// The shot tracks the target in map units: with self at (2,3) and target at
					// (5,3), it sits at (3,0,0).
					float x = m_attackTarget.mapPosition.x - mapPosition.x;
					float y = m_attackTarget.mapPosition.y - mapPosition.y;
					m_shootEffect.transform.localPosition = new Vector3(x,y,0);
				}
				if(EffectAnim.UpdateCheck(ref m_shootEffect)) m_updating |= ALWAYS;
			}
			if(m_assaultEffect != null && EffectAnim.UpdateCheck(ref m_assaultEffect)) m_updating |= ALWAYS;

			// A dying character no longer moves; the shrink starts only after effects and attacks
			// have finished.
			if(!destroyQueued)
			{
				m_updating |= DoMove();
			}
			else if(!m_updating)
			{
				if(m_deathScale > 0.0f)
				{
					// At 1.5 per second the shrink takes about 0.67 s, and the 720*scale rotation
					// unwinds two full turns as it goes.
					m_deathScale = Mathf.Max(m_deathScale-Time.deltaTime*1.50f,0.0f);
					renderParent.scale = new Vector3(m_deathScale,m_deathScale,1.0f);
					renderParent.eulerAngles = new Vector3(0,0,720.0f*m_deathScale);
					m_updating = ALWAYS;
				}
				else ReadyDestruction();
			}

			return m_updating;
		}
		
		public override void HandleAssaultAction(Piece target, AssaultInterface assault)
		{
			if(target==null)
			{
				Debug.LogError(name+" target empty");
				return;
			}
			if(!(target is Character))
			{
				Debug.LogError(name+" target not character");
				return;
			}
			if(assault==null)
			{
				Debug.LogError(name+" assault empty");
				return;
			}
			// Assaults without data for this level are rejected before any state is stored.
			if(assault.GetAssaultData(level)==null)
			{
				Debug.LogError(name+" assault data empty");
				return;
			}
			
			m_attackTarget = target as Character;
			m_attackAssault = assault;
			m_attackAssaultData = m_attackAssault.GetAssaultData(level);
			m_attackAssaultSkill = m_attackAssault.GetSkillBoost(level);
			// Uses the Piece overload, which turns toward the target's map position.
			ChangeFace(m_attackTarget);

			bool started = false;
			string animation;
			bool showTrail;
			if(m_animationModel != null && m_attackAssault.GetAnimation(out animation,out showTrail))
			{
				if(m_animationModel.TriggerAttack(animation,showTrail)) started = true;
				else Debug.LogError(name + " assault animation failed: " + m_attackAssault.name);
			}
			else Debug.LogWarning(name + " assault animation empty: " + m_attackAssault.name);
			
			// Without an animation, the three handlers run at once, so the assault still resolves
			// and AssaultComplete is still called.
			if(!started)
			{
				HandleAttackStart();
				HandleAttackPeak();
				HandleAttackEnd();
			}
		}

		/// <summary>
		/// Once per turn, each ongoing aspect checks IsComplete against the current attributes;
		/// finished ones are dropped, the rest tune the rebuilt attributes, and damage from either
		/// case becomes a hit. Returns true if any were dropped.
		/// </summary>
		public virtual bool ProcessTurn()
		{
			int count = m_ongoing.Count;
			int index = 0;
			bool dispelled = false;

			m_ongoingAttributes.Clear();
			while(index<count)
			{
				// Info is read before RemoveAt so the hit can still name the aspect.
				AspectInfo aspect = m_ongoing[index].info;
				int damage;
				if(m_ongoing[index].IsComplete(GetAttributes(),out damage))
				{
					m_ongoing.RemoveAt(index);
					dispelled = true;
					// The index stays put because the next entry has shifted into this slot.
					count--;
				}
				else
				{
					m_ongoing[index].TuneAttributes(m_ongoingAttributes);
					index++;
				}

				if(damage>0) QueueHit(aspect,-damage);
			}
			return dispelled;
		}
		public virtual void ChangeFace(Piece piece)
		{
			if(piece != null) ChangeFace(mapPosition.DirectionTo(piece.mapPosition));
			else Debug.LogWarning("Change face piece null");
		}
		/// <summary>
		/// Refused while another aspect or an assault is in progress; the aspect is added even if
		/// no animation or audio plays.
		/// </summary>
		public virtual void HandleAspectAction(AspectInfo aspect, string animation, bool showTrail, AudioClip audio)
		{
			if(m_attackIgnore)
			{
				Debug.LogError("Aspect action in progress");
				return;
			}
			if(m_attackAssault != null)
			{
				Debug.LogError("Aspect assault action in progress");
				return;
			}
			if(aspect==null)
			{
				Debug.LogError(name+" action aspect missing");
				return;
			}

			AddOngoing(aspect);

			if(m_animationModel != null && !string.IsNullOrEmpty(animation))
			{
				// Set before triggering, cleared again on failure or in HandleAttackEnd.
				m_attackIgnore = true;
				if(m_animationModel.TriggerAttack(animation,showTrail))
				{
				}
				else
				{
					Debug.LogError(name + " aspect animation failed: " + aspect.name);
					m_attackIgnore = false;
				}
			}
			else Debug.LogWarning(name + " ongoing animation empty: " + aspect.name);

			if(audio!=null) m_ongoingSource.Play(audio);
			else Debug.LogWarning(name + " ongoing audio empty: " + aspect.name);
		}
		
		protected virtual bool IsMoving()
		{
			return m_moveDir != Int2.ZERO;
		}
		/// <summary>
		/// Adds deltaTime*moveSpeed to the progress, so a speed of 4 crosses a tile in 0.25 s; the
		/// map position is committed only when progress reaches 1.
		/// </summary>
		protected virtual bool DoMove()
		{
			if(!IsMoving()) return false;

			m_moveTime += Time.deltaTime*moveSpeed;
			// Lerp clamps past 1, so an overshooting frame lands exactly on the end tile.
			container.position = Vector3.Lerp(m_moveStartPos,m_moveEndPos,m_moveTime);
			ChangeFace(m_moveDir);

			if(m_moveTime >= 1.0f)
			{
				m_mapPos += m_moveDir;
				m_moveDir = Int2.ZERO;
				EndMove(m_mapPos);
				m_moveTime = 0;
			}

			return true;
		}
		/// <summary>
		/// Call after setting m_moveDir; records world positions of the start and end tiles and
		/// resets progress.
		/// </summary>
		protected virtual bool StartMove()
		{
			if(m_moveDir==Int2.ZERO) return false;
			m_moveStartPos = SpriteTile.Tile.GetWorldPosition(m_mapPos);
			m_moveEndPos = SpriteTile.Tile.GetWorldPosition(m_mapPos+m_moveDir);
			m_moveTime = 0;
			return true;
		}
		protected virtual void EndMove(Int2 pos)
		{
			if(pos != m_mapPos) Debug.LogWarning("EndMove position and map position mismatch");
		}

		/// <summary>
		/// Angle in degrees from +x toward +y: (1,1) gives 45, (-1,0) gives 180, (0,-1) gives 270;
		/// ZERO falls to the last branch and also gives 270.
		/// </summary>
		protected float GetFace(Int2 dir)
		{
			float face;
			if(dir.x>0)
			{
				if(dir.y>0) face = 45.0f;
				else if(dir.y<0) face = 315.0f;
				else face = 0;
			}
			else if(dir.x<0)
			{
				if(dir.y>0) face = 135.0f;
				else if(dir.y<0) face = 225.0f;
				else face = 180.0f;
			}
			else
			{
				if(dir.y>0) face = 90.0f;
				else face = 270.0f;
			}
			return face;
		}

		protected virtual void HandleAnimationEvent(string eventName)
		{
			if(eventName == "Step")
			{
				AudioClip stepAudio = HandleStep();
				// Two sources alternate so a new step does not cut off the previous one.
				m_stepSources[m_stepSourceIndex].Play(stepAudio);
				if(++m_stepSourceIndex >= STEP_SOUNDS_MAX) m_stepSourceIndex = 0;
			}
			else if(eventName == "AttackStart") HandleAttackStart();
			else if(eventName == "AttackPeak") HandleAttackPeak();
			else if(eventName == "AttackEnd") HandleAttackEnd();
		}
		protected virtual AudioClip HandleStep() { return null; }
		/// <summary>
		/// Spawns the shot effect under this character's render parent; CheckUpdating then steers
		/// it toward the target.
		/// </summary>
		protected virtual void HandleAttackStart()
		{
			if(m_attackIgnore) return;

			if(m_attackAssault==null)
			{
				Debug.LogError("Attack start assault missing");
				return;
			}
			if(m_attackAssaultData==null)
			{
				Debug.LogError("Attack start assault data missing: " + m_attackAssault.name);
				return;
			}

			m_shootEffect = m_attackAssaultData.PlayShoot(renderParent.self.transform);
		}
		/// <summary>
		/// Resolves the blow: damaging hits go to the target as negative points, ongoing aspects
		/// attach to it, and any hit also applies the skill boost aspects (attack aspect on the
		/// target, defense aspect on self) and plays the hit effect; no hits plays the miss sound
		/// and a MISS popup.
		/// </summary>
		protected virtual void HandleAttackPeak()
		{
			if(m_attackIgnore) return;

			if(m_attackAssault==null)
			{
				Debug.LogError("Attack start assault missing");
				return;
			}
			if(m_attackAssaultData==null)
			{
				Debug.LogError("Attack start assault data missing: " + m_attackAssault.name);
				return;
			}

			Attributes attacker = GetAttributes();
			Attributes defender = m_attackTarget.GetAttributes();
			// Next's upper bound is exclusive, so the roll is 1 to 20.
			int roll = m_randRoll.Next(1,20+1);
			AssaultData hitEffectData;
			List<AssaultHit> hits = m_attackAssaultData.Attack(m_attackAssault,level,attacker,roll,defender,out hitEffectData);

			foreach(AssaultHit hit in hits)
			{
				if(hit.damage > 0) m_attackTarget.QueueHit(hit.aspect,-hit.damage);
				else if(!hit.aspect.isOngoing) Debug.LogError("Assault hit had no damage or effect: "+m_attackAssault.name);
				if(hit.aspect.isOngoing) m_attackTarget.AddOngoing(hit.aspect);
			}
			if(hits.Count > 0)
			{
				if(m_attackAssaultSkill != null)
				{
					if(m_attackAssaultSkill.attackAspect != null)
					{
						if(m_attackAssaultSkill.attackAspect.isOngoing) m_attackTarget.AddOngoing(m_attackAssaultSkill.attackAspect);
						else Debug.LogError("Hit skill attack aspect not ongoing: " + m_attackAssault.name);
					}
					if(m_attackAssaultSkill.defenseAspect != null)
					{
						if(m_attackAssaultSkill.defenseAspect.isOngoing) AddOngoing(m_attackAssaultSkill.defenseAspect);
						else Debug.LogError("Hit skill defense aspect not ongoing: " + m_attackAssault.name);
					}
				}
				
				// Stored on the target so the target's own CheckUpdating advances it.
				m_attackTarget.m_assaultEffect = hitEffectData.PlayHit(m_attackTarget.renderParent.self.transform,m_attackSource);
				if(hitEffectData != m_attackAssaultData)
				{
					// When the hit effect comes from other data, the weapon's own hit sound also
					// plays, at 0.60.
					m_attackAssaultData.PlayHit(m_weaponSource,0.60f);
				}
			}
			else
			{
				m_attackAssaultData.PlayMiss(m_attackSource);
				// The popup waits in this character's queue but appears at the target's position.
				QueueMiss(m_attackTarget,"MISS",Color.black,Color.yellow);
			}
		}
		/// <summary>
		/// State is always cleared, even after an error, so the next action can start;
		/// AssaultComplete runs only for a real assault.
		/// </summary>
		protected virtual void HandleAttackEnd()
		{
			if(m_attackIgnore)
			{
			}
			else if(m_attackTarget==null || m_attackAssault==null)
			{
				Debug.LogError(name + " attack end unexpected");
			}
			else
			{
				m_attackAssault.AssaultComplete();
			}

			m_attackIgnore = false;
			m_attackTarget = null;
			m_attackAssault = null;
			m_attackAssaultData = null;
			m_attackAssaultSkill = null;
		}

		static AspectInfo s_heartAspect;
		protected void QueueHeart(int points)
		{
			// Heal popup only; hit points are not changed here.
			m_hitAnims.Enqueue(new HitAnim.Data(mapPosition,points,Color.white,Color.black,GameScene.instance.healIcon));
			if(m_hitAnim == null) m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
		}
		/// <summary>
		/// The health aspect is looked up once and kept in a static.
		/// </summary>
		AspectInfo CachedHeartInfo()
		{
			if(s_heartAspect == null) s_heartAspect = Master.instance.aspectHealth;
			return s_heartAspect;
		}
		/// <summary>
		/// Applies the points first, then queues the popup; negative points are damage. A null
		/// aspect falls back to the health aspect.
		/// </summary>
		protected virtual void QueueHit(AspectInfo info, int points)
		{
			UpdateHitPoints(points);
			if(info==null)
			{
				info = CachedHeartInfo();
				Debug.LogWarning("Hit aspect null");
			}
			m_hitAnims.Enqueue(new HitAnim.Data(mapPosition,points,info));
			if(m_hitAnim == null) m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
		}
		protected void QueueMiss(Character target, string text, Color shadowColor, Color textColor)
		{
			m_hitAnims.Enqueue(new HitAnim.Data(target.mapPosition,text,shadowColor,textColor));
			if(m_hitAnim == null) m_hitAnim = HitAnim.Create(m_hitAnims.Dequeue());
		}
		
		protected bool ValidPathPosition(PathStep pos)
		{
			return pos is MapPathStep && ValidMovePosition((pos as MapPathStep).pos);
		}
		/// <summary>
		/// Rejects tiles whose collider bits match the mask, and tiles closer to another shown
		/// character than the sum of radii less 0.05; with radii 0.5 and 0.5, any distance below
		/// 0.95 blocks.
		/// </summary>
		public bool ValidMovePosition(Int2 pos)
		{
			if((SpriteTile.Tile.GetColliders(pos) & 8223)!=0) return false;
			foreach(Character character in s_showCharacters)
			{
				if(character != this)
				{
					float dist = pos.PathDistanceTo(character.mapPosition);
					if(dist < (targetRadius+character.targetRadius-0.05)) return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// The attributes are rebuilt over all current aspects. An aspect already present restarts
		/// its intervals instead of stacking; a new one is added and its damage is returned. The
		/// HUD is refreshed in both cases.
		/// </summary>
		int AddOngoing(AspectInfo aspect)
		{
			bool repeat = false;
			int immediate = 0;

			m_ongoingAttributes.Clear();
			for(int index=0 ; index<m_ongoing.Count ; index++)
			{
				if(m_ongoing[index].info == aspect)
				{
					m_ongoing[index].RestartIntervals();
					repeat = true;
				}
				m_ongoing[index].TuneAttributes(m_ongoingAttributes);
			}
			if(!repeat)
			{
				AspectOngoing ongoing = new AspectOngoing(renderParent,aspect);
				ongoing.TuneAttributes(m_ongoingAttributes);
				m_ongoing.Add(ongoing);
				immediate = ongoing.info.ongoingData.damage;
			}

			GameScene.instance.UpdateHud();
			return immediate;
		}
		
		/// <summary>
		/// ("Attack",14,3,17) gives "Attack 17(14/3)".
		/// </summary>
		string FormatResult(string name, int roll, int tune, int final)
		{
			return name+" "+final+"("+roll+"/"+tune+")";
		}
	}
}
