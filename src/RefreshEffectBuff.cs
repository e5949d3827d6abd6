/*
 * Keeps one visual effect per active buff in step with the owner's BattleBuff list every frame.
 * Missing effects are loaded from the buffs asset bundle under the parent object, and effects
 * whose buff is gone are destroyed. Entries are matched by buff id, and pending loads share one
 * disposable container.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using HutongGames.PlayMaker;
[ActionCategory("MyAction")]
public class RefreshEffectBuff : FsmStateAction {

	class EffectBuff{
		public int id;
		public GameObject go;
		public IDisposable load;
		public EffectBuff(){
		}
		public void RemoveEffect(){
			// A load still pending is cancelled, so its object never appears.
			load.Dispose ();
			if (go != null) {
				UnityEngine.Object.Destroy (go);
			}
		}
	}
	
	BattleBuff battleBuff;

    List<EffectBuff> effects;

    CompositeDisposable disposable;

    public FsmGameObject parent;
    public RefreshEffectBuff() {
    }

    public override void OnEnter() {
		// The component, list and container are created once, on first entry, and kept for later
		// entries.
		if (battleBuff == null) {
			battleBuff = Owner.gameObject.GetComponent<BattleBuff> ();
			effects = new List<EffectBuff> ();
			disposable = new CompositeDisposable ();
		}
		if (battleBuff == null) {
			Finish ();
		}
	}

	public override void OnExit(){
		base.OnExit ();
		// Clearing cancels pending loads and keeps the container for the next entry, which loads
		// them again; effect objects that are already spawned stay.
		if (disposable != null) {
			disposable.Clear ();
			effects.RemoveAll (effect => effect.go == null);
		}
	}

	public override void OnUpdate(){
		// Walking backwards lets entries be removed without skipping the next one.
		for (int i = effects.Count - 1; i >= 0; --i) {
			EffectBuff effect = effects [i];
			IBuffLogic findBuff = battleBuff.Buffs.Find (logic => {
				return logic.GetBuffData ().id == effect.id;
			});
			if (findBuff == null) {
				//移除特效
				effect.RemoveEffect();
				effects.Remove (effect);
			}
		}

		for (int i = 0; i < battleBuff.Buffs.Count; ++i) {
			BaseBuffData buffData = battleBuff.Buffs [i].GetBuffData ();
			EffectBuff effect = effects.Find (buff => {
				return buff.id == (int)buffData.id;
			});
			if (effect == null && !string.IsNullOrEmpty(buffData.effectName)) {
				effect = new EffectBuff ();
				effect.id = buffData.id;
				effect.load = AssetBundleMgr.LoadAssetBundleAsync ("buffs", buffData.effectName).Subscribe (o => {
					effect.go = o;
					// Scale is set before parenting with worldPositionStays false, so the local
					// scale and offset end up exactly as given.
					effect.go.transform.localScale = new Vector3(buffData.zoom,buffData.zoom,buffData.zoom);
					effect.go.transform.SetParent (parent.Value.transform, false);
					effect.go.transform.localPosition = buffData.effectOffsetPos;

					Renderer renderer = effect.go.GetComponent<Renderer>();
					if(renderer!=null)
						renderer.sortingOrder = buffData.layer;
				}).AddTo (disposable);

				// The entry is added before its load finishes, so later frames find it and do not
				// start a second load for the same buff.
				effects.Add (effect);
			}
		}
	}
}
