/*
 * When a collider tagged as the player enters, shows a loading screen, detaches the player from
 * its parent, unloads the current scene and loads the "huoyanshan" bundle, feeding progress to the
 * screen. On completion it removes the screen and unloads unused assets; the subscription is tied
 * to the screen's object.
 */
using System; 
using UnityEngine;
using UniRx;

[AddComponentMenu("Scene/Gate")]
public class Gate : MonoBehaviour
{
    [SerializeField]
    private string targetScene;

    [SerializeField]
    private Vector3 targetPosition;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == TagMgr.Player)
        {      
            var ui = UIMgr.LoadUI<LoadingScreen>();
            var player = other.transform.GetComponentInParent<Player>().gameObject;
            player.transform.SetParent(null);     
            GameManager.Instance.GameSceneManager.UnloadCurrentScene();
            AssetBundleMgr.LoadAssetBundleAsync("huoyanshan", new UniRx.Progress<float>(p=>{
               ui.SetProgress(p);
            })).Subscribe(bundle=>{
                UIMgr.UnloadUI<LoadingScreen>();
                Resources.UnloadUnusedAssets();
            }).AddTo(ui.gameObject);
        }
    }
}
