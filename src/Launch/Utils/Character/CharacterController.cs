/*
 * Drives a character's sprite animation by wrapping the SpriteAnimation and SpriteRenderer found
 * on a CharacterData's game object, and re-dispatches that animation's finish, pause, key-frame
 * and sound events as its own. The constructor links the data back to this controller, and Init
 * then fetches the two components and subscribes to their events. UpdateAnimation must follow Init
 * to load a CharacterAnimation's frames and settings, after which Play, Start, Pause and Stop
 * drive playback. Speed scales the loaded animation's frame rate. Destroy unsubscribes the
 * handlers.
 */
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Launch.Utils.Character.Data;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Civilization.Launch.Utils.Character
{
	public abstract class CharacterController : EventDispatcher
	{
		public string AnimationName { get; protected set; }

		protected CharacterData characterData;
		protected SpriteAnimation spriteAnimation;
		protected SpriteRenderer sprite;
		protected CharacterAnimation mAnimation;

		/// <summary>
		/// 控制移速的变量
		/// </summary>
		protected float _speed = 1;

		/// <summary>
		/// 移速
		/// </summary>
		public float Speed
		{
			get { return _speed; }
			protected set
			{
				// Storing the value first lets UpdateAnimation reuse it when no animation is
				// loaded yet.
				_speed = value;

				if (mAnimation != null && spriteAnimation != null)
				{
					// The base frame rate is scaled by speed and clamped to at least 1, e.g.
					// framerate 12 at speed 0.05 gives 0.6, truncated to 0, then raised to 1.
					var frame = (int) (mAnimation.framerate*Speed);
					spriteAnimation.framerate = frame < 1 ? 1 : frame;
				}
			}
		}

		/// <summary>
		/// 转向状态间隔时间
		/// </summary>
		protected float DireChangeLastTime;

		/// <summary>
		/// 是否正在播放动画
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (spriteAnimation != null)
					return spriteAnimation.isPlaying;

				return false;
			}
		}

		public CharacterController()
		{ }

		public CharacterController(CharacterData data)
		{
			if (data != null)
			{
				characterData = data;
				// Back reference so the data object can reach the controller that owns it.
				characterData.controller = this;
			}
		}

		public virtual void Init()
		{
			// On the first call sprite is usually still null, so this only resets alpha when a
			// renderer was already assigned.
			SetAlpha(1);

			if (characterData == null)
				return;

			spriteAnimation = characterData.GetComponent<SpriteAnimation>();
			sprite = characterData.GetComponent<SpriteRenderer>();

			// Finished and pause events share one handler, and the forwarded event keeps the
			// original type so listeners can tell them apart.
			spriteAnimation.AddEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_FINISHED, OnAnimationHandler);
			spriteAnimation.AddEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_PAUSE, OnAnimationHandler);
			spriteAnimation.AddEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_KEY, OnAnimationKeyHandler);
			spriteAnimation.AddEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_SOUND, OnAnimationSoundHandler);
		}

		/// <summary>
		/// 更新动画
		/// </summary>
		public bool UpdateAnimation(CharacterAnimation animation, AnimationSound sound)
		{
			if (animation != null)
			{
				// Both are set only after Init, so a null here means Init was skipped or found no
				// data.
				if (spriteAnimation != null && characterData != null)
				{
					mAnimation = animation;

					// Same scaling and clamp as the Speed setter, so a speed set before loading
					// still takes effect.
					int frame = (int)(animation.framerate * Speed);
					frame = frame < 1 ? 1 : frame;
					
					spriteAnimation.animationName = mAnimation.Name;
					spriteAnimation.sound = sound;
					spriteAnimation.frames = animation.Sprites;
					spriteAnimation.spriteBorder = animation.spriteBorder;
					spriteAnimation.spritePivot = animation.spritePivot;
					spriteAnimation.spriteRect = animation.spriteRect;
					spriteAnimation.framerate = frame;
					spriteAnimation.loop = animation.loop;
					spriteAnimation.ignoreTimeScale = characterData.ignoreTimeScale;
					spriteAnimation.keyEvent = animation.keyEvent;
					spriteAnimation.keyIndex = animation.keyIndex;
					spriteAnimation.defaultIndex = animation.defaultFrameIndex;

					// Shows the first frame at once; returns false when there are no frames or no
					// renderer, even though the animation settings were already applied.
					if (animation.Sprites != null && animation.Sprites.Length > 0 && sprite != null)
					{
						sprite.sprite = animation.Sprites[0];
						return true;
					}
				}
				else
				{
					LogHelper.LogWarning("Please confirm whether to call Init()");
				}
			}
			return false;
		}

		public override void Destroy()
		{
			// Handlers are removed after the base teardown, and the spriteAnimation reference
			// itself is kept.
			base.Destroy();

			sprite = null;

			if (spriteAnimation != null)
			{
				spriteAnimation.RemoveEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_FINISHED, OnAnimationHandler);
				spriteAnimation.RemoveEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_PAUSE, OnAnimationHandler);
				spriteAnimation.RemoveEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_KEY, OnAnimationKeyHandler);
				spriteAnimation.RemoveEventListener(DispatchEventDefine.SPRITE_ANIMATION_EVENT_SOUND, OnAnimationSoundHandler);
			}
		}

		protected virtual void OnAnimationSoundHandler(BubbleEventBase bEvent)
		{
			if (mAnimation != null)
			{
				// The sound comes from spriteAnimation, which UpdateAnimation set alongside
				// mAnimation.
				DispatchEvent(new SpriteAnimationSoundEvent(bEvent.type, spriteAnimation.sound));
			}
		}

		protected virtual void OnAnimationKeyHandler(BubbleEventBase bEvent)
		{
			if (mAnimation != null && characterData != null)
			{
				// Key index and value come from the currently loaded animation, so a key event
				// arriving before UpdateAnimation is dropped.
				DispatchEvent(new SpriteAnimationKeyEvent(bEvent.type, mAnimation.keyIndex, mAnimation.keyValue, characterData.gameObject));
			}
		}

		private void OnAnimationHandler(BubbleEventBase bEvent)
		{
			if (characterData != null)
			{
				DispatchEvent(new SpriteAnimationEvent(bEvent.type, this, characterData));
			}
		}

		/// <summary>
		/// 开始播放动画
		/// </summary>
		protected bool Play()
		{
			if (spriteAnimation != null)
			{
				// Rewinds before playing, whereas Start resumes from the current frame.
				spriteAnimation.ResetToBeginning();
				spriteAnimation.Play();
				return true;
			}
			else
			{
				LogHelper.LogWarning("CharacterController::Play spriteAnimation is null!");
				return false;
			}
		}

		/// <summary>
		/// 自动播放动画
		/// </summary>
		public virtual void AutoPlay()
		{ }

		/// <summary>
		/// 播放动画
		/// </summary>
		/// <param name="cpos">当前位置</param>
		/// <param name="tpos">目标位置</param>
		public virtual bool Play(Vector3 cpos, Vector3 tpos)
		{
			// The base versions play nothing and report false.
			return false;
		}

		/// <summary>
		/// 播放动画
		/// </summary>
		public virtual bool Play(string animtionName)
		{
			return false;
		}

		/// <summary>
		/// 继续
		/// </summary>
		public void Start()
		{
			if (spriteAnimation != null)
			{
				spriteAnimation.Play();
			}
			else
			{
				LogHelper.LogWarning("CharacterController::Play spriteAnimation is null!");
			}
		}

		/// <summary>
		/// 暂停动画
		/// </summary>
		public void Pause()
		{
			if (spriteAnimation != null)
			{
				spriteAnimation.Pause();
			}
			else
			{
				LogHelper.LogWarning("CharacterController::Play spriteAnimation is null!");
			}
		}

		/// <summary>
		/// 停止动画
		/// </summary>
		public void Stop()
		{
			if (spriteAnimation != null)
			{
				spriteAnimation.Stop();
			}
			else
			{
				LogHelper.LogWarning("CharacterController::Play spriteAnimation is null!");
			}
		}

		/// <summary>
		/// 重置
		/// </summary>
		public void Reset()
		{
			// Clears only the name; playback state is untouched.
			AnimationName = string.Empty;
		}

		/// <summary>
		/// 设置颜色
		/// </summary>
		public void SetColor(Color color)
		{
			if (sprite != null)
			{
				sprite.color = color;
			}
		}

		/// <summary>
		/// 设置排序层
		/// </summary>
		public void SetSortingLayerName(string layer)
		{
			if (sprite != null)
			{
				sprite.sortingLayerName = layer;
			}
		}

		public void SetOrderInLayer(int order)
		{
			if (sprite != null)
			{
				sprite.sortingOrder = order;
			}
		}

		/// <summary>
		/// 设置透明度
		/// </summary>
		public void SetAlpha(float value)
		{
			if (sprite != null)
			{
				// Color is a struct, so it is copied, changed and assigned back for the change to
				// reach the renderer.
				Color c = sprite.color;
				c.a = value;
				sprite.color = c;
			}
		}

		/// <summary>
		/// 设置动画速度
		/// </summary>
		public void SetSpeed(float speed)
		{
			Speed = speed;
		}

		protected Vector3 GetDirection(Vector3 tPos)
		{
			return tPos;
		}
	}
}
