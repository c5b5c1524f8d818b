/*
 * Controls a 2D player character as a state machine. Each action has an Init method that swaps the
 * _Update and _UpdateFixed delegates, and Start relays Unity's Update and FixedUpdate into
 * whichever delegates are current. UniRx collision and trigger streams set the grounded flag and,
 * by tag, switch to death, clear, mushroom, machine or hide handling. The public tap methods only
 * record input, which UpdateMove uses each frame. Death stores a _Revive closure holding the
 * pre-death tag and constraints, which Revive replays later. Warps and pipe warps run LeanTween
 * sequences that end by returning to InitMove.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using LansaNo.Utility;
using LansaNo.App.Manager;
using LansaNo.App.Event;
using LansaNo.App.Object;
using LansaNo.App.Scene;
using LansaNo.App.Action.Event;
using System.Collections.Generic;

namespace LansaNo.App.Action.Player
{
	/// <summary>
	/// Needs the four serialized components assigned and a Provider on the same GameObject, because
	/// Move writes to the Provider every frame.
	/// </summary>
	public class Player : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer _SpriteRenderer = null;
		[SerializeField] private Rigidbody2D _Rigid = null;
		[SerializeField] private Animator _Anim = null;
		[SerializeField] private Collider2D _Coll = null;

		/// <summary> レイヤー </summary>
		private int _Layer = 0;
		/// <summary> ソートレイヤー名 </summary>
		private string _SortingLayer = null;
		/// <summary> オーダー </summary>
		private int _OrderInLayer = 0;

		/// <summary> プロバイダ </summary>
		private Provider _Provider = null;

		/// <summary> 無敵 </summary>
		private bool _IsInvincible = false;

		/// <summary> クリアエフェクト用プレハブ </summary>
		[SerializeField] private GameObject _PrefabEffectClear = null;
		/// <summary> クリア判定 </summary>
		private bool _IsClear = false;
		/// <summary> クリアストリーム </summary>
		private Subject<Unit> _StreamClear = null;

		/// <summary> 落下とみなすY座標 </summary>
		private const float FallY = 3f;
		/// <summary> 死亡エフェクト用プレハブ </summary>
		[SerializeField] private GameObject _PrefabEffectDead = null;
		/// <summary> 死亡ストリーム </summary>
		private Subject<Unit> _StreamDead = null;

		/// <summary> マシン </summary>
		private Transform _Machine = null;

		/// <summary> マシン乗車判定 </summary>
		private bool _IsRiding = false;
		/// <summary> 走行速度 </summary>
		private const float Speed = 4.5f;
		/// <summary> ジャンプの強さ </summary>
		private const float JumpPower = 800f;
		/// <summary> オープニング時の上昇量 </summary>
		private const float OpeningPosY = 20f;

		/// <summary> 地上判定 </summary>
		private bool _IsGrounded = false;
		/// <summary> 左右の移動値 </summary>
		private float _Move = 0f;
		/// <summary> ジャンプ判定 </summary>
		private bool _IsJump = false;

		/// <summary> ワープのオフセット </summary>
		private const float WarpOffset = 1.5f;

		/// <summary> ワープ先の位置 </summary>
		private Transform _Target = null;

		/// <summary> ソートレイヤー名 </summary>
		private string _SortingName = null;
		/// <summary> オーダー </summary>
		private int _SortingOrder = 0;
		/// <summary> ソートレイヤー名 </summary>
		private string _ReqSortingName = null;
		/// <summary> オーダー </summary>
		private int _ReqSortingOrder = 0;
		/// <summary> ワープ開始位置 </summary>
		private PipeDir _PipeFrom;
		/// <summary> ワープ終了位置 </summary>
		private PipeDir _PipeTo;
		/// <summary> 遅延 </summary>
		private float _Delay;
		/// <summary> 処理終了後に実行 </summary>
		private List<GameObject> _CompleteAct;

		/// <summary> 更新処理 </summary>
		private UnityEngine.Events.UnityAction _Update = Utility.Utility.Nothing;
		/// <summary> 更新処理 </summary>
		private UnityEngine.Events.UnityAction _UpdateFixed = Utility.Utility.Nothing;
		/// <summary> 動作終了時に処理 </summary>
		private UnityEngine.Events.UnityAction _FinishedAction = Utility.Utility.Nothing;
		/// <summary> 死亡時に処理 </summary>
		private UnityEngine.Events.UnityAction _DeadAction = Utility.Utility.Nothing;
		/// <summary> 復活時に処理 </summary>
		private UnityEngine.Events.UnityAction _Revive = Utility.Utility.Nothing;
		/// <summary> 右を向いているか </summary>
		private bool _IsFacingRight = true;

		/// <summary>
		/// The Provider is fetched in Awake so it exists before the first Update runs Move.
		/// </summary>
		private void Awake()
		{
			_Provider = GetComponent<Provider>();
		}

		/// <summary> 初期化 </summary>
		private void Start()
		{
			// The starting sorting layer and order are saved so that leaving a Hide trigger can
			// restore them.
			_SortingLayer = _SpriteRenderer.sortingLayerName;
			_OrderInLayer = _SpriteRenderer.sortingOrder;

			// The starting physics layer is saved for the same restore, because Hide moves the
			// object to the "Hidden" layer.
			_Layer = gameObject.layer;

			// Enters the movement state, so the relayed Update runs UpdateMove from the first
			// frame.
			SetAction(InitMove);

			// The relays call the delegate field on each tick instead of capturing a method, so
			// any later reassignment of _Update or _UpdateFixed takes effect on the next frame.
			this.UpdateAsObservable()
			.Subscribe(_ =>
			{
				_Update();
			});

			this.FixedUpdateAsObservable()
			.Subscribe(_ =>
			{
				_UpdateFixed();
			});

			// A contact counts as landing only on Ground, Gimmick or Vehicle tags, and only when
			// some contact normal points mostly upward, so touching a wall from the side does not
			// ground the player.
			this.OnCollisionEnter2DAsObservable()
			.Where(collision => CheckTag(collision))
			.Where(collision => CheckDir(collision))
			.Subscribe(_ =>
			{
				_IsGrounded = true;
			});

			// While contact lasts, grounding is reasserted only when the player is not rising, so
			// a jump whose velocity y is above zero is not marked grounded again at once.
			this.OnCollisionStay2DAsObservable()
			.Where(collision => CheckTag(collision))
			.Where(collision => CheckDir(collision))
			.Where(_ => _Rigid.velocity.y <= 0)
			.Subscribe(_ =>
			{
				_IsGrounded = true;
			});

			// Leaving any collider clears the flag, even if another ground contact remains; the
			// Stay stream above can set it again on a later physics step.
			this.OnCollisionExit2DAsObservable()
			.Subscribe(_ =>
			{
				_IsGrounded = false;
			});

			// Shared trigger source that ignores every trigger once the stage is cleared.
			IObservable<Collider2D> triggerEnter = this.OnTriggerEnter2DAsObservable()
			.Where(_ => !_IsClear);

			triggerEnter
			.Where(collision => collision.CompareTag("Dead"))
			.Subscribe(_ =>
			{
				SetAction(InitDead);
			});

			triggerEnter
			.Where(collision => collision.CompareTag("Goal"))
			.Subscribe(_ =>
			{
				SetAction(InitClear);
			});

			triggerEnter
			.Where(collision => collision.CompareTag("Hide"))
			.Subscribe(x =>
			{
				// Entering a Hide trigger moves the player to the "Hidden" layer and draws it one
				// order behind the hiding object's SpriteRenderer; for example, order 5 puts the
				// player at 4.
				gameObject.layer = LayerMask.NameToLayer("Hidden");

				// The Hide object must carry a SpriteRenderer on itself or a child.
				var renderer = x.GetComponentInChildren<SpriteRenderer>();
				_SpriteRenderer.sortingLayerName = renderer.sortingLayerName;
				_SpriteRenderer.sortingOrder = renderer.sortingOrder - 1;
			});

			triggerEnter
			.Where(collision => collision.CompareTag("Mushroom"))
			.Subscribe(_ =>
			{
				SetAction(InitMushroom);
			});

			triggerEnter.Where(collision => collision.CompareTag("Machine"))
			.Subscribe(collision =>
			{
				// The machine is stored before InitMachine runs, because InitMachine parents the
				// player to it.
				_Machine = collision.transform;
				SetAction(InitMachine);
			});

			this.OnTriggerExit2DAsObservable()
			.Where(collision => collision.CompareTag("Hide"))
			.Subscribe(_ =>
			{
				// Leaving the trigger restores the collider, the layer and the sorting values
				// saved in Start.
				_Coll.enabled = true;
				gameObject.layer = _Layer;

				_SpriteRenderer.sortingLayerName = _SortingLayer;
				_SpriteRenderer.sortingOrder = _OrderInLayer;
			});

			// Holds the per-frame ride subscription for the current vehicle; the old one is
			// disposed before a new one is made, so only one vehicle drives the player at a time.
			IDisposable disposableVehicle = default;
			this.OnCollisionEnter2DAsObservable()
			.Where(collision => collision.gameObject.CompareTag("Vehicle"))
			.Subscribe(collision =>
			{
				Rigidbody2D rigid = collision.transform.GetComponent<Rigidbody2D>();
				disposableVehicle?.Dispose();
				disposableVehicle =
				this.UpdateAsObservable()
				.Where(_ => collision.contacts[0].normal.y > 0.5f)
				.Subscribe(_ =>
				{
					Vector2 vel = _Rigid.velocity;

					// The vehicle's horizontal velocity is added to the player's; for example, 4.5
					// plus 2 gives 6.5.
					vel.x += rigid.velocity.x;

					// The vehicle's vertical speed is taken only when both move the same way (or
					// one is zero) and the vehicle is faster: player -1 and vehicle -3 give -3,
					// while player 2 and vehicle -3 leave 2.
					if (vel.y * rigid.velocity.y >= 0)
					{
						if (Mathf.Abs(vel.y) < Mathf.Abs(rigid.velocity.y))
						{
							vel.y = rigid.velocity.y;
						}
					}

					_Rigid.velocity = vel;
				});
			});

			// Leaving a Vehicle collider ends the ride subscription.
			this.OnCollisionExit2DAsObservable()
			.Where(collision => collision.gameObject.CompareTag("Vehicle"))
			.Subscribe(_ =>
			{
				disposableVehicle?.Dispose();
			});

			// Particles tagged Dead kill the player, as a Dead trigger does.
			this.OnParticleCollisionAsObservable()
			.Where(other => other.CompareTag("Dead"))
			.Subscribe(_ =>
			{
				SetAction(InitDead);
			});
		}

		/// <summary> 次のアクションを初期化 </summary>
		public void SetAction(UnityEngine.Events.UnityAction act)
		{
			// The previous action's finish hook runs once and is reset before the new action
			// starts, so it cannot fire twice.
			_FinishedAction();
			_FinishedAction = Utility.Utility.Nothing;

			act();
		}

		/// <summary> 死亡アクションを設定 </summary>
		public void SetActionDead()
		{
			SetAction(InitDead);
		}

		/// <summary> 衝突判定 </summary>
		private bool CheckTag(Collision2D collision)
		{
			// Surfaces whose tags count for grounding.
			return collision.gameObject.CompareTag("Ground")
			|| collision.gameObject.CompareTag("Gimmick")
			|| collision.gameObject.CompareTag("Vehicle");
		}

		/// <summary> 衝突方向の判定 </summary>
		private bool CheckDir(Collision2D collision)
		{
			// Returns true as soon as any contact normal has y above 0.5, meaning the surface is
			// tilted less than 60 degrees from flat.
			bool dir = false;

			for (int i = 0; i < collision.contacts.Length; i++)
			{
				if (collision.contacts[i].normal.y > 0.5f)
				{
					dir = true;
					break;
				}
			}

			return dir;
		}

		/// <summary> 無効化の初期化 </summary>
		public void StartDisableAction()
		{
			// Stops per-frame logic and animation, makes the body kinematic so physics no longer
			// moves it, and resets the sprite to its unflipped side.
			_Update = Utility.Utility.Nothing;
			_Anim.enabled = false;
			_Rigid.bodyType = RigidbodyType2D.Kinematic;
			_SpriteRenderer.flipX = false;
		}

		/// <summary> 無敵設定 </summary>
		public void SetInvincible(bool isInvincible)
		{
			_IsInvincible = isInvincible;
		}

		/// <summary> マシン搭乗後に初期化 </summary>
		public void StartMachineAction()
		{
			// Installs the machine death handler and returns to movement with the animator off;
			// setting _IsRiding also makes Flip do nothing.
			SetDeadActionForMachine();
			SetAction(InitMove);
			_Anim.enabled = false;
			_IsRiding = true;
		}

		/// <summary> ゴースト後に初期化 </summary>
		public void StartGhostAction()
		{
			// Returns to movement with the animator off and turns the sprite once, unless the
			// player is riding.
			SetAction(InitMove);
			_Anim.enabled = false;
			Flip();
		}

		#region Clear
		/// <summary> 初期化 </summary>
		private void InitClear()
		{
			if(_Anim.GetBool("Dead")){ return; }	// 死亡中は判定をスルー

			if(_IsClear){ return; }	// 二重判定防止

			// _IsClear is set before any events are raised, so a second Goal hit and the shared
			// trigger stream both ignore later contacts.
			_Update = UpdateClear;
			_IsClear = true;

			gameObject.tag = "Untagged";

			// アニメ停止
			_Anim.SetFloat("Speed", 0f);
			// 移動停止
			_Rigid.velocity = Vector2.zero;

			// Subscribers are notified only if OnClear was called earlier; until then _StreamClear
			// is null and nothing is sent.
			_StreamClear?.OnNext(Unit.Default);

			// 表示
			UIManager.Instance?.ShowGameClear(this);

			// 落下
			Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(0.3f))
			.Subscribe(_ =>
			{
				// After 0.3 seconds the body becomes kinematic, so gravity stops acting on it.
				_Rigid.bodyType = RigidbodyType2D.Kinematic;
			});

			// エフェクト表示
			GameObject eft = Instantiate(_PrefabEffectClear, transform);
			// The effect is spawned as a child at the player's origin so it moves with the player.
			eft.transform.localPosition = Vector3.zero;
		}

		/// <summary> 更新 </summary>
		private void UpdateClear()
		{
		}

		/// <summary> クリアストリーム </summary>
		public IObservable<Unit> OnClear()
		{
			// Creates the subject on first use and returns the same one afterwards; events raised
			// before the first call reach no one.
			return _StreamClear = (_StreamClear ?? new Subject<Unit>());
		}
		#endregion

		#region Dead
		/// <summary> 初期化 </summary>
		private void InitDead()
		{
			if(_IsInvincible){ return; }	// 無敵時はスルー

			if(_Anim.GetBool("Dead")){ return; }	// 死亡中はスルー
			if(_IsClear){ return; }	// クリア時はスルー

			// Movement stops, and the fixed update uses UpdateDeadJump while the death hop is in
			// progress.
			_Update = Utility.Utility.Nothing;
			_UpdateFixed = UpdateDeadJump;
			_Anim.SetBool("Dead", true);
			GameObject eft = Instantiate(_PrefabEffectDead, transform);
			eft.transform.localPosition = Vector3.zero;

			// The constraints are saved for revival; during death only X and rotation are frozen,
			// so the body moves straight up or down.
			RigidbodyConstraints2D constraints = _Rigid.constraints;
			_Rigid.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;

			// 画面外に落とす
			if(_Rigid.position.y > FallY)
			{
				// Above FallY (3) the body is stopped, pushed up with JumpPower 800 and given
				// gravity scale 5, so it hops and drops; at or below that height the fixed update
				// is cleared instead.
				_Rigid.velocity = Vector2.zero;
				_Rigid.AddForce(new Vector2(0f, JumpPower));
				_Rigid.gravityScale = 5;
			}
			else
			{
				// 画面内に落下
				_UpdateFixed = Utility.Utility.Nothing;
			}

			// The tag is kept in a local so the revive closure can put back what is cleared here.
			string tag = gameObject.tag;
			gameObject.tag = "Untagged";

			// The death hook runs before the UI and the death stream; it is Nothing unless a
			// machine handler was installed.
			_DeadAction();

			UIManager.Instance?.ShowGameOver(this);

			_StreamDead?.OnNext(Unit.Default);

			// 復活時の処理
			_Revive = () =>
			{
				// Revival clears the Dead flag, restores the tag and constraints, returns to
				// movement, resets _IsClear, sets gravity scale to 3 whatever it was before, and
				// destroys the death effect.
				_Anim.SetBool("Dead", false);
				gameObject.tag = tag;
				_Rigid.constraints = constraints;

				InitMove();

				_IsClear = false;
				_Rigid.gravityScale = 3;

				Destroy(eft);
			};
		}

		/// <summary> 死亡ジャンプ </summary>
		private void UpdateDeadJump()
		{
		}

		/// <summary> 死亡落下 </summary>
		private void UpdateDeadDown()
		{
		}

		/// <summary> 復活 </summary>
		public void Revive()
		{
			// Before the first death _Revive is still Nothing, so this call has no effect.
			_Revive?.Invoke();
		}

		/// <summary> 死亡ストリーム </summary>
		public IObservable<Unit> OnDead()
		{
			// Same lazy shared-subject pattern as OnClear.
			return _StreamDead = (_StreamDead ?? new Subject<Unit>());
		}
		#endregion

		#region Machine
		/// <summary>
		/// Boards the machine: hides the player, parents it to the machine and disables stage
		/// control through the Stage component on the object tagged "Stage".
		/// </summary>
		private void InitMachine()
		{
			_Update = UpdateMachine;
			_IsRiding = true;
			_SpriteRenderer.enabled = false;
			// Passing true keeps the world pose during reparenting; the localPosition reset below
			// then snaps the player onto the machine's origin.
			transform.SetParent(_Machine, true);

			_Rigid.velocity = Vector2.zero;
			transform.localPosition = Vector3.zero;

			GameObject.FindWithTag("Stage").GetComponent<Stage>().IsDisableControl = true;

			// 死亡時の処理
			SetDeadActionForMachine();
		}

		private void UpdateMachine()
		{
		}
		
		/// <summary>
		/// Reverses InitMachine: clears riding, returns to movement, shows the sprite, detaches to
		/// the scene root at the same world position and enables stage control again.
		/// </summary>
		private void FinishedMachine()
		{
			_IsRiding = false;
			// The machine left behind is not crashed by a later death.
			_Machine = null;
			SetAction(InitMove);
			_SpriteRenderer.enabled = true;
			transform.SetParent(null, true);
			
			GameObject.FindWithTag("Stage").GetComponent<Stage>().IsDisableControl = false;
		}

		/// <summary> マシン死亡アクションを設定 </summary>
		private void SetDeadActionForMachine()
		{
			// The handler chooses by _Machine. With a machine it shows the Crash child, hides
			// Plate and any Player/EffectDead child, freezes the machine's body and forgets it.
			// Without a machine it hides the player's sprite and freezes the player's body.
			_DeadAction = () =>
			{
				// マシンに乗ってた時
				if (_Machine != null)
				{
					_Machine.GetComponent<SpriteRenderer>().enabled = false;
					// The machine must have children named "Crash" and "Plate".
					_Machine.Find("Crash").gameObject.SetActive(true);
					_Machine.Find("Plate").gameObject.SetActive(false);
					Component effectDead = _Machine.Find("Player/EffectDead");
					if(effectDead != null){ effectDead.gameObject.SetActive(false); }

					_Machine.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
					_Machine = null;
				}
				else
				{
					_SpriteRenderer.enabled = false;
					_Rigid.bodyType = RigidbodyType2D.Kinematic;
				}
			};
		}

		public void GetoffMachine()
		{
			FinishedMachine();
		}
		#endregion

		#region Control
		/// <summary> 初期化 </summary>
		private void InitMove()
		{
			_Update = UpdateMove;
		}

		/// <summary> 更新 </summary>
		private void UpdateMove()
		{
			// _Move is reset after use, so a tap method must be called on every frame to keep the
			// player moving.
			Move();
			_Move = 0;
		}

		/// <summary> 左移動 </summary>
		public void OnTapLeft()
		{
			// Sets the horizontal speed for the current frame only; UpdateMove clears it.
			_Move = -Speed;
		}

		/// <summary> 右移動 </summary>
		public void OnTapRight()
		{
			_Move = Speed;
		}

		/// <summary> ジャンプ開始 </summary>
		public void OnTapJump()
		{
			// The jump request stays pending until Move uses it or OnTapJumpOff cancels it.
			_IsJump = true;
		}

		/// <summary> ジャンプ終了 </summary>
		public void OnTapJumpOff()
		{
			_IsJump = false;
		}

		/// <summary> 移動 </summary>
		public void Move()
		{
			//移動方向にスプライトを向ける
			_Anim.SetFloat("Speed", Mathf.Abs(_Move));
			// Only the horizontal velocity is replaced; the vertical part is kept for gravity and
			// jumps.
			_Rigid.velocity = new Vector2(_Move, _Rigid.velocity.y);

			// The sprite turns only when the direction differs from the facing; a move of zero
			// keeps the current facing.
			if(_Move > 0 && !_IsFacingRight)
			{
				Flip();
			}
			else if(_Move < 0 && _IsFacingRight)
			{
				Flip();
			}

			// The animator's Ground bool was written by the previous Move call, so a jump needs
			// the player grounded on the prior frame as well as now.
			if (_IsGrounded && _IsJump && _Anim.GetBool("Ground"))
			{
				_IsJump = false;
				// Both flags are cleared together, so the next frame cannot jump again before a
				// new ground contact.
				_IsGrounded = false;

				//上昇中だったら上昇速度が増えないようにする
				if (_Rigid.velocity.y > 0)
				{
					_Rigid.velocity = new Vector2(_Rigid.velocity.x,0);
				}

				//上にジャンプする力を加える
				_Rigid.AddForce(new Vector2(0,JumpPower));

				// SE再生
				SoundManager.Instance?.PlaySe(SoundManager.Se.Jump);
			}

			// The animator gets the grounded state, and the Provider gets its inverse (true while
			// airborne).
			_Anim.SetBool("Ground", _IsGrounded);
			_Provider.SetJump(!_IsGrounded);
		}

		/// <summary> プレイヤーの向きを操作 </summary>
		private void Flip()
		{
			if(_IsRiding){ return; }	// マシン搭乗中はスルー

			//キャラクターの向きを変える
			_IsFacingRight = !_IsFacingRight;
			_SpriteRenderer.flipX = !_SpriteRenderer.flipX;
		}
		#endregion

		#region Mushroom
		/// <summary> 初期化 </summary>
		private void InitMushroom()
		{
			// Bounces the scale to twice the base size and the position 0.75 units up over 0.5
			// seconds; when the scale tween completes, FinishedMushroom returns to movement.
			_Update = UpdateMushroom;

			LeanTween.scale(gameObject, Vector3.one * 2f, 0.5f).setEaseOutBounce().setOnComplete(FinishedMushroom);
			LeanTween.move(gameObject, transform.position + new Vector3(0f, 0.75f, 0f), 0.5f).setEaseOutBounce();

			// SE再生
			SoundManager.Instance?.PlaySe(SoundManager.Se.GetMushroom);
		}

		/// <summary> 更新 </summary>
		private void UpdateMushroom()
		{
		}

		/// <summary> 終了 </summary>
		private void FinishedMushroom()
		{
			SetAction(InitMove);
		}
		#endregion

		#region Warp
		/// <summary> 初期化 </summary>
		private void InitWarp()
		{
			// The body is made kinematic and fades out over 0.1 seconds before the camera and
			// teleport steps run.
			_Update = UpdateWarp;
			_Rigid.bodyType = RigidbodyType2D.Kinematic;

			_Anim.SetFloat("Speed", 0);

			LeanTween.alpha(gameObject, 0f, 0.1f).setOnComplete(() => 
			{
				CameraFollow camFollow = Camera.main.transform.GetComponent<CameraFollow>();

				if (camFollow.IsDynamic)
				{
					camFollow.IsDisable = true;
					Vector3 camPos = Camera.main.transform.position;
					camPos.x = _Target.position.x;
					// The camera tween takes 0.1 seconds per unit from the player to the target;
					// for example, 30 units take 3 seconds, and follow is re-enabled when it ends.
					LeanTween.move(camFollow.gameObject, camPos, Vector3.Distance(transform.position, _Target.position) * 0.1f).setEaseLinear()
					.setOnComplete(() => 
					{
						Camera.main.transform.GetComponent<CameraFollow>().IsDisable = false;
						FinishWarp();
					});
				}
				else
				{
					FinishWarp();
				}
			});
		}

		/// <summary> 更新 </summary>
		private void UpdateWarp()
		{
		}

		/// <summary> 終了 </summary>
		private void FinishWarp()
		{
			// Teleports to the target, fades back in over 0.1 seconds, and only then restores the
			// dynamic body, zero velocity, the collider and movement.
			transform.position = _Target.position;
			LeanTween.alpha(gameObject, 1f, 0.1f).setOnComplete(() => 
			{
				_Rigid.bodyType = RigidbodyType2D.Dynamic;
				_Rigid.velocity = Vector2.zero;
				_Coll.enabled = true;
				SetAction(InitMove);
			});
		}

		/// <summary> ワープ準備 </summary>
		public void SetWarp(Transform target)
		{
			if(_Anim.GetBool("Dead")){ return; }	// 死亡中はパイプ無効

			_Target = target;
			InitWarp();
		}
		#endregion

		#region WarpPipe
		private void InitWarpPipe()
		{
			// The collider is disabled and the body made kinematic, so the tweens move the player
			// through the pipe without physics.
			_Update = UpdateWarpPipe;
			_Coll.enabled = false;
			_Rigid.bodyType = RigidbodyType2D.Kinematic;

			// 描画順を切り替える
			_SortingName = _SpriteRenderer.sortingLayerName;
			_SortingOrder = _SpriteRenderer.sortingOrder;
			_SpriteRenderer.sortingLayerName = _ReqSortingName;
			_SpriteRenderer.sortingOrder = _ReqSortingOrder;
			_Anim.SetFloat("Speed", 0);
			_Anim.SetBool("Ground", true);

			// The entry slides 1.5 units toward _PipeFrom over one second; for example, Downward
			// from y = 4 ends at y = 2.5.
			Vector3 move = transform.position;
			switch(_PipeFrom)
			{
			case PipeDir.Upward:
				move.y += WarpOffset;
				break;
			case PipeDir.Downward:
				move.y -= WarpOffset;
				break;
			case PipeDir.Rightward:
				move.x += WarpOffset;
				break;
			case PipeDir.Leftward:
				move.x -= WarpOffset;
				break;
			}

			LeanTween.move(gameObject, move, 1f).setEaseLinear()
			.setOnComplete(() =>
			{
				// The player stays hidden for _Delay seconds before reappearing at the exit.
				_SpriteRenderer.enabled = false;

				Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(_Delay))
				.Subscribe(_ =>
				{
					_SpriteRenderer.enabled = true;

					// The exit starts 1.5 units behind _PipeTo in the target's local space; for
					// example, Upward starts at local (0, -1.5), and the player then slides to the
					// target over one second.
					switch(_PipeTo)
					{
					case PipeDir.Upward:
						transform.position = _Target.TransformPoint(new Vector3(0f, -WarpOffset, 0f));
						break;
					case PipeDir.Downward:
						transform.position = _Target.TransformPoint(new Vector3(0f, WarpOffset, 0f));
						break;
					case PipeDir.Rightward:
						transform.position = _Target.TransformPoint(new Vector3(-WarpOffset, 0f, 0f));
						break;
					case PipeDir.Leftward:
						transform.position = _Target.TransformPoint(new Vector3(WarpOffset, 0f, 0f));
						break;
					}

					LeanTween.move(gameObject, _Target.position, 1f).setEaseLinear()
					.setOnComplete(() => 
					{
						Camera.main.transform.GetComponent<CameraFollow>().IsDisable = false;
						FinishWarpPipe();
						// _CompleteAct itself must be set; null entries in it are skipped.
						_CompleteAct.ForEach(x => x?.SendEvent());
					});

					// While the exit slide plays, the camera is moved to the target's x with 0.3
					// and its follow is turned off until the slide completes.
					CameraFollow camFollow = Camera.main.transform.GetComponent<CameraFollow>();
					if (camFollow != null)
					{
						camFollow.ForceMove(_Target.position.x, 0.3f);
						camFollow.IsDisable = true;
					}
				});
			});
		}
		
		/// <summary> 更新 </summary>
		private void UpdateWarpPipe()
		{
		}
		
		/// <summary> 終了 </summary>
		private void FinishWarpPipe()
		{
			_Rigid.bodyType = RigidbodyType2D.Dynamic;
			_Rigid.velocity = Vector2.zero;
			_Coll.enabled = true;

			// Restores the sorting values saved in InitWarpPipe.
			_SpriteRenderer.sortingLayerName = _SortingName;
			_SpriteRenderer.sortingOrder = _SortingOrder;
			SetAction(InitMove);
		}
		
		/// <summary> ワープ準備 </summary>
		public void SetWarpPipe(Transform target, string layerName, int order, PipeDir from, PipeDir to, float delay, List<GameObject> complete)
		{
			if(_Anim.GetBool("Dead")){ return; }	// 死亡中はパイプ無効

			// These fields are read later by InitWarpPipe and its delayed callbacks, so a new call
			// before those finish replaces the values they use.
			_Target = target;
			_ReqSortingName = layerName;
			_ReqSortingOrder = order;
			_PipeFrom = from;
			_PipeTo = to;
			_Delay = delay;
			_CompleteAct = complete;
			InitWarpPipe();

			// SE再生
			SoundManager.Instance?.PlaySe(SoundManager.Se.EnterPipe);
		}
		#endregion
	}
}
