/*
 * PlayMaker state action that plays the visible response to a hit. On entering the state it reads
 * the DamageArgs stored in the FSM object variable "damageArgs" and spawns the hit effect, the
 * damage number and, by chance, a speech bubble, all oriented by which side the attack came from.
 * If the owner has a DOMaterialColor, it enables that component for FlashTime seconds. A flag
 * blocks a new flash until FlashTime plus FlashDelay has passed, and both timers are bound to the
 * owner through AddTo. The action finishes at once while the flash carries on; RestoreHpEffect is
 * an unrelated static helper that shows a heal number.
 */
using System;
using UniRx;
using UnityEngine;
using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;

	[ActionCategory("MyAction")]
	public class BeatenEffect : FsmStateAction
	{
		[Tooltip("受击特效")]
		public FsmGameObject hitEffect;
		[Tooltip("受击飘字")]
		[ObjectType(typeof(Transform))]
		public FsmGameObject hitText;
		[Tooltip("受击喊话")]
		[ObjectType(typeof(Transform))]
		public FsmGameObject bubble;
		[Tooltip("受击喊话概率")]
		[HasFloatSlider(0, 1)]
		public FsmFloat bubbleProp;
		public FsmFloat FlashTime = 0.2f;
		public FsmFloat FlashDelay = 0.1f;
		/// <summary>
		/// Set when a flash starts and cleared only when the FlashDelay timer fires, so hits during
		/// the flash or the cooldown skip the flash but still get the effect and the number.
		/// </summary>
		private bool isFlashIng;
		/// <summary>
		/// Looked up lazily; if the owner has no such component it stays null and is searched again
		/// on the next hit.
		/// </summary>
		private DOMaterialColor doMaterialColor;

		public override void OnEnter ()
		{
			var damageArgs = (DamageArgs)Fsm.GetFsmObject ("damageArgs").Value;

			CreateHitEffect (Owner.transform.position, damageArgs.damage, damageArgs.point);
					
			// Example: FlashTime 0.2 and FlashDelay 0.1 let the next flash start about 0.3 s after
			// this one.
			if(FlashTime.Value > 0 && !isFlashIng){
				isFlashIng = true;
				if(doMaterialColor==null)doMaterialColor = Owner.GetComponent<DOMaterialColor>();
				if(doMaterialColor != null){
					doMaterialColor.enabled = true;
					doMaterialColor.Flash ();
					// Disabling the component runs its OnDisable, which resets the skeleton tint
					// to white.
					Observable.Timer (TimeSpan.FromSeconds(FlashTime.Value)).Subscribe((l)=>{
						doMaterialColor.enabled = false;
						Observable.Timer (TimeSpan.FromSeconds(FlashDelay.Value)).Subscribe((l1)=>{
							isFlashIng = false;
						}).AddTo(Owner);
					}).AddTo(Owner);
				}
			}
			Finish ();
		
		}

		/// <summary>
		/// Loads the heal text asynchronously; the subscription is tied to battleObject, and the
		/// prefab's first child must carry the TextMesh.
		/// </summary>
		public static void RestoreHpEffect(int hp,BattleObject battleObject){
			AssetBundleMgr.LoadAssetBundleAsync("battleitem","RestoreBloodText").Subscribe((d)=>{
				d.transform.SetParent(battleObject.transform,false);
				var text = d.transform.GetChild (0).GetComponent<TextMesh>();
				text.text = hp.ToString();
				
			}).AddTo(battleObject);
		}

		/// <summary>
		/// pos is the owner's position and atkPoint the hit point; only their x values decide the
		/// facing.
		/// </summary>
		void CreateHitEffect (Vector3 pos, int damage, Vector3 atkPoint)
		{
			if (hitEffect.Value != null) {
				var skeletonAnimation = Owner.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
				if (skeletonAnimation != null) {
					var localScale = skeletonAnimation.transform.localScale;
					var data = skeletonAnimation.Skeleton.Data;
					// Skeleton data size is divided by 100 and scaled by the skeleton's local
					// scale, and the effect is raised by half that height; Height 300 with scale y
					// 1 lifts it 1.5 units.
					var size = Vector2.Scale (localScale, new Vector2 (data.Width/100f, data.Height/100f));
					pos.y += size.y * 0.5f;
				}
				GameObject go=GameObject.Instantiate (hitEffect.Value);
				go.transform.position = pos;
			}

			//另外未考虑到平面内其他移动的方向，目前只考虑了水平移动
			var dir = atkPoint.x > pos.x ? 1 : -1;
		
			// dir is 1 when the attack point lies right of the owner and -1 otherwise, equal x
			// included; it is passed to ScaleX on both the text root and its TextMesh.
			if (hitText.Value != null) {
				// Parented to the owner; the prefab's first child must hold a TextMesh and an
				// Animation.
				var hitTextTrans = GameObject.Instantiate (hitText.Value, Owner.transform).transform;
				var hitTextMesh = hitTextTrans.GetChild (0).GetComponent<TextMesh> ();
				hitTextTrans.ScaleX (dir);
				hitTextMesh.transform.ScaleX (dir);
				hitTextMesh.text = damage.ToString ();
				hitTextMesh.GetComponent<Animation> ().Play ();
			}

			// The integer roll is 0 to 99, so bubbleProp 0.3 succeeds on rolls below 30, 0 never
			// and 1 always; unlike the others, the bubble object is reused in place, not
			// instantiated.
			if (bubble.Value != null && UnityEngine.Random.Range (0, 100) < bubbleProp.Value*100) {
				var child = bubble.Value.transform.GetChild (0);
				bubble.Value.transform.ScaleX (dir);
				child.ScaleX (dir);
				child.GetComponent<AlterableSprite> ().RandomIndex ();
				child.GetComponent<Animation> ().Play ();
			}
		}
	}
