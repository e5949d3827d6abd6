/*
 * Rolls a drop table on demand. Each entry gets its own per mille roll, so any number of entries
 * can drop at once. A winning entry's asset is loaded from the "battleitem" bundle, placed under
 * the given parent and handed to a new DropedItem with its sprite. The load is tied to this
 * object's lifetime.
 */
using System;
using UnityEngine;
using UniRx;
using DG.Tweening;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ItemDropper : MonoBehaviour
{
	[Serializable]
	public struct DropInfo
	{
		public AssetType asset;
		public int count;
		public int prop;
	}

	public DropInfo[] dropInfo;

	public void TryDrop(Transform parent, Vector3 pos)
	{
		if (dropInfo.Length > 0)
		{
			Camera cam = Camera.main;
			for (int i = 0; i < dropInfo.Length; i++)
			{
				int rand = UnityEngine.Random.Range(0, 1000);
				if (rand < dropInfo[i].prop)
				{
					var info = dropInfo[i];
					AssetBundleMgr.LoadAssetBundleAsync("battleitem", AssetNames.Get(info.asset)).Subscribe(go =>
					{
						var sp = go.GetComponent<SpriteRenderer>().sprite;
						// Passing false for worldPositionStays keeps the loaded object's local
						// transform under the new parent.
						go.transform.SetParent(parent, false);
						go.AddComponent<DropedItem>().DoDrop(sp, info, pos);
					}).AddTo(gameObject);
				}
			}
		}
	}

    /// <summary>
    /// Same arc as ItemCollect.DoDropAni, except that the landing point is not clamped to the nav
    /// area and the subscription is tied to this dropper.
    /// </summary>
    private void DoDropAni(GameObject go, Vector3 pos, TweenCallback action)
    {
        //出生点
        Vector3 startPos = pos;
        startPos.y += 0.5f;
        startPos.z += 0.5f;
        go.transform.localPosition = startPos;
        //目标点
        Vector3 scope = CustomVars.Instance.COIN_DROP_SCOPE;
        Vector3 landingPos = new Vector3(pos.x + UnityEngine.Random.Range(-scope.x, scope.x),
                                                          pos.y + UnityEngine.Random.Range(scope.y, 0),
                                                          pos.z);
        landingPos.z = landingPos.y;

        //抛物线运动
        var moveStep = MotionHelper.ParabolicMove(go.transform, landingPos, new ParabolaMotionArgs(0.5f, 0.5f));
        Observable.EveryUpdate().Subscribe(_ =>
        {
            if (moveStep(Time.deltaTime))
            {
                var shadow = go.transform.Find("shadow");
                if (shadow != null)
                {
                    shadow.gameObject.SetActive(true);
                }

                action();
            }
        }).AddTo(gameObject);

    }
}
